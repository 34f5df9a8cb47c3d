namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    /// <summary>
    /// The kind of swatch plot a SwatchPlotGenerator builds.
    /// </summary>
    public enum SwatchPlotType
    {
        Colour,
        Opacity
    }
}
