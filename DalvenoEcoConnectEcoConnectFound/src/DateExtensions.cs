/*
 * Date helpers for the schedulers and selectors: a new time of day on the same date, and English
 * month names to and from month numbers (1 = January). An unknown name gives 0.
 */
using System;
using System.Globalization;

namespace Dalveno.EcoConnect.EcoConnectFoundation
{
    public static class DateExtensions
    {
        public static DateTime ChangeTime(this DateTime dateTime, int hours, int minutes, int seconds, int milliseconds)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hours, minutes, seconds, milliseconds, dateTime.Kind);
        }

        public static string GetMonthName(this int month)
        {
            return CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month);
        }

        public static int GetMonthNumber(this string monthName)
        {
            var names = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames;
            var index = Array.FindIndex(names, n => n.Length > 0 && string.Equals(n, monthName?.Trim(), StringComparison.OrdinalIgnoreCase));
            return index + 1;
        }
    }
}
