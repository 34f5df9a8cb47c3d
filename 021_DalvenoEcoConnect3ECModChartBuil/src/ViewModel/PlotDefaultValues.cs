/*
 * Shared default values for new plots. These cover line, fill and shade colours as ARGB hex
 * strings, line thickness, marker size and the initial plot key.
 */
namespace Dalveno.EcoConnect3.ECModChartBuilder.ViewModel
{
    internal class PlotDefaultValues
    {
        #region Constructor
        public PlotDefaultValues() { }

        #endregion

        internal static readonly string DefaultLineColor = "#FF000000";
        internal static readonly string DefaultFillColor = "#FF00AA00";
        internal static readonly int DefaultLineThickness = 1;
        internal static readonly int DefaultMarkerSize = 5;
        internal static readonly string DefaultPlotKey = "Plot 1";
        internal static readonly string DefaultShadeColor = "#88AAAAAA";
    }
}
