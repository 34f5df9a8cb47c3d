/*
 * Describes in English the 7-field cron strings the scheduling screen builds
 * (seconds minutes hours day-of-month month day-of-week year): '*' and '?' for any value, lists
 * (a,b), ranges (a-b), L (last day of the month), LW (last weekday of the month), and day names
 * or numbers (1 = Sunday) for the day of the week.
 */
using System.Globalization;

namespace Dalveno.EcoConnect3.ECModReportManager.Model;

public static class CronExpressDescriptor
{
    /// <summary>
    /// The invariant culture keeps month and day names in English whatever the machine's culture.
    /// </summary>
    private static readonly DateTimeFormatInfo Names = CultureInfo.InvariantCulture.DateTimeFormat;

    public static string GetDescription(string cron)
    {
        // Because empty entries are dropped, doubled spaces do no harm; a null string or any count
        // other than 7 fields gives an empty description. The seconds field is never described.
        var fields = cron?.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (fields == null || fields.Length != 7)
            return string.Empty;

        // For example, "0 30 8 ? * MON-FRI *" gives "At 08:30" and "only on Monday through
        // Friday", and the month and year add nothing.
        var parts = new List<string> { DescribeTime(fields[1], fields[2]), DescribeDay(fields[3], fields[5]) };
        if (!IsAny(fields[4]))
            parts.Add("in " + Describe(fields[4], MonthName));
        if (!IsAny(fields[6]))
            parts.Add("in " + Describe(fields[6], y => y));
        return string.Join(", ", parts.Where(p => p.Length > 0));
    }

    private static string DescribeTime(string minutes, string hours)
    {
        bool singleMinute = int.TryParse(minutes, out var minute);
        // With a single minute and listed hours, clock times are built: minute 0 with hours "6,18"
        // gives "At 06:00 and 18:00".
        if (singleMinute && !IsAny(hours) && !hours.Contains('-'))
            return "At " + JoinList(hours.Split(',').Select(h => $"{int.Parse(h):00}:{minute:00}").ToList());

        // For example, minutes "*" with hours "9-17" give "Every minute between 09:00 and 17:00".
        var minutePart = IsAny(minutes) ? "Every minute"
            : minutes.Contains('-') ? "Every minute from " + Describe(minutes, m => m)
            : (singleMinute ? "At minute " : "At minutes ") + Describe(minutes, m => m);
        var hourPart = IsAny(hours) ? "of every hour"
            : hours.Contains('-') ? "between " + Describe(hours, h => $"{int.Parse(h):00}:00").Replace(" through ", " and ")
            : "past hour " + Describe(hours, h => $"{int.Parse(h):00}");
        return minutePart + " " + hourPart;
    }

    private static string DescribeDay(string dayOfMonth, string dayOfWeek)
    {
        // L and LW are tested before the other checks, and any day-of-month value wins over the
        // day of week.
        if (dayOfMonth == "L")
            return "on the last day of the month";
        if (dayOfMonth == "LW")
            return "on the last weekday of the month";
        if (!IsAny(dayOfMonth))
            return "on day " + Describe(dayOfMonth, d => d) + " of the month";
        if (!IsAny(dayOfWeek))
            return "only on " + Describe(dayOfWeek, DayName);
        return "every day";
    }

    private static bool IsAny(string field) => field == "*" || field == "?";

    private static string Describe(string field, Func<string, string> name)
    {
        // A field holding '-' is read as one range from its first two parts, so a list is not
        // mixed with a range.
        if (field.Contains('-'))
        {
            var range = field.Split('-');
            return name(range[0]) + " through " + name(range[1]);
        }
        return JoinList(field.Split(',').Select(name).ToList());
    }

    private static string JoinList(List<string> items)
    {
        // For example, ["a","b","c"] gives "a, b and c", and a single item is returned as it is.
        return items.Count == 1 ? items[0] : string.Join(", ", items.Take(items.Count - 1)) + " and " + items.Last();
    }

    private static string MonthName(string month)
    {
        // "3" gives "March", while text such as "MAR" is returned unchanged.
        return int.TryParse(month, out var number) ? Names.GetMonthName(number) : month;
    }

    private static string DayName(string day)
    {
        // DayNames starts at Sunday, so 1 gives Sunday and 7 gives Saturday.
        if (int.TryParse(day, out var number))
            return Names.DayNames[number - 1];
        // Abbreviations are matched ignoring case, so "mon" gives "Monday"; unknown text is
        // returned unchanged.
        var index = Array.FindIndex(Names.AbbreviatedDayNames, d => d.Equals(day, StringComparison.OrdinalIgnoreCase));
        return index < 0 ? day : Names.DayNames[index];
    }
}
