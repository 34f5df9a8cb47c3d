/*
 * Declares the saved font name, size and colour text that BasicAxis implements.
 */
namespace EcChartDefinition.Resources
{
    public interface FontProperties
    {
        string FontName { get; set; }
        long FontSize { get; set; }
        string FontColour { get; set; }

    }
}
