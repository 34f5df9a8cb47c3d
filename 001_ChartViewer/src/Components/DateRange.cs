/*
 * A mutable start and end time pair; the constructor does not check their order.
 */
using System;

namespace ChartViewer.Components
{
    public class DateRange
    {
        public DateRange(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
