namespace ChartViewer.Components.Plot
{
    /// <summary>
    /// A plot of direction and magnitude glyphs.
    /// </summary>
    public class BaseVectorPlotCtrl : BasePlotCtrl
    {
    }
}
