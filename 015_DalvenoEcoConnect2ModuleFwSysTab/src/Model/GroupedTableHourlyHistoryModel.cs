/*
 * Loads the hourly history of one table row, picked by ProductId, RowId and ValidityTime, into a
 * single SummaryTableModel. LoadAsync fetches the grouped table from the product service, builds
 * one model per sub-table and keeps only the first, then raises LoadComplete on success or
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.Product;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;

#pragma warning disable CS8600

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;

public class GroupedTableHourlyHistoryModel : DependencyObject
{
    public enum State
    {
        Unloaded,
        Loading,
        Loaded,
        Error
    }

    public State ModelState { get; set; }
    public long ProductId { get; set; }
    private ProductSummary ProductSummary { get; set; }
    public long RowId { get; set; }
    public DateTime ValidityTime { get; set; }
    public SummaryTableModel TableModel { get; set; }

    public GroupedTableHourlyHistoryModel()
    {
        ModelState = State.Unloaded;
        TableModel = null;
    }

    /// <summary>
    /// Async void, so callers cannot await it and must wait for LoadComplete. Errors are only
    /// logged, with no dialog.
    /// </summary>
    public async void LoadAsync()
    {
        ModelState = State.Loading;
        try
        {
            GroupedTable productSrc = await EcoConnectProductGroupTableService.GetGroupedHourlyHistoryProduct(ProductId, RowId, ValidityTime);
            var result = BuildTableModelsFromProductSource(productSrc);
            // A null or empty result takes the error path.
            if (result == null || result.Count == 0)
            {
                throw new Exception("No data found.");
            }
            TableModel = result[0];
            ModelState = State.Loaded;
        }
        catch (Exception ex)
        {
            // On error TableModel is an empty SummaryTableModel, not null.
            TableModel = new SummaryTableModel();
            ModelState = State.Error;
            TryLogError("Error loading grouped table product load for PID" + ProductId + "(VT:" + ValidityTime.ToString("ddd dd-MMM-yyyy") + "): " + ex.Message);
        }

        NotifyLoadComplete();
    }

    /// <summary>
    /// Builds and adds one model per sub-table, each stamped with the group's validity time. A null
    /// source or one with no tables yields an empty list.
    /// </summary>
    private List<SummaryTableModel> BuildTableModelsFromProductSource(GroupedTable productSrc)
    {
        var result = new List<SummaryTableModel>();

        if (productSrc == null || !productSrc.Tables.Any())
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

    private void NotifyLoadComplete()
    {
        LoadComplete?.Invoke(this, EventArgs.Empty);
    }

    private void TryLogError(string message)
    {
        var loggingService = ServiceLocator.Current.GetInstance<ILoggingService>();
        loggingService?.LogError(message);
    }
}
