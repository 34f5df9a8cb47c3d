/*
 * Routed event data for a changed date range, holding the new start and end dates. The constructor
 * binds each instance to DateRangeSelectionBar.DateRangeChangedEvent, and the delegate gives
 * handlers that signature.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ChartViewer.Components.CommonTimeAxis
{
    public delegate void DateRangeChangedEventHandler(object sender, DateRangeChangedEventArgs e);

    public class DateRangeChangedEventArgs : RoutedEventArgs
    {
        public DateRangeChangedEventArgs(DateTime newStart, DateTime newEnd)
            : base(DateRangeSelectionBar.DateRangeChangedEvent)
        {
            NewStartDate = newStart;
            NewEndDate = newEnd;
        }

        public DateTime NewStartDate { get; set; }
        public DateTime NewEndDate { get; set; }
    }
}
