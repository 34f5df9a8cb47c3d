/*
 * Turns a WPF scroll bar into a window of time between MinDate and MaxDate, with stepped zoom
 * levels. When the control loads, it picks a starting zoom index from how much of the full range
 * two years covers. Each zoom command then moves that index and rebuilds the track through
 * SetViewportByEndDate. The track always ends at MaxDate and covers a ZoomFactors percentage of
 * the full range, capped at the whole range. Maximum is set to the track width in hours, so Value
 * and ViewportSize are hours counted from MinDateTrack, and the CurrentSelected properties turn
 * the thumb back into dates.
 */
using System;
using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ChartViewer.Components.CommonTimeAxis
{
    public class OuterDateScrollBar : ScrollBar
    {
        /// <summary>
        /// MinDate and MaxDate bound the whole range. The AffectsMeasure and AffectsRender flags
        /// make any change invalidate layout and redraw.
        /// </summary>
        public static readonly DependencyProperty MinDateProperty =
            DependencyProperty.Register("MinDate",
                                        typeof (DateTime),
                                        typeof (OuterDateScrollBar),
                                        new FrameworkPropertyMetadata(
                                            new DateTime(1980, 01, 01),
                                            FrameworkPropertyMetadataOptions.AffectsMeasure
                                            | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// MinDateTrack and MaxDateTrack are the part of the range the scroll track currently
        /// covers. SetViewportByEndDate overwrites them on every zoom change.
        /// </summary>
        public static readonly DependencyProperty MinDateTrackProperty =
            DependencyProperty.Register("MinDateTrack",
                                        typeof (DateTime),
                                        typeof (OuterDateScrollBar),
                                        new FrameworkPropertyMetadata(
                                            new DateTime(1980, 01, 01),
                                            FrameworkPropertyMetadataOptions.AffectsMeasure
                                            | FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// The DateTime.Now default is read once, when the static field is initialised, so every
        /// instance that never sets MaxDate shares that same moment.
        /// </summary>
        public static readonly DependencyProperty MaxDateProperty =
            DependencyProperty.Register("MaxDate",
                                        typeof (DateTime),
                                        typeof (OuterDateScrollBar),
                                        new FrameworkPropertyMetadata(DateTime.Now,
                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure
                                                                      | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MaxDateTrackProperty =
            DependencyProperty.Register("MaxDateTrack",
                                        typeof(DateTime),
                                        typeof(OuterDateScrollBar),
                                        new FrameworkPropertyMetadata(DateTime.Now,
                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure
                                                                      | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// SelectedStartDateLocal and SelectedEndDateLocal are stored here but not read by this
        /// class. The thumb position is exposed through CurrentSelectedStartDate and
        /// CurrentSelectedEndDate instead.
        /// </summary>
        public static readonly DependencyProperty SelectedStartDateLocalProperty =
            DependencyProperty.Register("SelectedStartDateLocal", 
                typeof(DateTime), 
                typeof(OuterDateScrollBar),
                new FrameworkPropertyMetadata(
                    new DateTime(2010, 01, 01),
                    FrameworkPropertyMetadataOptions.AffectsMeasure
                    | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SelectedEndDateLocalProperty =
            DependencyProperty.Register("SelectedEndDateLocal", 
                typeof(DateTime), 
                typeof(OuterDateScrollBar),
                new FrameworkPropertyMetadata(
                    new DateTime(2012, 01, 01),
                    FrameworkPropertyMetadataOptions.AffectsMeasure
                    | FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// Percentages of the full range that the track spans, indexed by _currentZoomIndex. Index
        /// 5 (100) is the whole range. Indices 6 and 7 keep the full range but enlarge the
        /// viewport.
        /// </summary>
        private static readonly int[] ZoomFactors = {5, 10, 25, 50, 75, 100, 200, 500};

        static OuterDateScrollBar()
        {
            // Makes WPF look up the default style and template keyed by this type, not by
            // ScrollBar.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (OuterDateScrollBar),
                                                     new FrameworkPropertyMetadata(typeof (OuterDateScrollBar)));
        }

        /// <summary>
        /// Starts at the unity index but is replaced in InitZoom. CanZoomIn and CanZoomOut keep it
        /// within 0 to MaxZoomIndex, which is the last index of ZoomFactors.
        /// </summary>
        private int _currentZoomIndex = 5;
        private const int MaxZoomIndex = 7;
        private const int UnityZoomIndex = 5; 

        public OuterDateScrollBar()
        {
            // These bindings catch the routed commands when they reach this control. The
            // CanExecute handlers enable or disable zoom buttons at the two ends of ZoomFactors.
            CommandBindings.Add(new CommandBinding(ZoomInCommand, ExecZoomIn, EnableZoomIn));
            CommandBindings.Add(new CommandBinding(ZoomOutCommand, ExecZoomOut, EnableZoomOut));
 
            CommandBindings.Add(new CommandBinding(TimelineLeftCommand, ExecTimelineLeft, EnableTimeline));
            CommandBindings.Add(new CommandBinding(TimelineRightCommand, ExecTimelineRight, EnableTimeline));

            // Zoom setup waits for Loaded so that bound MinDate and MaxDate values are in place.
            // WPF can raise Loaded again when the control re-enters the visual tree, and each time
            // the zoom and thumb position are reset.
            Loaded += OuterDateScrollBarLoaded;
        }

        private void OuterDateScrollBarLoaded(object sender, RoutedEventArgs e)
        {
            InitZoom();
        }

        /// <summary>
        /// Minimum available date to be used
        /// </summary>
        public DateTime MinDate
        {
            get { return (DateTime) GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }

        public DateTime MinDateTrack
        {
            get { return (DateTime)GetValue(MinDateTrackProperty); }
            set { SetValue(MinDateTrackProperty, value); }
        }

        /// <summary>
        /// Maximum available date to be used
        /// </summary>
        public DateTime MaxDate
        {
            get { return (DateTime) GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }

        public DateTime MaxDateTrack
        {
            get { return (DateTime)GetValue(MaxDateTrackProperty); }
            set { SetValue(MaxDateTrackProperty, value); }
        }

        /// <summary>
        /// Width of the full range in hours, used only to choose the starting zoom index.
        /// </summary>
        public double RangeWidthHours
        {
            get
            {
                TimeSpan span = MaxDate.Subtract(MinDate);
                return span.TotalHours;
            }
        }

        /// <summary>
        /// Width of the current track in hours, which becomes Maximum in SetViewportByEndDate.
        /// </summary>
        public double TrackWidthHours
        {
            get
            {
                TimeSpan span = MaxDateTrack.Subtract(MinDateTrack);
                return span.TotalHours;
            }
        }

        /// <summary>
        /// Gets or sets the selected start date.
        /// </summary>
        /// <value>The selected start date.</value>
        public DateTime SelectedStartDateLocal
        {
            get { return (DateTime)GetValue(SelectedStartDateLocalProperty); }
            set { SetValue(SelectedStartDateLocalProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected end date.
        /// </summary>
        /// <value>The selected end date.</value>
        public DateTime SelectedEndDateLocal
        {
            get { return (DateTime)GetValue(SelectedEndDateLocalProperty); }
            set { SetValue(SelectedEndDateLocalProperty, value); }
        }

        public static RoutedUICommand ZoomInCommand { get; set; } = new RoutedUICommand("ZoomInCommand", "ZoomInCommand", typeof(OuterDateScrollBar));
        public static RoutedUICommand ZoomOutCommand { get; set; } = new RoutedUICommand("ZoomOutCommand", "ZoomOutCommand", typeof(OuterDateScrollBar));
        public static RoutedUICommand TimelineLeftCommand { get; set; } = new RoutedUICommand("TimelineLeftCommand", "TimelineLeftCommand", typeof(OuterDateScrollBar));
        public static RoutedUICommand TimelineRightCommand { get; set; } = new RoutedUICommand("TimelineRightCommand", "TimelineRightCommand", typeof(OuterDateScrollBar));

        private void EnableZoomIn(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanZoomIn();  
            e.Handled = true;
        }

        private void ExecZoomIn(object sender, ExecutedRoutedEventArgs e)
        {
            DoZoomIn();
            e.Handled = true;
        }

        private void EnableZoomOut(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanZoomOut();
            e.Handled = true;
        }

        private void ExecZoomOut(object sender, ExecutedRoutedEventArgs e)
        {
            DoZoomOut();
            e.Handled = true;
        }

        private void EnableTimeline(object sender, CanExecuteRoutedEventArgs e)
        {
            // Panning has no precondition, so it is always enabled.
            e.CanExecute = true;
            e.Handled = true;
        }

        private void ExecTimelineLeft(object sender, ExecutedRoutedEventArgs e)
        {
            DoTimelineLeft();
            e.Handled = true;
        }

        private void ExecTimelineRight(object sender, ExecutedRoutedEventArgs e)
        {
            DoTimelineRight();
            e.Handled = true;
        }


        private void DoTimelineLeft()
        {
            MessageBox.Show("TimelineLeft");
        }

        private void DoTimelineRight()
        {
            MessageBox.Show("TimelineRight");
        }


        private void InitZoom()
        {
            _currentZoomIndex = GetInitialZoomIndex();

            // These three values are temporary. SetViewportByEndDate replaces Minimum, Maximum and
            // ViewportSize straight away.
            Minimum = 0;
            Maximum = 100;
            ViewportSize = 500;
            SetViewportByEndDate(MaxDate);

            // Value is set after Maximum because the scroll bar coerces Value into Minimum to
            // Maximum. The thumb therefore sits at the right end, showing the period that ends at
            // MaxDate.
            Value = Maximum;
        }



        private void SetViewportByEndDate(DateTime endDate)
        {
            // Any zoom factor above 100% is capped to the whole range. Levels 6 and 7 differ from
            // level 5 only in viewport size.
            TimeSpan span = MaxDate.Subtract(MinDate);
            double zoomFactor = ZoomFactors[_currentZoomIndex]/100.0;
            if (zoomFactor > 1d)
                zoomFactor = 1d;

            // Multiplying in ticks keeps sub-hour precision. For example, a 10-year range at index
            // 3 (50%) gives a 5-year track that ends at endDate.
            double zoomWidth = zoomFactor*span.Ticks;
            var zoomSpan = new TimeSpan((long) zoomWidth);

            DateTime startDate = endDate.Subtract(zoomSpan);

            MinDateTrack = startDate;
            MaxDateTrack = endDate;

            Minimum = 0;
            Maximum = TrackWidthHours;

            // Up to unity, the thumb covers a fifth of the track. Above it, the fraction is 0.002
            // × factor: 0.4 at 200 and 1.0 at 500, where the thumb fills the track.
            if (_currentZoomIndex <= UnityZoomIndex)
            {
                ViewportSize = TrackWidthHours*0.2;
            }
            else
            {
                double d = 0.002 * ZoomFactors[_currentZoomIndex];
                ViewportSize = TrackWidthHours*d;
            }
        }

        public DateTime CurrentSelectedEndDate
        {
            get
            {
                // Maximum equals TrackWidthHours after SetViewportByEndDate, so this ratio times
                // TrackWidthHours comes back to Value hours.
                double percentageOfTrack = Value/Maximum;
                double targetTrack = TrackWidthHours*percentageOfTrack;
                // The int cast truncates to whole hours, so the returned date always falls on
                // MinDateTrack plus a whole number of hours.
                var backTimeSpan = new TimeSpan((int) targetTrack, 0, 0);

                return MinDateTrack.Add(backTimeSpan);
            }
        }

        public DateTime CurrentSelectedStartDate
        {
            get
            {
                // The thumb's right edge is Value, so subtracting ViewportSize gives its left
                // edge. That edge is converted to a date the same way as the end date.
                double percentageOfTrack = (Value - ViewportSize) / Maximum;
                double targetTrack = TrackWidthHours * percentageOfTrack;
                var backTimeSpan = new TimeSpan((int)targetTrack, 0, 0);

                return MinDateTrack.Add(backTimeSpan);
            }
        }

        private int GetInitialZoomIndex()
        {
            // Two years, in hours
            const double initZoomFactor = (2*24*365.0);

            // f is the share of the full range that two 365-day years cover. For example, an
            // 8-year range gives f2 = 25.
            double f = 1/(RangeWidthHours/(initZoomFactor));

            double f2 = f * 100;

            // A range of two years or less, including an empty range where f is infinite, starts
            // at the widest level.
            if (f2 >= 100)
                return MaxZoomIndex;

            // Returns the first factor at least f2: 25 gives index 2 and 20 also gives index 2.
            // Because f2 is below 100 here, the loop returns by index 5.
            for (int i = 0; i < MaxZoomIndex; i++)
            {
                if (f2 <= ZoomFactors[i]) 
                    return i;
            }

            return UnityZoomIndex;
        }


        private bool CanZoomOut()
        {
            return _currentZoomIndex < MaxZoomIndex;
        }

        private bool CanZoomIn()
        {
            return _currentZoomIndex > 0;
        }


        private void DoZoomIn()
        {
            // Zooming in lowers the index and narrows the track. The track is re-anchored at
            // MaxDate rather than at the current thumb, and Value is left to the scroll bar's
            // coercion.
            _currentZoomIndex--;
            SetViewportByEndDate(MaxDate);
        }

        private void DoZoomOut()
        {
            // Zooming out raises the index and widens the track, or, past unity, widens the
            // viewport.
            _currentZoomIndex++;
            SetViewportByEndDate(MaxDate);
        }

    }
}
