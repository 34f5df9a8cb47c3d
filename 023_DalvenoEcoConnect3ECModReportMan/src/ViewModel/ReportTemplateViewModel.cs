/*
 * The report template designer: the template's pages and the components on them, the selected
 * component (shown in the property grid, removed with Delete), adding pages and components, opening
 * a stored template, saving it as a draft or publishing it, sharing it with a list of users,
 * deleting it, and writing it as a PDF. Components are kept inside their page's margins.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect.Distribution.Components;
using Dalveno.EcoConnect.Distribution.Models;
using Dalveno.EcoConnect.Distribution.ServiceAdaptor;
using Dalveno.EcoConnect.EcoConnectFoundation.Command;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect3.ECModReportManager.Components;
using Dalveno.EcoConnect3.ECModReportManager.Model;
using Dalveno.EcoConnect3.ECModReportManager.Report;
using Dalveno.EcoConnect3.ECModReportManager.View;
using Dalveno.EcoConnect3.MyEcSys3.ViewModel;

namespace Dalveno.EcoConnect3.ECModReportManager.ViewModel;

/// <summary>
/// Holds the designer's state and commands. Template metadata (id, name, description, share list,
/// publish date, ownership) is set by LoadTemplate and updated by SaveAsTemplate and Share. Service
/// calls go through the report and distribution adaptors.
/// </summary>
public class ReportTemplateViewModel : NotifyPropertyChanged
{
    private ReportDocument _currentDocument;
    private BaseModel _selectedModel;
    /// <summary>
    /// The share list id comes from the loaded template and is sent with every save, so a re-save
    /// keeps its recipients.
    /// </summary>
    private long? _shareListId;
    /// <summary>
    /// Kept so that Share's re-save keeps the template's published state.
    /// </summary>
    private DateTime? _publishedDate;

    /// <summary>
    /// Starts as a blank template with one page. The delete-page command is enabled only while more
    /// than one page exists, so Documents never empties through it.
    /// </summary>
    public ReportTemplateViewModel()
    {
        Documents = [];
        NewDocumentCommand = new Command(p => AddDocument(new ReportDocument()));
        DeleteDocumentCommand = new Command(p => DeleteDocument(), p => Documents.Count > 1);
        AddComponentCommand = new Command(p => AddComponent(p as string));
        NewTemplateCommand = new Command(p => LoadTemplate(null, null));
        OpenTemplateCommand = new Command(p => OpenTemplate());
        ShareCommand = new Command(p => Share());
        LoadTemplate(null, null);
    }

    public ReportTemplateUI View { get; set; }

    public ObservableCollection<ReportDocument> Documents { get; }

    /// <summary>
    /// Switching pages clears the selection, so the property grid falls back to the page.
    /// </summary>
    public ReportDocument CurrentDocument
    {
        get => _currentDocument;
        set
        {
            _currentDocument = value;
            SelectedModel = null;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// PropertyObject depends on this, so its change is raised too.
    /// </summary>
    public BaseModel SelectedModel
    {
        get => _selectedModel;
        set
        {
            _selectedModel = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(PropertyObject));
        }
    }

    /// <summary>What the property grid edits: the selected component, else the page.</summary>
    public object PropertyObject => (object)SelectedModel ?? CurrentDocument;

    public string TemplateName { get; private set; }
    public string TemplateDescription { get; private set; }
    public long? CurrentTemplateId { get; private set; }
    public bool IsTemplateOwner { get; private set; }

    public ICommand NewDocumentCommand { get; }
    public ICommand DeleteDocumentCommand { get; }
    public ICommand AddComponentCommand { get; }
    public ICommand NewTemplateCommand { get; }
    public ICommand OpenTemplateCommand { get; }
    public ICommand ShareCommand { get; }

    /// <summary>
    /// Removes the selection from the current page only; with nothing selected it does nothing.
    /// </summary>
    public void DeleteItem()
    {
        if (SelectedModel == null || CurrentDocument == null) return;
        CurrentDocument.Models.Remove(SelectedModel);
        SelectedModel = null;
    }

    /// <summary>Asks a name and saves the template as a draft, or published when a publish date is given.</summary>
    public async void SaveAsTemplate(DateTime? publishDate = null)
    {
        // This is an async void method, so every failure, including a cancelled-free service
        // error, must be caught inside and shown here.
        var adaptor = ReportServiceAdaptor.GetInstance();
        try
        {
            var existing = await adaptor.GetTemplateIdAndNames();
            var saveViewModel = new SaveComponentViewModel(TemplateName, TemplateDescription, existing)
            {
                SaveUiModel = SaveUiModel.Template
            };
            // Cancelling the dialog returns before anything is sent.
            if (!AskName(publishDate == null ? "Save Template" : "Publish Template", saveViewModel)) return;

            var xml = SerializerHelper.Serialize(new ReportDocumentTemplate { ReportDocuments = Documents.ToList() });
            // The id chosen in the dialog is used, so saving over an existing template or creating
            // a new one is decided there. The name is trimmed both here and when stored.
            var id = await adaptor.SaveTemplate(saveViewModel.Name.Trim(), saveViewModel.Description, xml,
                saveViewModel.Id, publishDate, _shareListId);
            CurrentTemplateId = id;
            _publishedDate = publishDate;
            TemplateName = saveViewModel.Name.Trim();
            TemplateDescription = saveViewModel.Description;
            // Whoever saved the template is treated as its owner.
            IsTemplateOwner = true;
            OnPropertyChanged(nameof(CurrentTemplateId));
            OnPropertyChanged(nameof(TemplateName));
            ModernDialog.ShowMessage(publishDate == null ? "The template is saved as a draft." : "The template is published.",
                "Report Template", MessageBoxButton.OK);
        }
        catch (Exception e)
        {
            ModernDialog.ShowMessage($"The template could not be saved: {e.Message}", "Report Template", MessageBoxButton.OK);
        }
    }

    /// <summary>
    /// Fire-and-forget: the engine runs on its own and reports through OnCompleted. The message is
    /// sent to the UI dispatcher, and nothing is shown when there is no Application.
    /// </summary>
    public void GenerateReport(string pdfPath)
    {
        var engine = new ReportEngine(pdfPath);
        engine.OnCompleted = (sender, args) =>
        {
            // Product messages are appended even when the file was written.
            var errors = string.Join("\n", args.ErrorMessages);
            var message = args.IsSuccessful ? $"The report is saved as {pdfPath}." : "The report could not be written.";
            Application.Current?.Dispatcher.BeginInvoke(() =>
                ModernDialog.ShowMessage(string.IsNullOrEmpty(errors) ? message : message + "\n" + errors, "Generate Report", MessageBoxButton.OK));
        };
        // ToList copies the page list, so adding or removing pages during the run does not change
        // what is rendered.
        _ = engine.GenerateReportAsync(new ReportDocumentTemplate { ReportDocuments = Documents.ToList() });
    }

    public async void DeleteCurrentTemplate()
    {
        // Only a template stored on the server (id above zero) can be deleted; afterwards the
        // designer resets to a blank template.
        if (CurrentTemplateId is not > 0) return;
        if (ModernDialog.ShowMessage($"Do you want to delete the template {TemplateName}?", "Delete Template",
                MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        await ReportServiceAdaptor.GetInstance().DeleteTemplate(CurrentTemplateId.Value);
        LoadTemplate(null, null);
    }

    /// <summary>
    /// The OK button is enabled only while the chooser's EnableOkButton is true.
    /// </summary>
    private void OpenTemplate()
    {
        var chooser = new ChooseTemplateViewModel();
        var dialog = new ModernDialog { Title = "Open Template", Content = new ChooseTemplateUI { DataContext = chooser } };
        dialog.Buttons = new[] { dialog.OkButton, dialog.CancelButton };
        dialog.OkButton.DataContext = chooser;
        dialog.OkButton.SetBinding(UIElement.IsEnabledProperty, new Binding(nameof(ChooseTemplateViewModel.EnableOkButton)));
        if (dialog.ShowDialog() != true) return;

        // The fetch runs on the thread pool, and the UI thread blocks on Result until it finishes.
        var template = Task.Run(() => ReportServiceAdaptor.GetInstance().GetTemplate(chooser.SelectedId, ReportTemplateMode.EditMode)).Result;
        // A missing template or empty XML gives null content, which LoadTemplate turns into one
        // blank page.
        LoadTemplate(template, SerializerHelper.Deserialize<ReportDocumentTemplate>(template?.Template));
    }

    /// <summary>
    /// Replaces all pages and metadata. With a null template this is a new, unsaved template owned
    /// by the current user; otherwise ownership compares the template's Owner with the signed-in
    /// username.
    /// </summary>
    private void LoadTemplate(EcoConnectReportSvc.Models.ReportTemplate template, ReportDocumentTemplate content)
    {
        Documents.Clear();
        foreach (var document in content?.ReportDocuments ?? [])
        {
            AddDocument(document);
        }
        // Guarantees at least one page and selects the first one.
        if (!Documents.Any()) AddDocument(new ReportDocument());
        CurrentDocument = Documents.First();

        CurrentTemplateId = template?.ReportTemplateId;
        TemplateName = template?.TemplateName;
        TemplateDescription = template?.Description;
        _shareListId = template?.ShareListId;
        // An empty publish date means draft; otherwise the string is parsed with the current
        // culture.
        _publishedDate = string.IsNullOrEmpty(template?.PublishedDate) ? null : Convert.ToDateTime(template.PublishedDate);
        IsTemplateOwner = template == null
                          || template.Owner == ServiceLocator.Current.GetInstance<ICredentialManager>()?.Username;
        OnPropertyChanged(nameof(CurrentTemplateId));
        OnPropertyChanged(nameof(TemplateName));
        OnPropertyChanged(nameof(IsTemplateOwner));
    }

    /// <summary>
    /// Numbers the page by its position. It re-applies the component bounds whenever the page
    /// raises PropertyChanged, for example after a size or margin change, and makes the page
    /// current.
    /// </summary>
    private void AddDocument(ReportDocument document)
    {
        document.PageIndex = Documents.Count;
        document.PropertyChanged += (_, _) => SetBounds(document);
        Documents.Add(document);
        SetBounds(document);
        CurrentDocument = document;
    }

    private void DeleteDocument()
    {
        // Pages after the removed one are renumbered so PageIndex still equals position; First
        // relies on the command leaving at least one page.
        Documents.Remove(CurrentDocument);
        for (var i = 0; i < Documents.Count; i++) Documents[i].PageIndex = i;
        CurrentDocument = Documents.First();
    }

    /// <summary>
    /// Creates a component of the named kind. An unknown kind or a cancelled picker adds nothing. A
    /// new component gets a fresh GUID id, is clamped to the page margins and becomes the
    /// selection.
    /// </summary>
    private void AddComponent(string kind)
    {
        if (CurrentDocument == null) return;
        BaseModel model = kind switch
        {
            "Text" => new TextModel { Content = "Text" },
            "Date" => new FieldDataModel { FieldSelected = FieldDataSelectEnum.CurrentDate },
            "User" => new FieldDataModel { FieldSelected = FieldDataSelectEnum.CurrentUser },
            "Line" => new LineModel(),
            "Rectangle" => new RectangleModel(),
            "Image" => PickImage(),
            "Product" => PickProduct(),
            "MyEcProduct" => PickMyEcProduct(),
            _ => null
        };
        if (model == null) return;
        model.Id = Guid.NewGuid().ToString();
        CurrentDocument.Models.Add(model);
        SetBounds(model, CurrentDocument);
        SelectedModel = model;
    }

    private static ImageModel PickImage()
    {
        var dialog = new OpenFileDialog { Title = "Add Image", Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp" };
        if (dialog.ShowDialog() != true) return null;
        // The file bytes are stored as Base64, which the report engine decodes back to an image.
        return new ImageModel { ImageData = Convert.ToBase64String(File.ReadAllBytes(dialog.FileName)) };
    }

    private static EcProductModel PickProduct()
    {
        var selector = new EcSelectorViewModel();
        new EcoConnectProductSelector(selector) { Title = "Add Product" }.ShowDialog();
        if (selector.SelectedProduct == null) return null;
        // The product id is copied from the selected product.
        return new EcProductModel { ForecastControlProductId = selector.SelectedProduct.ProductId, Product = selector.SelectedProduct };
    }

    private static MyEcProductModel PickMyEcProduct()
    {
        var request = new RequestMyEcChartViewModel();
        var window = new MyEcoConnectSelector(request) { Title = "Add My EC Product" };
        // The selector window closes itself when the request completes; HasSelection separates a
        // pick from a cancel.
        request.Completed += (_, _) => window.Close();
        window.ShowDialog();
        return request.HasSelection ? new MyEcProductModel { MyEcProduct = request.ProductInfo } : null;
    }

    /// <summary>
    /// The dialog has no buttons and closes on the view model's RequestToClose. When recipients
    /// changed, the list is saved, and its id is kept for later saves.
    /// </summary>
    private void Share()
    {
        var shared = new SharedViewModel(DistributionListType.Template);
        if (_shareListId is > 0) shared.DistributionListId = _shareListId.Value;
        var dialog = new ModernDialog { Title = "Share Template", Content = new ShareUI { DataContext = shared } };
        dialog.Buttons = Array.Empty<Button>();
        shared.RequestToClose += (_, _) => dialog.Close();
        dialog.ShowDialog();
        if (!shared.NeedSave) return;

        var adaptor = DistributionServiceAdaptor.GetInstance();
        _shareListId = Task.Run(() => adaptor.SaveDistributionList(_shareListId.GetValueOrDefault(),
            TemplateName ?? "Template share", DistributionListType.Template, shared.SelectedRecipients)).Result;
        // An unsaved template keeps only the list id; it reaches the server on the next
        // SaveAsTemplate.
        if (CurrentTemplateId is not > 0) return;
        var xml = SerializerHelper.Serialize(new ReportDocumentTemplate { ReportDocuments = Documents.ToList() });
        Task.Run(() => ReportServiceAdaptor.GetInstance().SaveTemplate(TemplateName, TemplateDescription, xml,
            CurrentTemplateId, _publishedDate, _shareListId)).Wait();
    }

    /// <summary>
    /// Returns true only when the dialog closes with OK; OK is enabled only through EnableOkButton.
    /// </summary>
    private static bool AskName(string title, SaveComponentViewModel saveViewModel)
    {
        var dialog = new ModernDialog { Title = title, Content = new SaveUiComponent { DataContext = saveViewModel } };
        dialog.Buttons = new[] { dialog.OkButton, dialog.CancelButton };
        dialog.OkButton.DataContext = saveViewModel;
        dialog.OkButton.SetBinding(UIElement.IsEnabledProperty, new Binding(nameof(SaveComponentViewModel.EnableOkButton)));
        return dialog.ShowDialog() == true;
    }

    private static void SetBounds(ReportDocument document)
    {
        foreach (var model in document.Models) SetBounds(model, document);
    }

    /// <summary>Keeps a component inside its page's margins.</summary>
    private static void SetBounds(BaseModel model, ReportDocument document)
    {
        var margin = document.Margin;
        model.MinX = (float)margin.Left;
        model.MinY = (float)margin.Top;
        model.MaxX = document.Width - (float)margin.Right;
        model.MaxY = document.Height - (float)margin.Bottom;
    }
}
