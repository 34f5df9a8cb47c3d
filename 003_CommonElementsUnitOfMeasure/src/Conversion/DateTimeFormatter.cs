/*
 * Extension methods that name the local zone, picking its daylight or standard name by whether the
 * given instant falls in daylight saving, and format a date-time with its unit's zone label.
 */
using System;
using CommonElements.UnitOfMeasure.Quantity;
using CommonElements.UnitOfMeasure.Unit;

namespace CommonElements.UnitOfMeasure.Conversion
{
	public static class DateTimeFormatter
	{
		public static string ShortTimeZoneName(this DateTime dt)
		{
			var tzName = TimeZoneInfo.Local.IsDaylightSavingTime(dt) ? TimeZoneInfo.Local.DaylightName : TimeZoneInfo.Local.StandardName;
			var ret = "";

			// Keeps each word's first letter, so "New Zealand Daylight Time" becomes "NZDT"; empty
			// parts from repeated spaces are skipped.
			foreach (var si in tzName.Split(new[] { ' ' }))
			{
				if (si.Length >= 1)
					ret += si.Substring(0, 1);
			}

			return ret;
		}

		public static string FullTimeZoneName(this DateTime dt)
		{
			var tzName = TimeZoneInfo.Local.IsDaylightSavingTime(dt) ? TimeZoneInfo.Local.DaylightName : TimeZoneInfo.Local.StandardName;

			return tzName;
		}

		public static string FormatDateTime(this DateTime dt, IUnit unit)
		{
			return $"{dt:ddd dd-MMM-yyyy HH:mm:ss} {GetUnitTimezoneShort(unit, dt)}";
		}

		private static string GetUnitTimezoneShort(IUnit unit, DateTime dt)
		{
			// Non-date-time units get no label, leaving a trailing space.
			if (unit.Quantity.Equals(Quantities.DateTime) == false) return "";

			if (unit.Equals(NonSI.UTCDateTime)) return "UTC";

			return dt.ShortTimeZoneName();
		}
	}
}
