/*
 * Turns a bound DateTime into a local long-date header string, or "  -  " when the value is null
 * or DateTime.MinValue. The date is converted to local time and formatted as weekday, two-digit
 * day, month name and year. A zone suffix is added only when the local zone's current name matches
 * one of two New Zealand names. Conversion is one way only.
 */
using System;
using System.Windows.Data;

namespace Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model
{
    public class HeaderDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "  -  ";
            // A non-null value that is not a DateTime throws InvalidCastException here.
            var v = (DateTime)value;
            if (v == DateTime.MinValue)
                return "  -  ";

            // A DateTime whose Kind is Unspecified is treated as UTC by ToLocalTime.
            var localDate = v.ToLocalTime();
            var localTimeZone = TimeZoneInfo.Local;

            var timeName = localTimeZone.IsDaylightSavingTime(localDate) ? localTimeZone.DaylightName : localTimeZone.StandardName;
            var timeZone = "";
            // Any other zone name leaves the suffix empty.
            if (timeName.Equals("New Zealand Standard Time"))
                timeZone = " NZST";
            else if (timeName.Equals("New Zealand Daylight Time"))
                timeZone = " NZDT";

            return $"{localDate.ToString("dddd, dd MMMM yyyy")}{timeZone}";

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Calling ConvertBack always throws.
            throw new NotImplementedException();
        }
    }
}
