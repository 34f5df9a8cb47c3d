/*
 * Holds static, settable default colours, as hex strings and as a WPF Color, that plot field
 * initializers read each time a plot is constructed.
 */
using System.Windows.Media;

namespace EcChartDefinition.Plot
{
    public class PlotDefaultValue
    {
        public static string WhiteColorInString { get; set; } = "#FFFFFFFF";
        public static string TransparentColorInString { get; set; } = "#00FFFFFF";

        public static Color WhiteColor { get; set; } = System.Windows.Media.Colors.White;
        public static string ShadeColorInString { get; set; } = "#33FFFFFF";
    }
}
