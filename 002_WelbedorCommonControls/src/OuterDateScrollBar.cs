/*
 * Scroll bar for picking a time window out of a date range. MinDate and MaxDate hold the whole
 * user range; the current zoom index picks a percentage from ZoomFactors, and SetViewportByEndDate
 * turns that into a track window from MinDateTrack to MaxDateTrack ending at MaxDate, then sets
 * Minimum, Maximum and ViewportSize in hours over that track. The thumb position is read back as
 * dates through CurrentSelectedStartDate and CurrentSelectedEndDate. The zoom commands move the
 * index and rebuild the track. InitZoom waits for Loaded because SetViewportByEndDate reads the
 * thumb from the applied template.
 */
using System;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Controls;

namespace Welbedor.CommonControls 
{
    public class OuterDateScrollBar : ScrollBar
    {
        /// <summary>
        /// Resolution constants
        /// </summary>
        internal enum Resolutions { Day3=0, Day7, Day14, Day28, Month3, Month6, Year1, Year5, Year10 };
        /// <summary>
        /// MinRes is the lowest zoom index CanZoomIn allows, MaxZoomIndex is the last index of
        /// ZoomFactors, and UnityZoomIndex is the index of its 100 entry.
        /// </summary>
        const int MinRes = 0;
        const int MaxRes = 9;
        const int MaxZoomIndex = 7;
        const int UnityZoomIndex = 5;

