using System;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;

namespace DALVENO.EcoConnect3.Module.Chart
{
    /// <summary>
    /// The state of a chart view: the product, or the chart definition of a My EcoConnect chart,
    /// and the time settings it opens with.
    /// </summary>
    [Serializable]
    public class ChartSerializableData
    {
        public long ProductId { get; set; }
        public string ProductClass { get; set; }
        public long MyEcId { get; set; }
        public long MyEcCatId { get; set; }
        public string Name { get; set; }
        public string ChartXml { get; set; }
        public TemporalAction TemporalInfo { get; set; }
    }
}
