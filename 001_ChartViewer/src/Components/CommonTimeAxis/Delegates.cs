/*
 * Declares the delegates and event-argument classes that time-axis components use to report
 * changes. Each argument class is immutable: its constructor fills get-only properties, so a
 * handler sees the values exactly as they were when the event was raised. The selection, viewport,
 * range and selector-position arguments carry the old and new dates, so a handler can compare the
 * two. The drag arguments come in two parallel sets, one for extent drags and one for plain drags,
 * each with a started, delta and completed shape.
 */
using System;

namespace ChartViewer.Components.CommonTimeAxis
{
    public delegate void DateSelectionChangedEventHandler(object sender, DateSelectionChangedEventArgs e);

    /// <summary>
    /// The selection and viewport arguments both carry the old and the new center date, and their
    /// constructors take the old value first.
    /// </summary>
    public class DateSelectionChangedEventArgs : EventArgs
    {
        public DateSelectionChangedEventArgs(DateTime oldCenter, DateTime newCenter)
        {
            OldCenter = oldCenter;
            NewCenter = newCenter;
        }

        public DateTime OldCenter { get; }
        public DateTime NewCenter { get; }
    }

    public delegate void DateViewportChangedEventHandler(object sender, DateViewportChangedEventArgs e);

    public class DateViewportChangedEventArgs : EventArgs
    {
        public DateViewportChangedEventArgs(DateTime oldCenter, DateTime newCenter)
        {
            OldCenter = oldCenter;
            NewCenter = newCenter;
        }
        public DateTime OldCenter { get; }
        public DateTime NewCenter { get; }
    }

    public delegate void DateRangeChangedEventHandler(object sender, DateRangeChangedEventArgs e);

    /// <summary>
    /// Carries both bounds before and after the change, so a handler can tell whether the lower
    /// bound, the upper bound or both moved.
    /// </summary>
    public class DateRangeChangedEventArgs : EventArgs
    {
        public DateRangeChangedEventArgs(DateTime oldLower, DateTime oldUpper, DateTime newLower, DateTime newUpper)
        {
            OldLower = oldLower;
            OldUpper = oldUpper;
            NewLower = newLower;
            NewUpper = newUpper;
        }

        public DateTime OldLower { get; }
        public DateTime OldUpper { get; }
        public DateTime NewLower { get; }
        public DateTime NewUpper { get; }
    }

    public delegate void DateSelectorPositionChangedEventHandler(object sender, DateSelectorPositionChangedEventArgs e);

    public class DateSelectorPositionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the other argument classes, this constructor takes the new position first and the
        /// old one second, so callers must pass the arguments in that order.
        /// </summary>
        public DateSelectorPositionChangedEventArgs(DateTime newPosition, DateTime oldPosition)
        {
            NewPosition = newPosition;
            OldPosition = oldPosition;
        }

        public DateTime NewPosition { get; }
        public DateTime OldPosition { get; }
    }

    public delegate void ExtentDeltaEventHandler(object source, ExtentDragDeltaEventArgs e);

    /// <summary>
    /// Reports the horizontal movement for one drag step as a double; the started arguments instead
    /// carry the offset where the drag began.
    /// </summary>
    public class ExtentDragDeltaEventArgs : EventArgs
    {
        public ExtentDragDeltaEventArgs(double horizontalChange)
        {
            HorizontalChange = horizontalChange;
        }

        public double HorizontalChange { get; }
    }

    public delegate void ExtentDragStartedEventHandler(object source, ExtentDragStartedEventArgs e);

    public class ExtentDragStartedEventArgs : EventArgs
    {
        public ExtentDragStartedEventArgs(double horizontalOffset)
        {
            HorizontalOffset = horizontalOffset;
        }

        public double HorizontalOffset { get; }
    }

    public delegate void ExtentDragCompletedEventHandler(object source, ExtentDragCompletedEventArgs e);

    public class ExtentDragCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Canceled lets a completion handler tell a finished drag from an aborted one.
        /// </summary>
        public ExtentDragCompletedEventArgs(bool canceled)
        {
            Canceled = canceled;
        }

        public bool Canceled { get; }
    }

    public delegate void DragDeltaEventHandler(object source, DragDeltaEventArgs e);

    /// <summary>
    /// These names match the WPF drag types in System.Windows.Controls.Primitives, so a file that
    /// imports both namespaces must qualify which one it means.
    /// </summary>
    public class DragDeltaEventArgs : EventArgs
    {
        public DragDeltaEventArgs(double horizontalChange)
        {
            HorizontalChange = horizontalChange;
        }

        public double HorizontalChange { get; }
    }

    public delegate void DragStartedEventHandler(object source, DragStartedEventArgs e);

    public class DragStartedEventArgs : EventArgs
    {
        public DragStartedEventArgs(double horizontalOffset)
        {
            HorizontalOffset = horizontalOffset;
        }

        public double HorizontalOffset { get; }
    }

    public delegate void DragCompletedEventHandler(object source, DragCompletedEventArgs e);

    public class DragCompletedEventArgs : EventArgs
    {
        public DragCompletedEventArgs(bool canceled)
        {
            Canceled = canceled;
        }

        public bool Canceled { get; }
    }
}
