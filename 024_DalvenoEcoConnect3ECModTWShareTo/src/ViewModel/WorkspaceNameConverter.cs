/*
 * Turns a WorkspaceSummary into a display string of its name and last update time in the machine's
 * local time zone. Any other value becomes an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Dalveno.EcoConnect2.ECCommonServices.Model.Layouts;

namespace Dalveno.EcoConnect3.ECModTWShareTools.ViewModel
{
    public class WorkspaceNameConverter : IValueConverter
    {
        private bool _invert = false;
        public bool Invert
        {
            get => _invert;
            set => _invert = value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not WorkspaceSummary workspace)
            {
                return "";
            }

            var luTime = workspace.LastUpdateUtc;
            // A missing time yields only the dash placeholder, without the workspace name.
            if (luTime == DateTime.MinValue) //utctime will not be set, if last update time from workspace files is missing
            {
                return "  -  ";
            }

            //convert utc time to local time use system time local
            var localLastUpdated = luTime.ToLocalTime();

            var tzi = TimeZoneInfo.Local;
            // Picks the daylight or standard zone name for that instant. Only the two New Zealand
            // names get a short suffix, and every other zone gets none.
            var tzname = tzi.IsDaylightSavingTime(localLastUpdated) ? tzi.DaylightName : tzi.StandardName;
            var tzShortName = "";
            if (tzname.Equals("New Zealand Standard Time"))
            {
                tzShortName = " NZST";
            }
            else if (tzname.Equals("New Zealand Daylight Time"))
            {
                tzShortName = " NZDT";
            }

            // Formatted with the current culture rather than the culture argument, so month
            // abbreviations follow the thread's culture.
            var formattedStr = localLastUpdated.ToString("dd-MMM-yyyy HH:mm") + tzShortName;
            return workspace.Name + " (last update: " + formattedStr + ")";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
