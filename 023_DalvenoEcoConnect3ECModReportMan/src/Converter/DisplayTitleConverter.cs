/*
 * One-way WPF converter that turns a ToolMode name into dialog title text; null or empty input
 * gives an empty string.
 */
using System.Globalization;
using System.Windows.Data;
using Dalveno.EcoConnect3.ECModReportManager.Model;

namespace Dalveno.EcoConnect3.ECModReportManager.Converter
{
    public class DisplayTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value?.ToString()))
            {
                return string.Empty;
            }

            // Enum.Parse is case-sensitive and throws ArgumentException for text that names no
            // ToolMode; a mode with no title here falls to the empty string.
            var toolMode = (ToolMode)Enum.Parse(typeof(ToolMode), value.ToString());
            return toolMode switch
            {
                ToolMode.EditMode => "Edit Template",
                ToolMode.DistributionMode => "Edit Distribution List",
                ToolMode.ScheduleMode => "Edit Scheduling",
                _ => string.Empty
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
