/*
 * Defines a plot that draws one data source against a dependent scale and the common time scale on
 * a PlotCanvas. The plot renders itself into a DrawingContext, reports its data minimum and
 * maximum for axis scaling, and draws its own legend specimen.
 */
using EcChartDefinition.Plot;
using System;
using System.Windows;
using ChartViewer.Containers;
using System.Windows.Media;
using ChartViewer.Components.DependentAxis;
using ChartViewer.Components.CommonTimeAxis;


namespace ChartViewer.Components.Plot
{
    public interface IPlot
    {
        IDataSource ValueDataSource { get; set; }
        IDependentScaleConverter DependentScale { get; set; }
        ICommonTimeScaleConverter CommonScale { get; set; }
        EcChartDefinition.Plot.Plot PlotDefinition { get; }
        PlotCanvas PlotCanvas { get; set; }
        bool ShowAllSeries { get; set; }
        string Key { get; set; }
        Visibility Visibility { get; set; }
        string Label { get; set; }


        void RenderPlot(DrawingContext dc, Size canvasSize);

        /// <summary>
        /// Both methods return nullable doubles, so an implementation can report that it has no
        /// data value to give.
        /// </summary>
        double? GetPlotDataMinimum();
        double? GetPlotDataMaximum();

        bool EnableThinning { get; set; }

        void InvalidateVisual();

        void SetPlot(EcChartDefinition.Plot.Plot plot);

        int GetSpecimenElementCount();

        /// <summary>
        /// renderRect is passed by ref, so an implementation can change the caller's rectangle, for
        /// example to move it on for the next specimen entry.
        /// </summary>
        void RenderSpecimen(ref Rect renderRect, double markerWidth, double specimenWidth, DateTime currentValidityTime,
            double currentXPos, Brush itemTxtBrush, DrawingContext dc, double fontSize);

        void DrawSpecimenComponent(DrawingContext dc);
    }
}
