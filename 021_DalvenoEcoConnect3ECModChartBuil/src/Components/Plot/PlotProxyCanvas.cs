/*
 * Canvas that draws whatever IPlot is assigned, handing RenderPlot its current actual width and
 * height on each render; with no plot it draws nothing. It builds its own synthetic time and
 * dependent scale converters around itself and clips drawing to its bounds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ChartViewer.Components.CommonTimeAxis;
using ChartViewer.Components.DependentAxis;
using ChartViewer.Components.Plot;
using Dalveno.EcoConnect3.ECModChartBuilder.Model;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Components.Plot
{
    /// <summary>
    /// Canvas that renders a proxy preview for the pending plot.
    /// </summary>
    public class PlotProxyCanvas : Canvas
    {
        public IPlot Plot { get; set; }
        public PlotProxyCanvas()
        {
            CommonScale = new SyntheticCommonAxis(this);
            DependentScale = new SyntheticDependentAxis(this);
            ClipToBounds = true;
        }

        protected override void OnRender(DrawingContext dc)
        {
            Plot?.RenderPlot(dc,new Size(ActualWidth,ActualHeight));
        }

        public ICommonTimeScaleConverter CommonScale { get; set; }
        public IDependentScaleConverter DependentScale { get; set; }

        /// <summary>
        /// Null whenever DependentScale has been replaced by a converter of another type.
        /// </summary>
        public SyntheticDependentAxis DependentScaleLocal => DependentScale as SyntheticDependentAxis;
    }
}
