/*
 * Carries what one alert condition and its latest evaluation contribute to the chart: product,
 * unit, threshold, direction, accumulation interval in seconds and the evaluated time window.
 * IsThreshold and IsUpDirection default to true until BuildDsSpec sets them.
 */
using System;

namespace Dalveno.EcoConnect3.ECModAlertMgr.ViewModel
{
    public class DataSourceSpec
    {
        #region Properties

        public bool HasError { get; set; }

        public string Label { get; set; }

        public long ProductId { get; set; }

        public bool IsForecast { get; set; }

        public double Threshold { get; set; }

        public double AccumulationInterval { get; set; }

        public long MeasureId { get; set; }

        public CommonElements.UnitOfMeasure.Unit.IUnit? DisplayUnit { get; set; }
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? AnalysisTime { get; set; }

        public bool IsThreshold { get; set; } = true;
        public bool IsUpDirection { get; set; } = true;
        #endregion
    }
}
