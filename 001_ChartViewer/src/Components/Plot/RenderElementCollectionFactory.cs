/*
 * Builds a single-series collection from a tuple series. A NaN element perimeter converts every
 * in-range tuple as visible; any other value also hides points that crowd closer than that
 * perimeter on screen.
 */
namespace ChartViewer.Components.Plot
{
    public static class RenderElementCollectionFactory
    {
        public static SingleSeriesRenderElementCollection PrebuildSingleSeriesCollection(TupleSeries srcSeries, TupleToPlotElementConverter converter, 
            double elementPerimeter = double.NaN)
        {
            var collection = new SingleSeriesRenderElementCollection();
            PlotRenderElementSeries elementSeries;
            if (double.IsNaN(elementPerimeter))
            {
                elementSeries = converter.ConvertTupleList(srcSeries);
            }
            else
            {
                elementSeries = converter.ConvertAndThinTupleList(srcSeries, elementPerimeter);
            }
            collection.Series = elementSeries;
            return collection;
        }
    }
}
