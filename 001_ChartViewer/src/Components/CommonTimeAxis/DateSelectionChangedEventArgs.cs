/*
 * Same shape as the date range change arguments, but the constructor binds each instance to
 * DateRangeSelectionBar.DateSelectionChangedEvent. Handlers receive the newly selected start and
 * end dates through this type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ChartViewer.Components.CommonTimeAxis
{
    public delegate void DateSelectionChangedEventHandler(object sender, DateSelectionChangedEventArgs e);

    public class DateSelectionChangedEventArgs : RoutedEventArgs
    {
        public DateSelectionChangedEventArgs(DateTime newStart, DateTime newEnd)
            : base(DateRangeSelectionBar.DateSelectionChangedEvent)
        {
            NewStartDate = newStart;
            NewEndDate = newEnd;
        }
        public DateTime NewStartDate { get; set; }
        public DateTime NewEndDate { get; set; }
    }
}
