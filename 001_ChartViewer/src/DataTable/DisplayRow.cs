using System;

namespace ChartViewer.DataTable
{
    /// <summary>
    /// One row of the chart's table: a validity time (and analysis time) and a value per column.
    /// </summary>
    public class DisplayRow
    {
        public DisplayRow(int columnCount)
        {
            Columns = new string[columnCount];
        }

        public DateTime ValidityTime { get; set; }
        public DateTime AnalysisTime { get; set; }
        public string[] Columns { get; }
        public string VTStringVal { get; set; }
        public string ATStringVal { get; set; }

        public string GetFormattedValidityTime(string format) => Format(ValidityTime, format);

        public string GetFormattedAnalysisTime(string format) => Format(AnalysisTime, format);

        // Observation rows carry MaxValue and climatology rows MinValue as analysis time: no time to show.
        private static string Format(DateTime time, string format)
        {
            if (time == DateTime.MaxValue || time == DateTime.MinValue)
                return "";
            return string.IsNullOrWhiteSpace(format) ? time.ToString("dd-MMM-yyyy HH:mm") : time.ToString(format);
        }
    }
}
