// Stand-in for the ESRI ArcGIS client symbols (ESRI.ArcGIS.Client.Symbols) the map views declare.
// Nothing draws them: the stand-in has no map renderer.
using System.Windows.Media;

namespace ESRI.ArcGIS.Client.Symbols
{
    public abstract class Symbol
    {
    }

    public class SimpleMarkerSymbol : Symbol
    {
        public enum SimpleMarkerStyle
        {
            Circle,
            Diamond
        }

        public Brush Color { get; set; }

        public double Size { get; set; }

        public SimpleMarkerStyle Style { get; set; }
    }
}
