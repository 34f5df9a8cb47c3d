/*
 * Loads a composite product and turns it into one table model per validity day, keyed by date.
 * Setting `ProductId` resets state and starts `OnLoad`, which fetches the product summary and XML
 * table definition once and then runs `ProcessData`. `ProcessData` fetches data for the whole date
 * span and merges it into the table's data sources. It then builds a `TableVisualModel` for each
 * day and selects the first day. Selecting a day ends the loading state and raises
 * `ModelLoadCompleted`; any failure during loading sets `HasError` and raises `ErrorOnLoaded`. The
 * mouse cursor is set to wait while loading and cleared on success or error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using ChartViewer.Preprocessor;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectFoundation.Notification;
using Dalveno.EcoConnect.Module.CompositeTableSys.Model;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using System.Xml.Serialization;
using System.Windows.Media;
using Color = System.Drawing.Color;
using System.Linq;
using System.Threading.Tasks;
using CommonElements.UnitOfMeasure;

namespace Dalveno.EcoConnect.Module.CompositeTableSys.ViewModel;

public class
    CompositeTableViewModel : NotifyPropertyChanged
{
    private long _productId;
    private CompositeTableData _tableDefinition;
    public ObservableCollection<string> AvailableValidityDays { get; set; }
    private string _selectedDate;
    private DateTime? _selectedAnalysisTime;
    /// <summary>
    /// Day models built by `ProcessData`, keyed by the day text in "yyyy-M-d" form; the same keys
    /// fill `AvailableValidityDays` and are the only values `SelectedDate` may take.
    /// </summary>
    private Dictionary<string, TableVisualModel> _visualModels;
    /// <summary>
    /// Start of the span last fetched, so `ProcessData` can skip refetching when the span has not
    /// moved.
    /// </summary>
    private DateTime? _dataStartDate;
    
    public List<DateTime> AvailableAllAnalysisTime { get; set; }
    /// <summary>
    /// Analysis times present in every data source that returned data; `AvailableAllAnalysisTime`
    /// holds those present in at least one.
    /// </summary>
    public List<DateTime> AvailableCommonAnalysisTime { get; set; }

    
    public bool IsLoading { get; set; } = true;
    public bool Loaded => !IsLoading;
    public bool HasError { get; set; }
    public string ErrorMessage { get; set; }

    public string LocationName => ProductSummary?.Location?.ShortName;
    public DateTime? RequireDate { get; set; }
    public Settings DefaultSettings
    {
        get => _tableDefinition?.DefaultSettings;
    }
    

    public DateTime? SelectedAnalysisTime
    {
        get => _selectedAnalysisTime;
        set
        {
            if (_selectedAnalysisTime == value)
            {
                return;
            }

            _selectedAnalysisTime = value;
            OnPropertyChanged(nameof(SelectedAnalysisTime));
            OnPropertyChanged(nameof(LabelMessage));
        }
    }

    public string LabelMessage
    {
        get
        {
            var labelMessage = "Choose validity date for forecast";
            if (SelectedAnalysisTime != null)
            {
                labelMessage += $" (produced on {SelectedAnalysisTime.Value.ToLocalTime():yyyy-MM-dd HH:mm:ss})";
            }

            return labelMessage;
        }
    }

    public string SelectedDate
    {
        get => _selectedDate;
        set
        {
            if (_selectedDate == value)
            {
                return;
            }

            _selectedDate = value;
            // Looks the key up directly, so a non-null value not produced by `ProcessData` throws
            // `KeyNotFoundException`.
            SelectedTableModel = _selectedDate == null ? null : _visualModels[_selectedDate];

            // A non-null selection marks the end of a load: loading flags flip, the wait cursor is
            // cleared and `ModelLoadCompleted` fires before the property notifications.
            if (value != null)
            {
                IsLoading = false;
                Mouse.OverrideCursor = null;
                ModelLoadCompleted?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged(nameof(IsLoading));
                OnPropertyChanged(nameof(Loaded));
            }

            OnPropertyChanged(nameof(SelectedDate));
            OnPropertyChanged(nameof(SelectedTableModel));
        }
    }

    public TableVisualModel SelectedTableModel { get; set; }

    public event EventHandler ModelLoadCompleted;
    public event EventHandler ErrorOnLoaded;

    public long ProductId
    {
        get => _productId;
        set
        {
            if (_productId == value)
            {
                return;
            }

            // Clearing the summary, definition and analysis time forces `OnLoad` to refetch
            // everything for the new product and to pick the newest common analysis time again.
            HasError = false;
            _productId = value;
            ProductSummary = null;
            _tableDefinition = null;
            SelectedAnalysisTime = null;
            IsLoading = true;
            ErrorMessage = "";
            Mouse.OverrideCursor = Cursors.Wait;
            OnPropertyChanged(nameof(IsLoading));
            OnPropertyChanged(nameof(Loaded));
            OnPropertyChanged(nameof(HasError));
            OnPropertyChanged(nameof(ErrorMessage));
            // `OnLoad` is async void, so this returns at its first await; `ProductId` is notified
            // before loading finishes.
            OnLoad();
            OnPropertyChanged(nameof(ProductId));
        }
    }

    public string ProductClass { get; set; }
    public ProductSummary ProductSummary { get; set; }

    /// <summary>
    /// Keeps the summary, table definition and selected analysis time, so `ProcessData` refetches
    /// only if the start day has moved or the selected time is no longer common; otherwise the day
    /// tables are rebuilt from data already held.
    /// </summary>
    public void Reload()
    {

            IsLoading = true;
            Mouse.OverrideCursor = Cursors.Wait;
            SelectedTableModel?.Data?.Clear();
            OnPropertyChanged(nameof(Loaded));
            OnPropertyChanged(nameof(IsLoading));
            OnPropertyChanged(nameof(SelectedTableModel));
            OnLoad();

    }

    public async void OnLoad()
    {
        try
        {
            // A zero id means nothing has been assigned yet, and no load or error is produced.
            if (ProductId == 0)
            {
                return;
            }

            // The summary and template are fetched only when either is missing, which after a
            // reset means once per product.
            if (ProductSummary == null || _tableDefinition == null)
            {
                await GetProductSummaryAndTableDef();
            }

            await ProcessData();
        }
        catch (Exception e)
        {
            var loggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
            loggingService?.LogException(e, "Error OnLoad data from CompositeTableViewModel");

            Mouse.OverrideCursor = null;
            HasError = true;
            ErrorMessage = "Error occurs when loading the data";
            OnPropertyChanged(nameof(HasError));
            OnPropertyChanged(nameof(ErrorMessage));
            ErrorOnLoaded?.Invoke(this, new EventArgs());
        }
    }

    /// <summary>
    /// Returns the product id of the first data source that is not daily and has a display name, or
    /// null when none matches; it needs the table definition to be loaded.
    /// </summary>
    public long? GetForecastId()
    {
        return _tableDefinition.DataSources
            .FirstOrDefault(d => d is { ShowDaily: false, DisplayName: not null })?.ProductId;
    }

    private async Task GetProductSummaryAndTableDef()
    {
        var catalogueService = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
        if (catalogueService == null)
        {
            throw new Exception("Catalog service is unavailable");
        }

        var productSummary = await catalogueService.GetLiveProductSummary(ProductId);

        var xmlSource = await GetTemplate(productSummary);

        // Both fields are assigned only after the template has been fetched, so a failure while
        // fetching leaves them as they were.
        ProductSummary = productSummary;
        _tableDefinition = DataTableFromXml(xmlSource);
        OnPropertyChanged(nameof(LocationName));
    }

    private async Task ProcessData()
    {
        AvailableValidityDays?.Clear();

        var apiDurationInDay = _tableDefinition.DefaultSettings.DurationInDays;
        var defaultSettings = _tableDefinition.DefaultSettings;

        // Start and end times are hour counts from the default settings, used both for column
        // headers and for each day's time window.
        var startTimespan = TimeSpan.FromHours(defaultSettings.StartTime);
        var endTimespan = TimeSpan.FromHours(defaultSettings.EndTime);
        Dictionary<double, string> headers = new();
        // Headers run from `StartTime` to `EndTime` inclusive in interval steps; for example,
        // start 6, end 18 and interval 6 give keys 6, 12 and 18 with labels "6 AM", "12 PM" and "6
        // PM".
        for (var hour = defaultSettings.StartTime; hour <= defaultSettings.EndTime;
             hour += defaultSettings.TimeIntervalInHours)
        {
            var time = TimeSpan.FromHours(hour);
            var dummyItem = DateTime.Today.Add(time);
            headers.Add(hour, dummyItem.ToString("h tt"));
        }

        // When the start hour is past `EndTime`, the first day moves to the next midnight; for
        // example, with `EndTime` 18 a time of 19:30 starts at the following day's 00:00.
        // Otherwise the time of day is kept.
        var startDate = (RequireDate ?? DateTime.Now);
        if (startDate.Hour > defaultSettings.EndTime)
        {
            startDate = startDate.Date.AddDays(1);
        }

        var endDate = (startDate).AddDays(apiDurationInDay);

        // On the first pass `SelectedAnalysisTime` is null, so the `Contains` check on the
        // possibly null common list is short-circuited. Data is refetched when the span start
        // changes or the chosen analysis time is no longer common to all sources.
        if (SelectedAnalysisTime == null || startDate != _dataStartDate ||
            !AvailableCommonAnalysisTime.Contains((DateTime)SelectedAnalysisTime))
        {
            var compositeProductModel =
                await
                    EcoConnectProductSvc.EcoConnectProductService.GetProductData<CompositeProductModel>(ProductId,
                        startDate,
                        endDate, "multiple");
            MergeDataWithDataSource(compositeProductModel);
            _dataStartDate = startDate;
        }

        _visualModels = new();
        // The cast is checked only after the fetch, so a non-composite product still triggers the
        // data request before throwing.
        var compositeProductSummary = ProductSummary as CompositeProductSummary;
        if (compositeProductSummary == null)
        {
            throw new Exception("Product is not composite product");
        }

        // Builds one model per day of `DurationInDays`, each limited to that day's start-to-end
        // hour window.
        for (var i = 0; i < apiDurationInDay; i++)
        {
            var startTimeInDay = startDate.AddDays(i).Date;
            var startTime = startTimeInDay.Add(startTimespan);
            var endTime = startTimeInDay.Add(endTimespan);

            var containedProductForDay = GetContainedProductForDay(startTime, endTime, compositeProductSummary);

            var tableVisualModel = new TableVisualModel()
            {
                ValidityDate = startTimeInDay,
                CurrentRawData = containedProductForDay,
                Headers = headers,
                DataSources = _tableDefinition.DataSources,
                DefaultSettings = _tableDefinition.DefaultSettings
            };
            // Keys use no zero padding, so day 5 of month 3 is written as "-3-5" after the year.
            _visualModels.Add(startTimeInDay.ToString("yyyy-M-d"), tableVisualModel);
            tableVisualModel.InitialDataTable();
        }

        AvailableValidityDays = new(_visualModels.Keys);
        OnPropertyChanged(nameof(AvailableValidityDays));
        // Clearing the field first makes the setter run even if the first day equals the previous
        // selection, so the load still completes and events fire.
        _selectedDate = null;
        SelectedDate = AvailableValidityDays.FirstOrDefault();
    }

    private List<DisplayData> GetContainedProductForDay(DateTime startTimeInDay,
        DateTime endTimeInDay, CompositeProductSummary compositeProductSummary)
    {
        var listDisplayData = new List<DisplayData>();
        // The first day's call picks the latest common analysis time and later days reuse it. With
        // no common times this gives `default(DateTime)`, which matches no data, so every source
        // gets an empty list.
        if (SelectedAnalysisTime == null)
        {
            SelectedAnalysisTime = AvailableCommonAnalysisTime.OrderByDescending(d => d).FirstOrDefault();
        }

        var listSourceData = _tableDefinition.DataSources
            .OrderBy(d => d.OrderIndex);
        foreach (var dataSource in listSourceData)
        {
            var productData =
                dataSource.ProductData?.Data?.FirstOrDefault(d =>
                    d.AnalysisTime == SelectedAnalysisTime);

            var displayData = new DisplayData()
            {
                ProductId = dataSource.ProductId,
                ExternalProductId = dataSource.ProductData?.ExternalProductId,
                ProductClass = dataSource.ProductData?.ProductClass,
                Data = new(),
                DisplayName = dataSource.DisplayName,
                OrderIndex = dataSource.OrderIndex,
                IsDailyData = dataSource.ShowDaily,
                MinColorValue = dataSource.MinColorValue,
                ValueFormat = dataSource.ValueFormat,
                DisplayUnit = dataSource.UnitOfMeasure == null
                    ? null
                    : UnitHelper.FindUnitByXmlName(dataSource.UnitOfMeasure)
            };


            if (productData != null)
            {
                // The source with `OrderIndex` 0 takes all tuples on the calendar day; other
                // sources keep only tuples within the start-to-end window, with both ends
                // included.
                displayData.Data = dataSource.OrderIndex == 0 ?
                    productData.Tuples.Where(oneData => oneData.ValidityTime.Date == startTimeInDay.Date).ToList() :
                    productData.Tuples.Where(oneData =>
                        oneData.ValidityTime >= startTimeInDay &&
                        oneData.ValidityTime <= endTimeInDay
                    ).ToList();
            }


            // `SingleOrDefault` throws if the summary lists the same product id twice; with no
            // match, `DefaultUnit` is left unset.
            var containedProduct =
                compositeProductSummary.ContainedProducts.SingleOrDefault(p =>
                    p.Summary.ProductId == dataSource.ProductId);

            if (containedProduct != null)
            {
                displayData.DefaultUnit = containedProduct.Summary.Range.Units;
            }


            listDisplayData.Add(displayData);
        }

        return listDisplayData;
    }

    /// <summary>
    /// Attaches each source's fetched data and builds two sets: the intersection and the union of
    /// analysis times across sources. For example, A with {t1, t2} and B with {t2, t3} give common
    /// {t2} and all {t1, t2, t3}.
    /// </summary>
    private void MergeDataWithDataSource(CompositeProductModel productData)
    {
        HashSet<DateTime> all = null;
        HashSet<DateTime> any = null;

        foreach (var dataSource in _tableDefinition.DataSources)
        {
            var productContain =
                productData.ProductContains.SingleOrDefault(p => p.ProductId == dataSource.ProductId);
            // A source with no match in the fetched data keeps whatever `ProductData` it already
            // had and is not counted in either set.
            if (productContain != null)
            {
                dataSource.ProductData = productContain;


                var availableAnalysisTime = productContain.Data
                    .Select(d => d.AnalysisTime)
                    .ToList();

                // Sources without analysis times are skipped, so they do not empty the
                // intersection.
                if (availableAnalysisTime.Count == 0)
                {
                    continue;
                }

                if (all == null)
                {
                    all = new(availableAnalysisTime);
                }
                else
                {
                    all.IntersectWith(availableAnalysisTime);
                }

                if (any == null)
                {
                    any = new(availableAnalysisTime);
                }
                else
                {
                    any.UnionWith(availableAnalysisTime);
                }
            }
        }

        // When no source contributed, both lists become empty rather than null.
        AvailableCommonAnalysisTime = all == null ? new() : all.ToList();
        AvailableAllAnalysisTime = any == null ? new() : any.ToList();
    }

    private async Task<string> GetTemplate(ProductSummary productSummary)
    {
        var templator = new EcoConnectXmlPreprocessor();
        var processedTemplate =
            await templator.GetProcessedTemplateForEcProduct(productSummary);
        return processedTemplate;
    }

    /// <summary>
    /// Deserializes the preprocessed template into the table definition; failures are logged and
    /// rethrown so that `OnLoad` reports them.
    /// </summary>
    private CompositeTableData DataTableFromXml(string xmlSource)
    {
        try
        {
            var xmlSerializer = new XmlSerializer(typeof(CompositeTableData));
            CompositeTableData viewerData;

            using (var xmlReader = new System.IO.StringReader(xmlSource))
            {
                viewerData = (CompositeTableData)xmlSerializer.Deserialize(xmlReader);
            }

            return viewerData;
        }
        catch (Exception e)
        {
            var loggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
            loggingService?.LogException(e, "Error loading template xml");
            throw;
        }
    }
}
