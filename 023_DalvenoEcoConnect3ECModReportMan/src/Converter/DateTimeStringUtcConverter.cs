/*
 * WPF converter between a timestamp string and a DateTime. Strings are parsed and shown in local
 * time, and edited values go back as UTC text ending in Z.
 */
using System.Globalization;
using System.Windows.Data;

namespace Dalveno.EcoConnect3.ECModReportManager.Converter
{
    public class DateTimeStringUtcConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = value?.ToString();
            if (string.IsNullOrEmpty(stringValue))
            {
                return null;
            }

            // Convert.ToDateTime parses with the current culture; ToLocalTime treats an
            // unspecified kind as UTC.
            return System.Convert.ToDateTime(stringValue).ToLocalTime();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var dt = (DateTime)value;
            // The cast throws for a value that is not a DateTime, and ToUniversalTime treats an
            // unspecified kind as local time.
            return dt.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
        }
    }
}
