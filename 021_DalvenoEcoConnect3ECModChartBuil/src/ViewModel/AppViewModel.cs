/*
 * Drives the chart builder's top-level workflow: starting a new chart, opening a saved custom
 * chart, copying a system chart, closing the editor, and saving either as a custom product or as a
 * visualisation template. Each Begin or New path builds a fresh EditorViewModel, loads a
 * MyEcProduct into it with SetExistingChart, then raises ShowEditor so the host can display it.
 * Paths that need a chart chosen elsewhere only raise RequestMyEcChart or RequestPublicChart; the
 * chosen chart comes back through BeginEditMyEcChart or BeginCopyEditSysChart. _currentTemplateId
 * carries the template linked to the current chart into RequestSaveAsTemplate. Services are
 * resolved at call time, and loading failures are logged and recorded on the editor instead of
 * propagating.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using FirstFloor.ModernUI.Windows.Controls;
using EcChartDefinition.Decorators;
using Microsoft.Practices.ServiceLocation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Ioc;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using EcoConnectProductSvc;
using ChartViewer.Preprocessor;
using Dalveno.EcoConnect3.ECModChartBuilder.View;
using Dalveno.EcoConnect3.ECModChartBuilder.PersistenceUI;

// ReSharper disable ExplicitCallerInfoArgument

namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    public class AppViewModel : NotifyPropertyChanged
    {
        private bool _isEditingChart;
        /// <summary>
        /// Template id tied to the current chart, with 0 meaning none. RequestSaveAsTemplate uses
        /// it only when it is greater than 0, to look up the description to prefill. It is set from
        /// a copied system chart's DefaultVisualisationId, reset when a custom chart has no source
        /// product, and replaced after each template save dialog.
        /// </summary>
        private long? _currentTemplateId = 0; 

        public event EventHandler? ShowEditor;
        /// <summary>
        /// Raised after a load attempt whether it succeeded or failed, so the host shows the editor
        /// together with any fatal error recorded on it.
        /// </summary>
        private void NotifyShowEditor()
        {
            if (ShowEditor != null)
            {
                ShowEditor(this, new EventArgs());
            }
        }

        public event EventHandler CloseEditor;
        private void NotifyCloseEditor()
        {
            if (CloseEditor != null)
            {
                CloseEditor(this, new EventArgs());
            }
        }

        /// <summary>
        /// Only signals the host; the selected chart is applied through BeginEditMyEcChart, which
        /// this class never calls itself.
        /// </summary>
        public event EventHandler RequestMyEcChart;
        private void NotifyRequestMyEcChart()
        {
            if (RequestMyEcChart != null)
            {
                RequestMyEcChart(this, new EventArgs());
            }
        }

        /// <summary>
        /// Counterpart of RequestMyEcChart for system charts; the selection returns through
        /// BeginCopyEditSysChart.
        /// </summary>
        public event EventHandler RequestPublicChart;
        private void NotifyRequestPublicChart()
        {
            if (RequestPublicChart != null)
            {
                RequestPublicChart(this, new EventArgs());
            }
        }

        public bool IsModified { get; set; } = true; // Always ask user if they want to save
        public bool PromptToCopy { get; set; } = true;

        public AppViewModel(bool canCreateTemplate)
        {
            CanCreateTemplate = canCreateTemplate;
        }

        public bool IsEditingChart
        {
            get { return _isEditingChart; }
            set
            {
                _isEditingChart = value;
                OnPropertyChanged(nameof(IsEditingChart));
            }
        }

        public EditorViewModel? EditorViewModel { get; set; }
        public bool CanCreateTemplate { get; set; }

        /// <summary>
        /// With CanCreateTemplate true this yields "Create a new chart or a template"; otherwise
        /// only "Create a new chart".
        /// </summary>
        public string CreateNewChartMessage
        {
            get
            {
                string message = "Create a new chart";
                if (CanCreateTemplate)
                    return message + " or a template";
                return message;
            }
        }

        /// <summary>
        /// Asks for a chart name in a modal dialog, then builds an empty chart under that name and
        /// loads it into a new editor. Cancelling returns before ShowEditor is raised, so no editor
        /// appears.
        /// </summary>
        public void RequestNewChart()
        {
            try
            {
                var messageDialog = new ModernDialog
                                    {
                                        Title = "Create new chart"
                                    };

                var w = new NewChartDlg();
                var mdl = new NewChartDlgViewModel();
                w.Model = mdl;
                messageDialog.Content = w;

                messageDialog.Buttons = new[] { messageDialog.OkButton, messageDialog.CancelButton };
                // Finds the OK button by its string content and hands it to NewChartDlg; buttons
                // whose content is not a string are skipped.
                foreach (var c in messageDialog.Buttons)
                {
                    var content = c.Content as string;
                    if (content != null)
                    {
                        if (content.Equals("ok"))
                        {
                            w.OkBtn = c;
                        }
                    }
                }

                var result = messageDialog.ShowDialog();
                // ShowDialog returns a nullable bool, and both false and null count as cancel.
                if (result != true)
                {
                    return;
                }

                var myEcProduct = BuildNewChart(mdl.Name);
                // BuildNewChart has just assigned EditorViewModel, so the editor that receives
                // this product is the new one.
                EditorViewModel!.SetExistingChart(myEcProduct);
            }
            catch (Exception e)
            {
                var l = ServiceLocator.Current.GetInstance<ILoggingService>();
                l?.LogException(e, "Error loading system chart copy for editing.");
                EditorViewModel!.HasFatalError = true;
                EditorViewModel!.FatalErrorMessage = e.Message;
            }
            NotifyShowEditor();
        }

        /// <summary>
        /// Replaces EditorViewModel as a side effect, then creates a banded chart with a common X
        /// axis and one empty plot band. The preprocessor serialises it to XML, which becomes
        /// ProductInitialisationData. MyEcProductId 0 and a null SourceProductId mark a product
        /// that has never been saved and has no source.
        /// </summary>
        private MyEcProduct BuildNewChart(string name)
        {
            // Create a new editor with an empty default chart
            EditorViewModel = new EditorViewModel
            {
                CanCreateTemplate = CanCreateTemplate
            };

            var commonXAxis = new EcChartDefinition.Axis.CommonXAxis();
            var chart = new EcChartDefinition.BandedChart()
                        {
                            ChartHeader = new ChartHeader() { Caption = name },
                            CommonXAxis = commonXAxis
                        };
            chart.PlotBands.Add(new EcChartDefinition.Band.PlotBand());

            var preprocessor = new EcoConnectXmlPreprocessor();
            string chartTemplate = preprocessor.SerializeChart(chart);


            var myEcProduct = new MyEcProduct
            {
                Name = name,
                CategoryId = GetDefaultCategoryId() ?? 0,
                Description = name,
                ProductInitialisationData = chartTemplate,
                MyEcProductId = 0,
                ObjectClass = "CompositeValueProduct",
                SourceProductId = null
            };
            return myEcProduct;
        }

        /// <summary>
        /// Throws when the service cannot be resolved, and returns null when the service has no
        /// default category.
        /// </summary>
        private long? GetDefaultCategoryId()
        {        
            var myEcService = SimpleIoc.Default.GetInstance<IMyEcService>();
            if (myEcService == null)
            {
                throw new Exception("Unable to access myEc service.");
            }
            return myEcService.GetDefaultCategory()?.CategoryId;
        }

        public void RequestEditMyEcChart()
        {
            NotifyRequestMyEcChart();
        }

        /// <summary>
        /// Loads an existing custom chart into a fresh editor. A SourceProductId of null or 0
        /// resets the template id to 0. Any other value keeps the id from the previous session.
        /// </summary>
        public void BeginEditMyEcChart(MyEcProduct data)
        {
            EditorViewModel = new EditorViewModel()
            {
                CanCreateTemplate = CanCreateTemplate
            };
            if (data.SourceProductId.GetValueOrDefault() == 0)
                _currentTemplateId = 0;
            EditorViewModel.SetExistingChart(data);
            NotifyShowEditor();
        }

        public void RequestCopyEditSysChart()
        {
            NotifyRequestPublicChart();
        }

        /// <summary>
        /// Runs as async void, so every failure must be caught here. The editor is created before
        /// the try block so the catch can mark it as failed. ShowEditor is raised in both outcomes.
        /// </summary>
        public async void BeginCopyEditSysChart(long productId)
        {
            // Create a new editor with an empty default chart
            EditorViewModel = new EditorViewModel()
            {
                CanCreateTemplate = CanCreateTemplate
            };

            try
            {
                var productService = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
                if (productService == null)
                {
                    throw new Exception("Unable to access product service.");
                }

                var source = await productService.GetLiveProductSummary(productId);
                // Remembers the system chart's default visualisation so a later template save can
                // prefill its description.
                _currentTemplateId = source.DefaultVisualisationId;
                var myEcProduct =  await CreateNewMyEcCopyFromProductId(productId);

                EditorViewModel.SetExistingChart(myEcProduct);
            }
            catch (Exception e)
            {
                var l = ServiceLocator.Current.GetInstance<ILoggingService>();
                l?.LogException(e, "Error loading system chart copy for editing.");
                EditorViewModel!.HasFatalError = true;
                EditorViewModel!.FatalErrorMessage = e.Message;
            }
            NotifyShowEditor();
        }

        /// <summary>
        /// Builds an unsaved MyEcProduct from a system product summary. Each missing service
        /// throws, and the caller's catch turns that into an editor error. For example, a source
        /// named "Rainfall" gives the name and description "Copy of Rainfall".
        /// </summary>
        private async Task<MyEcProduct> CreateNewMyEcCopyFromProductId(long productId)
        {
            // Create an ec product representing a copy of the system chart for editing
            var productService = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
            if (productService == null)
            {
                throw new Exception("Unable to access product service.");
            }

            var credentialManager = ServiceLocator.Current.GetInstance<ICredentialManager>();
            if (credentialManager == null)
            {
                throw new Exception("Unable to access credentials service.");
            }

            var myEcService = SimpleIoc.Default.GetInstance<IMyEcService>();
            if (myEcService == null)
            {
                throw new Exception("Unable to access myEc service.");
            }

            var source = await productService.GetLiveProductSummary(productId);
            
            var newInfo = myEcService.BuildNewInfoFromProductSummary(source);
            newInfo.Name = "Copy of " + source.Name;
            newInfo.Description = "Copy of " + source.Name;
            // Clearing the source link means the copy is saved as an independent custom chart.
            newInfo.SourceProductId = null;

            var preprocessor = new EcoConnectXmlPreprocessor();
            // The chart XML comes from the preprocessor's processed template for the source
            // product, not from the summary itself.
            string templateChart = await preprocessor.GetProcessedTemplateForEcProduct(source);
            newInfo.ProductInitialisationData = templateChart;
            return newInfo;
        }

        /// <summary>
        /// Cancel keeps the editor open. Yes saves first, and a cancelled or failed save also keeps
        /// it open. No closes without saving.
        /// </summary>
        public void RequestCloseEditor()
        {
            if (IsModified)
            {
                MessageBoxResult res = ModernDialog.ShowMessage("Do you wish to save this chart first?", "Close chart", MessageBoxButton.YesNoCancel);
                if (res == MessageBoxResult.Cancel)
                    return;
                if (res == MessageBoxResult.Yes)
                    if (HandleSave() == false)
                        return;
            }
            NotifyCloseEditor();
        }

        public void RequestSave()
        {
            HandleSave();
        }

        /// <summary>
        /// Saves the current chart as a visualisation template. A null result from
        /// ConvertChartToTemplate shows an error and stops.
        /// </summary>
        public async void RequestSaveAsTemplate()
        {
            string ? xmlTemplate = EditorViewModel!.ConvertChartToTemplate();
            if (xmlTemplate == null)
            {
                var errorDialog = new ModernDialog()
                {
                    Title = "Save Visualisation Template Error",
                    Content = "There is not template to be saved. Please check the log file to find more information"
                };
                errorDialog.Buttons = new[] { errorDialog.OkButton};
                errorDialog.ShowDialog();
                return;
            }

            // Maps template ids to descriptions. The descriptions feed the save dialog, and the
            // map later turns the chosen name back into an id.
            Dictionary<long, string> templateIdAndDescriptions = EcoConnectProductService.GetTemplateIdAndDescriptions().Result;
            string? existingTemplateDescription = (_currentTemplateId > 0) ? templateIdAndDescriptions[_currentTemplateId.GetValueOrDefault()] : null;
            var saveViewModel = new SaveDialogViewModel(templateIdAndDescriptions.Values.ToList() )
                                {
                                    Name = existingTemplateDescription
                                }; 
            var view  = new SaveUI
            {
                DataContext = saveViewModel
            };

            var messageDialog = new ModernDialog
                                {
                                    Title = "Save visualisation Template",
                                    Content = view
                                };

            // Binds the OK button's IsEnabled to the dialog model's EnableOkButton, so the model
            // decides when OK can be pressed.
            messageDialog.Buttons = new[] { messageDialog.OkButton, messageDialog.CancelButton };
            foreach (var c in messageDialog.Buttons)
            {
                var content = c.Content as string;
                if (content != null)
                {
                    if (content.Equals("ok"))
                    {
                        c.DataContext = saveViewModel;
                        var bind = new Binding("EnableOkButton");
                        c.SetBinding(UIElement.IsEnabledProperty, bind);
                    }
                }
            }

            messageDialog.ShowDialog();
            // Only an explicit false result cancels; a null DialogResult continues to the save.
            if (messageDialog.DialogResult.HasValue)
            {
                if (!(bool)messageDialog.DialogResult)
                {
                    return;
                }
            }

            // Finds the id by matching description. Given {5:"Daily", 9:"Weekly"}, the name
            // "Weekly" gives 9 and "Monthly" gives 0, which is passed to the save as the id for a
            // new name.
            _currentTemplateId = templateIdAndDescriptions.Where(v => v.Value == saveViewModel.Name).Select(v => v.Key).SingleOrDefault();

            // The id chosen above stays in _currentTemplateId even when this save reports failure.
            if (!await EcoConnectProductService.SaveVisualizationTemplate(saveViewModel.Name, xmlTemplate,_currentTemplateId))
            {
                ModernDialog.ShowMessage("An error occurred saving this template - please see the logs for details.", "Save Visualisation Template Error", MessageBoxButton.OK);
            }
        }
        
        /// <summary>
        /// Returns true only after the product is stored, and false on cancel or any exception,
        /// which lets RequestCloseEditor keep the editor open. First it pulls the editor state into
        /// MyEcProduct and replaces a zero category with the default one.
        /// </summary>
        private bool HandleSave()
        {
            try
            {
                EditorViewModel!.UpdateMyEcProductInfo();
                if (EditorViewModel.MyEcProduct.CategoryId == 0)
                {
                    EditorViewModel.MyEcProduct.CategoryId = GetDefaultCategoryId() ?? 0;
                }

                var myEcProduct = EditorViewModel.MyEcProduct;
                var myEcService = SimpleIoc.Default.GetInstance<IMyEcService>();
                if (myEcService == null)
                {
                    throw new Exception("Unable to access myEc service.");
                }

                // Passing null gives the dialog no list of existing names, and the name field
                // starts with the product's current name.
                var saveViewModel = new SaveDialogViewModel(null);
                var view = new SaveUI();

                saveViewModel.Name = myEcProduct.Name;
                view.DataContext = saveViewModel;

                var messageDialog = new ModernDialog
                                    {
                                        Title = "Save custom chart",
                                        Content = view
                                    };

                messageDialog.Buttons = new[] { messageDialog.OkButton, messageDialog.CancelButton };
                foreach (var c in messageDialog.Buttons)
                {
                    var content = c.Content as string;
                    if (content != null)
                    {
                        if (content.Equals("ok"))
                        {
                            c.DataContext = saveViewModel;
                            var bind = new Binding("EnableOkButton");
                            c.SetBinding(UIElement.IsEnabledProperty, bind);
                        }
                    }
                }

                // As in the template save, only an explicit false DialogResult cancels.
                messageDialog.ShowDialog();
                if (messageDialog.DialogResult.HasValue)
                {
                    if (!(bool) messageDialog.DialogResult)
                    {
                        return false;
                    }
                }

                // An existing name means overwriting. The product found by that name supplies
                // MyEcProductId, so the save updates that record. A missing product throws into
                // the catch below.
                if (saveViewModel.NameAlreadyExists == true)
                {
                    var existingProduct = myEcService.GetProductInfoByName(saveViewModel.Name);
                    if (existingProduct == null)
                    {
                        throw new Exception("Target MyEc Product not found.");
                    }

                    myEcProduct.Name = saveViewModel.Name;
                    myEcProduct.MyEcProductId = existingProduct.MyEcProductId;
                    // The save runs on the thread pool and this thread waits for its result. That
                    // keeps the dialog flow synchronous, so the method can return a bool.
                    EditorViewModel.MyEcProduct = Task.Run(() => myEcService.SaveProduct(myEcProduct)).Result;
                }
                else
                {
                    // A new name produces a separate product with id 0 that copies the chart data
                    // and keeps the source link. The editor's current product object is left
                    // unchanged.
                    var newMyEcProduct = new MyEcProduct
                                         {
                                             CategoryId = myEcProduct.CategoryId,
                                             Name = saveViewModel.Name,
                                             Description = myEcProduct.Description,
                                             MyEcProductId = 0,
                                             ObjectClass = myEcProduct.ObjectClass,
                                             SourceProductId = myEcProduct.SourceProductId,
                                             ProductInitialisationData = myEcProduct.ProductInitialisationData
                                         };
                    var task = Task.Run(async () => { return await myEcService.SaveProduct(newMyEcProduct);});
                    task.Wait();
                    // The returned product replaces the editor's copy, so later saves use the
                    // stored record.
                    EditorViewModel.MyEcProduct = task.Result;
                }
                // Cleared only after a successful save.
                EditorViewModel.RequiresSave = false;
            }
            catch (Exception e)
            {
                var l = ServiceLocator.Current.GetInstance<ILoggingService>();
                l?.LogException(e, "Error loading system chart copy for editing.");
                ModernDialog.ShowMessage("An error occurred saving this product - please see the logs for details.", "Error", MessageBoxButton.OK);
                return false;
            }

            return true;
        }
    }
}
