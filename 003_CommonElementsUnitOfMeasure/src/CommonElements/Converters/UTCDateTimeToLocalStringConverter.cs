/*
 * A one-way WPF binding converter that shows a date-time in local time as day, month, year, hours
 * and minutes, with a dash placeholder for null or the minimum value.
 */
using System;
using System.Windows.Data;

namespace CommonElements.Converters
{
	public class UTCDateTimeToLocalStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null) return "  -  ";

			var dt = (DateTime) value;
			if (dt == DateTime.MinValue) return "  -  ";

			var localTime = dt.ToLocalTime();
			TimeZoneInfo tz = TimeZoneInfo.Local;
			var tzName = tz.IsDaylightSavingTime(localTime) ? tz.DaylightName : tz.StandardName;

			var namex = "";
			// Only the two New Zealand zone names get an abbreviation; under any other zone no
			// suffix is added.
			if (tzName.Equals("New Zealand Standard Time")) namex = " NZST";
			else if(tzName.Equals("New Zealand Daylight Time")) namex = " NZDT";

			return localTime.ToString("dd-MMM-yyyy HH:mm") + namex;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
