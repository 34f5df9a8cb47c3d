/*
 * Loads a grouped forecast product and turns it into pages of summary tables for display.
 * InitialiseFromStateString restores the product id and time settings from XML. InitModel then
 * fetches the live catalogue summary and picks the validity start time, and LoadAsync fetches the
 * grouped tables and builds one ForecastPage per validity time. Each path through InitModel and
 * LoadAsync ends by raising LoadComplete, whether it succeeded or failed, and ModelState tells the
 * listener which. StateString serialises the current product and time back to XML so the view can
 * be restored later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;

#pragma warning disable CS8600

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

public class ForecastGroupedTableProductModel : DependencyObject, IProductModel
{
    public ForecastGroupedTableProductModel()
    {
        ModelState = State.Unloaded;
        ForecastPages = new List<ForecastPage>();
    }

    public enum State
    {
        Unloaded,
        Loading,
        Loaded,
        Error
    }

    public State ModelState { get; set; }
    public long ProductId { get; set; }
    public ForecastProductSummary ProductSummary { get; set; }
    public DateTime AnalysisTime { get; set; }
    public string AnalysisTimeLocalString { get; set; }
    public DateTime ValidityStartTime { get; set; }
    public List<ForecastPage> ForecastPages { get; set; }
    public List<Dalveno.EcoConnect2.ECCommonServices.Product.IProductViewer> Views { get; } = new List<Dalveno.EcoConnect2.ECCommonServices.Product.IProductViewer>();

    public async Task LoadAsync()
    {
        ModelState = State.Loading;
        try
        {
            var productSrc = await EcoConnectProductGroupTableService.GetGroupedForecastProduct(ProductId, ValidityStartTime);
            var result = BuildForecastPagesFromProductSource(productSrc);
            // An empty result is treated as a failure and takes the same path as a service
            // exception.
            if (result.Count == 0)
            {
                throw new Exception("No data found.");
            }
            ForecastPages = result;
            AnalysisTime = productSrc.AnalysisTime;
            AnalysisTimeLocalString = ConvertDateTimeToLocalString(AnalysisTime);
            ModelState = State.Loaded;
        }
        catch (Exception ex)
        {
            // Clears any cursor override, marks the error and leaves an empty page list rather
            // than null, then logs the error and shows it in a modal dialog.
            Mouse.OverrideCursor = null;
            ModelState = State.Error;
            ForecastPages = new List<ForecastPage>();
            string msg = $"Error loading grouped table product load for PID={ProductId} (VT:{ValidityStartTime:ddd dd-MMM-yyyy hh:mm:ss}):\r\n{ex.Message}";
            TryLogError(msg);
            var dlg = new ModernDialog
            {
                Title = "Error loading data",
                Content = msg
            };
            dlg.Buttons = new[] { dlg.OkButton };
            dlg.ShowDialog();
        }
        // Raised on both the success and error paths, so listeners must check ModelState.
        NotifyLoadComplete();
    }

    /// <summary>
    /// Builds one page per grouped table, each holding one SummaryTableModel per sub-table, and
    /// runs BuildTable on each model before adding it. A null source or one with no grouped tables
    /// yields an empty list.
    /// </summary>
    private List<ForecastPage> BuildForecastPagesFromProductSource(GroupedForecastProductTable productSrc)
    {
        var result = new List<ForecastPage>();
        if (productSrc == null || !productSrc.GroupedTables.Any())
        {
            return result;
        }
        foreach (var forecastDataSource in productSrc.GroupedTables)
        {
            var forecastPage = new ForecastPage
            {
                ValidityTime = forecastDataSource.ValidityTime,
                ValidityTimeLocalString = ConvertDateTimeToLocalString(forecastDataSource.ValidityTime),
                DataModel = new List<SummaryTableModel>()
            };

            foreach (var summaryTableSource in forecastDataSource.Tables)
            {
                var model = new SummaryTableModel
                {
                    Caption = summaryTableSource.GroupHeader,
                    ValidityTime = forecastDataSource.ValidityTime,
                    TableSource = summaryTableSource
                };
                model.BuildTable();
                forecastPage.DataModel.Add(model);
            }
            result.Add(forecastPage);
        }
        return result;
    }

    public class ForecastPage
    {
        public List<SummaryTableModel> DataModel { get; set; }
        public DateTime ValidityTime { get; set; }
        public string ValidityTimeLocalString { get; set; }
    }

    public event EventHandler LoadComplete;

    private void NotifyLoadComplete()
    {
        LoadComplete?.Invoke(this, new EventArgs());
    }

    private void TryLogError(string message)
    {
        var loggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
        loggingService?.LogError(message);
    }

    /// <summary>
    /// Returns "  -  " for DateTime.MinValue, the default of an unset DateTime. Otherwise returns
    /// the local time as day-month-year hours:minutes, with an NZST or NZDT suffix only when the
    /// local zone's name is the New Zealand standard or daylight name; any other zone gets no
    /// suffix.
    /// </summary>
    public static string ConvertDateTimeToLocalString(DateTime dateTime)
    {
        if (dateTime == DateTime.MinValue)
        {
            return "  -  ";
        }
        string localDateTimeString = dateTime.ToLocalTime().ToString("dd-MMM-yyyy HH:mm");
        var tz = TimeZoneInfo.Local;
        var tzStr = tz.IsDaylightSavingTime(dateTime.ToLocalTime()) ? tz.DaylightName : tz.StandardName;
        var nztext = "";
        if (tzStr.Equals("New Zealand Standard Time"))
        {
            nztext = " NZST";
        }
        if (tzStr.Equals("New Zealand Daylight Time"))
        {
            nztext = " NZDT";
        }
        return localDateTimeString + nztext;
    }

    /// <summary>
    /// Builds the XML state for a new view from the action item's product id, class and temporal
    /// settings, before any model exists.
    /// </summary>
    static public string BuildDefaultNewState(ProductActionItem productActionItem)
    {
        var defaultData = new GroupedTableSerializableData
        {
            ProductId = productActionItem.ProductId,
            ProductClass = productActionItem.Action.ProductClass,
            TemporalInfo = productActionItem.TemporalInfo
        };
        return SerializableProperties<GroupedTableSerializableData>.ToXml(defaultData);
    }

    /// <summary>
    /// Being async void, it returns before loading finishes, so callers learn the outcome through
    /// LoadComplete. It also sets _props, which BuildStateString needs.
    /// </summary>
    public async void InitialiseFromStateString(string state)
    {
        _props = SerializableProperties<GroupedTableSerializableData>.FromXmlString(state);
        ProductId = _props.ProductId;
        await InitModel();
    }

    private GroupedTableSerializableData _props;

    private async Task InitModel()
    {
        try
        {
            // If the summary can't be fetched, or isn't a ForecastProductSummary, the model is set
            // to Error and LoadComplete is raised without loading and without a dialog.
            var productCatalogService = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
            if (productCatalogService != null)
            {
                var summary = await productCatalogService.GetLiveProductSummary(ProductId);
                ProductSummary = summary as ForecastProductSummary;
            }

            if (ProductSummary == null)
            {
                throw new Exception("Could not retreive product summary.");
            }
        }
        catch (Exception ex)
        {
            ModelState = State.Error;
            TryLogError($"Error initialising grouped table product for PID={ProductId}:\r\n{ex.Message}");
            NotifyLoadComplete();
            return;
        }

        // With default settings or no saved start, the code checks DataEnd but takes
        // LatestForecastStart, which becomes DateTime.MinValue when null. Otherwise the saved
        // start is used.
        if (_props.TemporalInfo.DefaultSettings ||
            !_props.TemporalInfo.ValidityStart.HasValue)
        {
            if (ProductSummary?.DataEnd != null)
            {
                ValidityStartTime = ProductSummary.LatestForecastStart.GetValueOrDefault();
            }
        }
        else
        {
            ValidityStartTime = _props.TemporalInfo.ValidityStart.Value;
        }
        await LoadAsync();
    }

    /// <summary>
    /// Reruns InitModel, so the summary is fetched again and, if _props still has default settings
    /// or no saved start, the start time is recomputed.
    /// </summary>
    public async Task Refresh()
    {
        ModelState = State.Loading;
        await InitModel();
    }

    /// <summary>
    /// Requires _props from InitialiseFromStateString. Setting DefaultSettings to false makes a
    /// restored view reopen at this exact start time instead of the latest.
    /// </summary>
    private string BuildStateString()
    {
        _props.ProductId = ProductId;
        _props.TemporalInfo.ValidityStart = ValidityStartTime;
        _props.TemporalInfo.DefaultSettings = false;
        return SerializableProperties<GroupedTableSerializableData>.ToXml(_props);
    }

    public string StateString => BuildStateString();
    public event EventHandler ModelUpdated;
    public TimeSpan RefreshInterval { get; }
    public bool AutoRefreshEnabled { get; set; }
}
