/*
 * Holds the source axis view model, axis definition, axis control and plot band for an axis move;
 * IsValid reports whether all four have been set.
 */
namespace Dalveno.EcoConnect3.ECModChartBuilder.Model
{
    using ChartViewer.Components.DependentAxis;
    using ViewModel;
    using EcChartDefinition.Axis;
    using EcChartDefinition.Band;

    public class MoveAxisModel
    {
        public DependentAxisInteractionViewModel SourceIvm { get; set; }
        public DependentAxis SourceAxisDefinition { get; set; }
        public BaseDependentAxisCtrl SourceAxisCtrl { get; set; }
        public PlotBand SourcePlotBandDef { get; set; }

        /// <summary>
        /// True only when none of the four properties is null; callers can check this before
        /// reading any of them.
        /// </summary>
        public bool IsValid()
        {
            return SourceIvm != null
                   && SourceAxisDefinition != null
                   && SourceAxisCtrl != null
                   && SourcePlotBandDef != null;
        }
    }
}