        /// <summary>
        /// represents the start date of the current user selected range
        /// it is updated when the control is scrolled
        /// </summary>
        public static readonly DependencyProperty MinDateProperty =
            DependencyProperty.Register("MinDate", typeof(DateTime), typeof(OuterDateScrollBar),
                new FrameworkPropertyMetadata((DateTime)new DateTime(1980, 1, 1),
                    FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
		/// Represents the start date of the available data range
		/// </summary>
        public static readonly DependencyProperty MinDateTrackProperty =
            DependencyProperty.Register("MinDateTrack", typeof(DateTime), typeof(OuterDateScrollBar),
                new FrameworkPropertyMetadata((DateTime)new DateTime(1980, 1, 1),
                    FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
		/// Represents the end date of the first user selected range
		/// </summary>
		public static readonly DependencyProperty MaxDateProperty =
			  DependencyProperty.Register("MaxDate", typeof(DateTime), typeof(OuterDateScrollBar), 
              new FrameworkPropertyMetadata((DateTime) DateTime.Now, 
                  FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// End of the window currently shown on the track, set by SetViewportByEndDate. Like
        /// MaxDate, its default DateTime.Now is read once when the type initialises and shared by
        /// every instance.
        /// </summary>
        public static readonly DependencyProperty MaxDateTrackProperty =
			   DependencyProperty.Register("MaxDateTrack", typeof(DateTime), typeof(OuterDateScrollBar),
               new FrameworkPropertyMetadata((DateTime)DateTime.Now,
                   FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// the start date of the user selected range in local timezone
		/// used for the begin date selector combo box
		/// </summary>
        public static readonly DependencyProperty SelectedStartDateLocalProperty =
            DependencyProperty.Register("SelectedStartDateLocal", typeof(DateTime), typeof(OuterDateScrollBar),
                    new FrameworkPropertyMetadata((DateTime)new DateTime(2010, 1, 1),
                        FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// the end date of the user selected range in local timezone
		/// used for the begin date selector combo box
		/// </summary>
        public static readonly DependencyProperty SelectedEndDateLocalProperty =
            DependencyProperty.Register("SelectedEndDateLocal", typeof(DateTime), typeof(OuterDateScrollBar),
                new FrameworkPropertyMetadata((DateTime)new DateTime(2012, 1, 1),
                    FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));


        private TimeSpan ResolutionSpan = new TimeSpan(365 * 2, 0, 0, 0);

        private TimeSpan[] ResolutionSpans = {
           new TimeSpan(14,0,0,0),
           new TimeSpan(30,0,0,0),
           new TimeSpan(90,0,0,0),
           new TimeSpan(180,0,0,0),
           new TimeSpan(365,0,0,0),
           new TimeSpan(365*2,0,0,0),
           new TimeSpan(365*5,0,0,0),
           new TimeSpan(365*10,0,0,0),
           new TimeSpan(365*20,0,0,0),
           new TimeSpan(365*30,0,0,0)
        };

        /// <summary>
        /// Commands
        /// </summary>
        public static RoutedUICommand ZoomInCommand = new RoutedUICommand("ZoomInCommand", "ZoomInCommand", typeof(OuterDateScrollBar));
        /// <summary>
        /// The commands are static and shared, while each instance binds its own handlers in the
        /// constructor, so a command runs on the scroll bar it is routed to.
        /// </summary>
        public static RoutedUICommand ZoomOutCommand = new RoutedUICommand("ZoomOutCommand", "ZoomOutCommand", typeof(OuterDateScrollBar));
        public static RoutedUICommand TimelineLeftCommand = new RoutedUICommand("TimelineLeftCommand", "TimelineLeftCommand", typeof(OuterDateScrollBar));
        public static RoutedUICommand TimelineRightCommand = new RoutedUICommand("TimelineRightCommand", "TimelineRightCommand", typeof(OuterDateScrollBar));
        
        /// <summary>
        /// zoom factors as percentages of the current viewport
        /// </summary>
        private static readonly int[] ZoomFactors = {5,10,25,50,75,100,200,500};
        /// <summary>
        /// the current zoom index
        /// </summary>
        private int _currentZoomIndex = UnityZoomIndex;


        /// <summary>
        /// Points the control at its default style, which supplies the template and its Track.
        /// </summary>
        static OuterDateScrollBar() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OuterDateScrollBar),
                new FrameworkPropertyMetadata(typeof(OuterDateScrollBar)));

           
        }

        public OuterDateScrollBar()
        {
            // Each CanExecute handler sets e.CanExecute for controls bound to the command, and
            // every handler marks the event handled so routing stops at this control.
            CommandBindings.Add(new CommandBinding(ZoomInCommand, ExecZoomIn, EnableZoomIn));
            CommandBindings.Add(new CommandBinding(ZoomOutCommand, ExecZoomOut, EnableZoomOut));
            CommandBindings.Add(new CommandBinding(TimelineLeftCommand, ExecTimelineLeft, EnableTimelineLeft));
            CommandBindings.Add(new CommandBinding(TimelineRightCommand, ExecTimelineRight, EnableTimelineRight));
            // Zoom initialisation needs the applied template, so it waits for Loaded rather than
            // running here.
            Loaded += new RoutedEventHandler(OuterDateScrollBarLoaded);
            ValueChanged += OuterDateScrollBarValueChanged;
        }

        void OuterDateScrollBarLoaded(object sender, RoutedEventArgs e)
        {
            InitZoom();
        }

        #region Form support functions
        /// <summary>
		/// Represents the start date of the first user selected range
		/// creates a days, hours, minutes and seconds dependency properties which
		/// can be used in data bindings
		/// </summary>
		public DateTime MinDate 
        {
            get { return (DateTime)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }

        /// <summary>
		/// Represents the start of the available data range for the track
		/// </summary>
        public DateTime MinDateTrack
        {
            get { return (DateTime)GetValue(MinDateTrackProperty); }
            set { SetValue(MinDateTrackProperty, value); }
        }

        /// <summary>
		/// Represents the end of the first user selected range
        /// creates a days, hours, minutes and seconds dependency properties which
        /// can be used in data bindings
		/// </summary>
        public DateTime MaxDate
        {
            get { return (DateTime)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }

        /// <summary>
        /// Represents the end of the available data range for the track
        /// </summary>
        public DateTime MaxDateTrack
        {
            get { return (DateTime)GetValue(MaxDateTrackProperty); }
            set { SetValue(MaxDateTrackProperty, value); }
        }

        /// <summary>
        /// the range covered by the entire track, in hours
        /// and all dependent functions that drive the date picker and labels
        /// </summary>
        public double RangeWidthHours
        {
            get
            {
                // Spans the user range MinDate to MaxDate, unlike TrackWidthHours; negative when
                // MaxDate is earlier than MinDate. GetInitialZoomIndex divides by it.
                TimeSpan ts = MaxDate.Subtract(MinDate);
                return ts.TotalHours;
            }
        }
        /// <summary>
        /// the range covered by the track
        /// </summary>
        public double TrackWidthHours
        {
            get
            {
                // Hours in the current track window; SetViewportByEndDate uses this as Maximum, so
                // one scroll unit is one hour.
                TimeSpan ts = MaxDateTrack.Subtract(MinDateTrack);
                return ts.TotalHours;
            }
        }

        /// <summary>
        /// Represents the min date of the user selected in the UI local time
        /// used for binding to the start date combo box
        /// </summary>
        public DateTime SelectedStartDateLocal
        {
            get { return (DateTime)GetValue(SelectedStartDateLocalProperty); }
            set { SetValue(SelectedStartDateLocalProperty, value); }
        }

        /// <summary>
        /// Represents the max date of the user selected in the UI local time
        /// used for binding to the end date combo box
        /// </summary>
        public DateTime SelectedEndDateLocal
        {
            get { return (DateTime)GetValue(SelectedEndDateLocalProperty); }
            set { SetValue(SelectedEndDateLocalProperty, value); }
        }
       #endregion

        #region Commands

        // Commands

        void EnableZoomIn(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanZoomIn();
            e.Handled = true;
        }

        void ExecZoomIn(object sender, ExecutedRoutedEventArgs e)
        {
            DoZoomIn();
            e.Handled = true;
        }

        void EnableZoomOut(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanZoomOut();
            e.Handled = true;
        }

        void ExecZoomOut(object sender, ExecutedRoutedEventArgs e)
        {
            DoZoomOut();
            e.Handled = true;
        }

        void EnableTimelineLeft(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanTimelineMoveLeft();
            e.Handled = true;
        }

        void ExecTimelineLeft(object sender, ExecutedRoutedEventArgs e)
        {
            DoTimelineLeft();
            e.Handled = true;
        }

        void EnableTimelineRight(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanTimelineMoveRight();
            e.Handled = true;
        }

        void ExecTimelineRight(object sender, ExecutedRoutedEventArgs e)
        {
            DoTimelineRight();
            e.Handled = true;
        }

        private long DaySpan {
            get
            {
                // The cast drops any fractional day, so a 2.5-day track gives 2.
                TimeSpan diff = MaxDateTrack.Subtract(MinDateTrack);
                return (long)diff.TotalDays;
            }
        }

        #endregion

        private void OuterDateScrollBarValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            
        }
        /// <summary>
        /// get and set the viewport expressed as days
        /// used to calculate the resolution average
        /// </summary>
        private Int32 CurrentRes { get; set; }

        private double TrackOffsetValue { get; set; }

        private bool CanTimelineMoveLeft()
        {
            return true;
        }

        private bool CanTimelineMoveRight()
        {
            return true;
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
            // The index is chosen from the range size first because SetViewportByEndDate reads it.
            _currentZoomIndex = GetInitialZoomIndex();
            // Minimum, Maximum and ViewportSize start at 0, 100 and 500 and are then replaced in
            // hours by SetViewportByEndDate; Value is moved to the track end afterwards.
            Minimum = 0;
            Maximum = 100;
            ViewportSize = 500;
            SetViewportByEndDate(MaxDate);
            Value = Maximum;
        }

        private void SetViewportByEndDate(DateTime endDate)
        {
            // get user range
            TimeSpan rangeTimeSpan = MaxDate.Subtract(MinDate);
            
            // Factors above 100 are capped at 1.0, so indexes 5, 6 and 7 all make the track the
            // whole user range. For a 10-day range at index 2 (factor 25) the track is 2.5 days
            // ending at endDate.
            double zoomScale = ZoomFactors[_currentZoomIndex] / 100.0;
            if (zoomScale > 1.0)
            {
                zoomScale = 1.0;
            }
            // Scaling is done on ticks as a double and cast back to long, dropping any fraction of
            // a tick.
            double zoomTicks = zoomScale * rangeTimeSpan.Ticks;

            var timeSpan = new TimeSpan((long)zoomTicks);

            DateTime currentStartDate = endDate.Subtract(timeSpan);

            // The track always ends at endDate; the zoom commands pass MaxDate, so zooming keeps
            // the end fixed and moves the start.
            MinDateTrack = currentStartDate;
            MaxDateTrack = endDate;

            // figure out the min and max
            //  1. overall range 500hrs (TrackWidth)
            //  2. thumb width in hrs
            //  3. total hours in TrackWidth = Maximum
            //  3. from 2/3 calc divisor
            //  4. from 1/3 calc Minimum 
            //  5. calc viewport value as a percentage of the user time range
            // so it will be;
            // - (viewport value (Hours) * divisor) <= (Maximum-Minimum)
            double df = Track.Thumb.ActualWidth;

            Minimum = 0;
            // Maximum in hours: a 2.5-day track gives 60.
            Maximum = TrackWidthHours;

            // Up to the unity index the thumb covers a fifth of the track, so 60 h gives a 12 h
            // viewport. Above it the fraction is 0.002 × factor, 0.4 at 200 and 1.0 at 500, where
            // the viewport equals the whole track.
            if (_currentZoomIndex<=UnityZoomIndex)
            {
                ViewportSize = TrackWidthHours * 0.2;         
            }
            else
            {
                double ff = 0.002 * ZoomFactors[_currentZoomIndex];
                ViewportSize = TrackWidthHours * ff;
            }
            
      
        }

        /// <summary>
        /// calculate the current selected end date by calculated the hours after MinDateTrack
        /// uses the current scrollbars value, maximum and minimum
        /// </summary>
        public DateTime CurrentSelectedEndDate
        {
            get
            {
                // 0.200200200200 is the thumbs value
                var current = Value / Maximum;
                // Value as a fraction of Maximum, times the track hours; with Maximum equal to
                // TrackWidthHours, as SetViewportByEndDate leaves it, this is simply Value hours.
                // Value 60 on a 240 h track gives 60 h, so the end date is 60 h after
                // MinDateTrack and a larger Value gives a later date.
                var timeHours = TrackWidthHours * current;
                // The int cast truncates to whole hours, so 59.9 h becomes 59 h.
                TimeSpan span = new TimeSpan((int)timeHours, 0, 0);
                return MinDateTrack.Add(span);
            }
        }

        public DateTime CurrentSelectedStartDate
        {
            get
            {
                // Same conversion after subtracting ViewportSize from Value, so the offset from
                // MinDateTrack is ViewportSize hours smaller: Value 60 with a 12 h viewport on a
                // 240 h track at Maximum 240 gives 48 h.
                var current = (Value - ViewportSize) / Maximum;
                var timeHours = TrackWidthHours * current;
                TimeSpan span = new TimeSpan((int)(timeHours), 0, 0);

                return MinDateTrack.Add(span);
            }
        }
       

        private int GetInitialZoomIndex()
        {
            // percent is two years (17520 h) as a share of the user range: a one-year range gives
            // 200 and returns MaxZoomIndex, a ten-year range gives about 20. A zero range divides
            // to infinity and also returns MaxZoomIndex.
            double percent = ((365 * 2 * 24) / RangeWidthHours) * 100.0;
            if (percent >= 100)
            {
                return MaxZoomIndex;
            }

            // find the largest one that's below the percent
            for (Int32 n = MaxZoomIndex - 1; n >= 0; n--)
            {
                if (percent > ZoomFactors[n])
                {
                    return n;
                }
            }
            return UnityZoomIndex;
        }

        private bool CanZoomOut()
        {
            // Zooming out raises the index toward the larger factors, stopping at MaxZoomIndex.
            if (_currentZoomIndex >= MaxZoomIndex)
            {
                return false;
            }

            return true;
        }

        private bool CanZoomIn()
        {
            // Zooming in lowers the index toward smaller factors, stopping at MinRes (0), where
            // the track is 5% of the user range.
            if (_currentZoomIndex <= MinRes)
                return false;
            return true;
        }

        private void DoZoomIn()
        {
            // The index changes before the track is rebuilt; when the commands are used,
            // CanExecute keeps it within 0 to MaxZoomIndex.
            _currentZoomIndex--;
            SetViewportByEndDate(MaxDate);
        }

        private void DoZoomOut()
        {
            _currentZoomIndex++;
            SetViewportByEndDate(MaxDate);
        }
        private double DaysInResolution(Resolutions res)
        {
            // Starts at 3 days, which Day3 and any value not listed keep. Month3 and Month6 use 91
            // and 182 days, and years count 365 days with no leap days.
            double daysInRes = 3;
            switch (res)
            {
                case Resolutions.Day7: daysInRes = 7; break; ;
                case Resolutions.Day14: daysInRes = 14; break;
                case Resolutions.Day28: daysInRes = 28; break;
                case Resolutions.Month3: daysInRes = 91; break;
                case Resolutions.Month6: daysInRes = 182; break;
                case Resolutions.Year1: daysInRes = 365; break;
                case Resolutions.Year5: daysInRes = 365 * 5; break;
                case Resolutions.Year10: daysInRes = 365 * 10; break;
                default: break;
            }
            return daysInRes;
        }
   }
}
