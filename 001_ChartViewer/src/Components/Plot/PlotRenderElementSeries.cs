/*
 * Groups the plot elements made from one source series together with that series' analysis time.
 */
using System;
using System.Collections.Generic;

namespace ChartViewer.Components.Plot
{
    public class PlotRenderElementSeries
    {
        public DateTime? AnalysisTime { get; set; }
        public List<PlotRenderElement> Elements { get; set; } = new List<PlotRenderElement>();
    }
}
