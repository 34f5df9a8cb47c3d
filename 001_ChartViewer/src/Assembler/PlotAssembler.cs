/*
 * BuildPlot returns a new BasePlotCtrl on every call, without reading the plot definition or the
 * visual model it is given.
 */
using ChartViewer.Components;
using ChartViewer.Containers;
using ChartViewer.Model;
using EcChartDefinition.Plot;
using System.Windows;
using System.Xml.Serialization;

namespace ChartViewer.Assembler
{
    public class PlotAssembler
    {
        public Components.Plot.IPlot BuildPlot(EcChartDefinition.Plot.Plot plotDef, ChartVisualModel model)
        {
            return new Components.Plot.BasePlotCtrl();
        }        
    }
}
