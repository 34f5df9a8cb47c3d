/*
 * Formats a bound UTC DateTime as local time in the pattern dd-MMM-yyyy HH:mm, adding an NZST or
 * NZDT suffix when the machine is on New Zealand time. A null value or DateTime.MinValue is shown
 * as a dash placeholder, and the conversion is one-way.
 */
namespace Welbedor.CommonControls
{
	using System;
	using System.Globalization;
	using System.Windows.Data;

	/// <summary>
	/// Converts a UTC date time to a string displayed in the local zone - eg 03-Jul-2014 04:39 NZST
	/// </summary>
	public class UTCDateTimeToLocalStringConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return "  -  ";
			}

			// ToLocalTime treats a Local value as already local and an Unspecified one as UTC.
			var utcDt = (DateTime)value;
			if (utcDt == DateTime.MinValue)
			{
				return "  -  ";
			}

			//Convert UTC to local
			var localDt = utcDt.ToLocalTime(); 

			//What is the local timezone (NZST/NZDT)
			var tz = TimeZone.CurrentTimeZone;
			var tz2 = tz.IsDaylightSavingTime(localDt)	? tz.DaylightName	: tz.StandardName;
			var tz3 = "";
			// The suffix depends on the machine's zone name matching exactly; for any other zone
			// the string has no suffix.
			if (tz2.Equals("New Zealand Standard Time"))
			{
				//winter +12, summer +13
				tz3 = " NZST";
			}
			else if (tz2.Equals("New Zealand Daylight Time"))
			{
				tz3 = " NZDT";
			}

			//Format the string without seconds
			return localDt.ToString("dd-MMM-yyyy HH:mm") + tz3;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
