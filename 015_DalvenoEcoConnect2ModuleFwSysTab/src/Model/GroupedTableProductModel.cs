/*
 * Loads an observed grouped table product as a list of SummaryTableModel, one per sub-table, for
 * display and export. InitialiseFromStateString restores settings from XML, InitModel fetches the
 * live catalogue summary and chooses ValidityTime, and LoadAsync fetches the grouped tables for
 * that time. LoadComplete and ModelUpdated are both raised at the end of each load and after a
 * failed summary fetch. BuildDefaultNewState creates the first XML state for a new view and
 * records whether the product is an hourly summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using System.Windows;
using System.Windows.Input;

#pragma warning disable CS8600

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

public class GroupedTableProductModel : DependencyObject, IProductModel
{
    public enum State
    {
        Unloaded,
        Loading,
        Loaded,
        Error
    }

    public State ModelState { get; set; }
    public ProductSummary ProductSummary { get; set; }
    public long ProductId { get; set; }
    public DateTime ValidityTime { get; set; }
    public List<SummaryTableModel> TableModels { get; set; }
    public List<Dalveno.EcoConnect2.ECCommonServices.Product.IProductViewer> Views { get; } = new List<Dalveno.EcoConnect2.ECCommonServices.Product.IProductViewer>();

    public GroupedTableProductModel()
    {
        ModelState = State.Unloaded;
        TableModels = new List<SummaryTableModel>();
    }

    public async Task LoadAsync()
    {
        ModelState = State.Loading;
        try
        {
            GroupedTable productSrc = await EcoConnectProductGroupTableService.GetGroupedObservedProduct(ProductId, ValidityTime);
            var result = BuildTableModelsFromProductSource(productSrc);
            // An empty result goes down the error path, like a service failure.
            if (result.Count == 0)
            {
                throw new Exception("No data found.");
            }
            TableModels = result;
            ModelState = State.Loaded;
        }
        catch (Exception ex)
        {
            // Clears any cursor override and logs the exception. It then leaves TableModels as an
            // empty list rather than null and shows a modal dialog with the message.
            Mouse.OverrideCursor = null;
            string aMsg = $"Error initiating grouped table product load for PID={ProductId}";
            TryLogException(ex, aMsg);
            TableModels = new List<SummaryTableModel>();
            ModelState = State.Error;
            var dlg = new ModernDialog
            {
                Title = "Error loading data",
                Content = aMsg + ":\r\n" + ex.Message
            };
            dlg.Buttons = new[] { dlg.OkButton };
            dlg.ShowDialog();
        }

        NotifyLoadComplete();
    }

    private List<SummaryTableModel> BuildTableModelsFromProductSource(GroupedTable productSrc)
    {
        var result = new List<SummaryTableModel>();

        if (productSrc == null || productSrc.Tables.Count == 0)
        {
            return result;
        }

        foreach (var summaryTableSource in productSrc.Tables)
        {
            var model = new SummaryTableModel
            {
                Caption = summaryTableSource.GroupHeader,
                ValidityTime = productSrc.ValidityTime,
                TableSource = summaryTableSource
            };
            model.BuildTable();
            result.Add(model);
        }
        return result;
    }

    public event EventHandler LoadComplete;

    /// <summary>
    /// Raises LoadComplete, then ModelUpdated, so listeners of either see each completed or failed
    /// load.
    /// </summary>
    private void NotifyLoadComplete()
    {
        LoadComplete?.Invoke(this, new EventArgs());
        ModelUpdated?.Invoke(this, new EventArgs());
    }

    private void TryLogException(Exception ex, string message)
    {
        var loggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
        loggingService?.LogException(ex, message);
    }

    private void TryLogError(string message)
    {
        var loggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
        loggingService.LogError(message);
    }
    static public string BuildDefaultNewState(ProductActionItem productActionItem)
    {
        var defaultData = new GroupedTableSerializableData
        {
            ProductId = productActionItem.ProductId,
            ProductClass = productActionItem.Action.ProductClass,
            TemporalInfo = productActionItem.TemporalInfo
        };
        // IsHourly is decided once, when the default state is built, and is then carried in the
        // XML.
        defaultData.IsHourly = ExtractHourly(defaultData.ProductId);
        return SerializableProperties<GroupedTableSerializableData>.ToXml(defaultData);
    }

    /// <summary>
    /// True only when the catalogue service is available, lists this product id, and the product's
    /// external id contains "ObsHr-Summary"; false otherwise.
    /// </summary>
    private static bool ExtractHourly(long productId)
    {
        var productCatalogService = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
        var psummary = productCatalogService?.AllProductsSummaries.FirstOrDefault(p => p.ProductId == productId);
        if (psummary != null && psummary.ExternalProductId.Contains("ObsHr-Summary"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Async void: it returns before loading ends, and the outcome comes through LoadComplete and
    /// ModelState. It sets _props, which BuildStateString needs.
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
        // Only the summary fetch is guarded. If the catalogue service is absent, loading goes on
        // with no summary.
        var productCatalogService = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
        if (productCatalogService != null)
        {
            try
            {
                ProductSummary = await productCatalogService.GetLiveProductSummary(ProductId);
            }
            catch (Exception ex)
            {
                ModelState = State.Error;
                TryLogException(ex, $"Error initiating grouped table product load for PID={ProductId}");
                NotifyLoadComplete();
                return;
            }
        }

        // With default settings or no saved start, ValidityTime becomes the summary's DataEnd.
        // Without one, it keeps its previous value, DateTime.MinValue on a new model.
        if (_props.TemporalInfo.DefaultSettings ||
            !_props.TemporalInfo.ValidityStart.HasValue)
        {
            if (ProductSummary != null && ProductSummary.DataEnd.HasValue)
            {
                this.ValidityTime = ProductSummary.DataEnd.Value;
            }
        }
        else
        {
            ValidityTime = _props.TemporalInfo.ValidityStart.Value;
        }
        await LoadAsync();
    }

    /// <summary>
    /// Reruns InitModel, so under default settings the time moves to the current DataEnd.
    /// </summary>
    public async Task Refresh()
    {
        ModelState = State.Loading;
        await InitModel();
    }

    /// <summary>
    /// Setting DefaultSettings to false pins a restored view to this ValidityTime instead of
    /// following DataEnd.
    /// </summary>
    private string BuildStateString()
    {
        _props.ProductId = ProductId;
        _props.TemporalInfo.ValidityStart = ValidityTime;
        _props.TemporalInfo.DefaultSettings = false;
        return SerializableProperties<GroupedTableSerializableData>.ToXml(_props);
    }

    public string StateString => BuildStateString();
    public event EventHandler ModelUpdated;
    public TimeSpan RefreshInterval { get; }
    public bool AutoRefreshEnabled { get; set; }
}
