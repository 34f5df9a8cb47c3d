/*
 * Lists the calendar units, largest first, that major time ticks can mark.
 */
namespace ChartViewer.Components.CommonTimeAxis
{
    public enum MajorTimeTickType
    {
        Decade,

        Year,

        Month,
        Day,
       
    }
}
