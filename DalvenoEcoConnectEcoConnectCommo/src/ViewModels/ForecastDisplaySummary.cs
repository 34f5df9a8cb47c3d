/*
 * One forecast run as the forecast selector lists it: its id, analysis time and the start and
 * end of its data, in local time as the product data gives them.
 */
using System;

namespace Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels
{
    public class ForecastDisplaySummary
    {
        public long ForecastId { get; set; }
        public DateTime AnalysisTime { get; set; }
        public DateTime DataStartTime { get; set; }
        public DateTime DataEndTime { get; set; }
    }
}
