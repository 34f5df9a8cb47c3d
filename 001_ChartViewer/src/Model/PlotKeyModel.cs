/*
 * Pairs a plot key's definition with its visual and holds a default size of 150 by 40.
 */
using ChartViewer.Components.PlotKey;
using EcChartDefinition.Decorators;

namespace ChartViewer.Model
{
    public class PlotKeyModel
    {
        public PlotKey Definition { get; set; }
        public PlotKeyVisual Visual { get; set; }
        public double DefaultWidth { get; set; } = 150;
        public double DefaultHeight { get; set; } = 40;
    }
}
