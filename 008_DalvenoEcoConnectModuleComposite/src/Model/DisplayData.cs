/*
 * Holds one product's display state: tuple data, default and display units, name, ordering, daily
 * flag and minimum colour value.
 */
using CommonElements.UnitOfMeasure.Unit;
using EcoConnectProductSvc.Models;
using System.Collections.Generic;

namespace Dalveno.EcoConnect.Module.CompositeTableSys.Model;

public class DisplayData : ProductSummaryBasicData
{
    public List<ProductTupleData> Data { get; set; }

    public IUnit DefaultUnit { get; set; }

    public IUnit DisplayUnit { get; set; }

    public string DisplayName { get; set; }

    /// <summary>
    /// True only when DisplayName is null, so an empty name still counts as set.
    /// </summary>
    public bool IsIndices => DisplayName == null;

    public int OrderIndex { get; set; }

    public bool IsDailyData { get; set; }

    public int MinColorValue { get; set; }
}
