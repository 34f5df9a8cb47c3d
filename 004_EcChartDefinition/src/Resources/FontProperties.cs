using System.Windows.Media;

namespace EcChartDefinition.Resources
{
    public interface FontProperties
    {
        string FontName { get; set; }
        string FontStyleKey {  get; set; }
        long FontSize { get; set; }
        string FontColour { get; set; }
        FontFamily FontFamily { get; set; }
        Color FontColourInColor { get; set; }

    }
}
