using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ChartViewer.Components.CommonTimeAxis
{
    public class CommonXTimeAxis : System.Windows.Controls.Control
    {
        #region Dependency Properties

        /// <summary>
        /// Sets and gets the start of the range -- This will leave the property and let the symbology mapping VM to calculate the desired dates, 
        /// however, it will leave a gap at the end of the page.
        /// </summary>
        public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register("MinDate", typeof(DateTime?),
            typeof(CommonXTimeAxis), new FrameworkPropertyMetadata(new DateTime(DateTime.UtcNow.Ticks).AddDays(-2),
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Sets and gets the end of the range -- This will leave the property and let the symbology mapping VM to calculate the desired dates, 
        /// however, it will leave a gap at the end of the page.
        /// </summary>
        public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register("MaxDate", typeof(DateTime?),
            typeof(CommonXTimeAxis), new FrameworkPropertyMetadata(new DateTime(DateTime.UtcNow.Ticks),
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
        #endregion Dependency Properties

        #region Private Fields

        /// <summary>
        /// This will hold the ticks to be plotted in this time axis.
        /// </summary>
        private readonly List<TimeDayTick> _ticks = new List<TimeDayTick>();

        /// <summary>
        /// The earliest time we know about.
        /// </summary>
        private readonly DateTime _minimumValue = new DateTime(1950, 1, 1);

        #endregion Private Fields

        #region Constructor

        static CommonXTimeAxis()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CommonXTimeAxis), new FrameworkPropertyMetadata(typeof(CommonXTimeAxis)));
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CommonXTimeAxis()
        {
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
        }
        #endregion Constructor

        #region Mouse Handlers

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            Background = Brushes.Transparent;
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            Background = Brushes.Red;
        }
        #endregion Mouse Handlers
        #region Properties
        /// <summary>
        /// The start time for this time axis.
        /// </summary>
        /// <value>The min date.</value>
        public DateTime? MinDate
        {
            get { return (DateTime?)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }

        /// <summary>
        /// The end time for a particular time axis.
        /// </summary>
        /// <value>The max date.</value>
        public DateTime? MaxDate
        {
            get { return (DateTime?)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }

        #endregion Properties

        #region Helpers

        /// <summary>
        /// Construct a list of ticks that are based upon the minimum and maximum for 
        /// the symbology.
        /// </summary>
        private void BuildTickList()
        {
            _ticks.Clear();

            if (MinDate == null || MaxDate == null || MinDate < _minimumValue || MaxDate <= MinDate)
            {
                return;
            }
            var minTime = MinDate.Value.ToLocalTime();
            var maxTime = MaxDate.Value.ToLocalTime();

            var dt = minTime;
            var endTime = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
            if (endTime > maxTime)
            {
                endTime = maxTime;
            }
            var tick = new TimeDayTick(dt, endTime);
            _ticks.Add(tick);

            while (true)
            {
                // Time is at the end of the day - bump it to the next day
                dt = new DateTime(endTime.AddDays(1).Ticks);
                // Reset the date
                dt = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);

                // If the next day is after the maxTime, we're done
                if (dt > maxTime)
                {
                    break;
                }

                endTime = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
                if (endTime > maxTime)
                {
                    endTime = maxTime;
                }
                // Show a day and month
                tick = new TimeDayTick(dt, endTime);
                _ticks.Add(tick);
            }
        }

        /// <summary>
        /// Size the tick list based on pixel placement.
        /// </summary>
        /// <param name="availableWidth">Width of the available.</param>
        private void SizeTickList(double availableWidth)
        {
            if (MinDate == null || MaxDate == null || MinDate < _minimumValue || MaxDate <= MinDate)
            {
                return;
            }
            var tempTime = MinDate.Value.ToLocalTime();
            var rightTime = tempTime.AddHours(1);

            var rightTimeX = LocalDateTimeToOffset(rightTime, availableWidth);

            foreach (var tick in _ticks)
            {
                tick.XStart = LocalDateTimeToOffset(tick.StartDate, availableWidth);
                tick.XEnd = LocalDateTimeToOffset(tick.EndDate, availableWidth);

                tick.PreRender(rightTimeX);
            }
        }

        #endregion Helpers

        #region Overrides
        /// <summary>
        /// Overridden method used to measure the axis.
        /// </summary>
        /// <returns>Size.</returns>
        /// <param name="constraint">The constraint.</param>
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);

            Size desiredSize;

            // The size we want never changes...
            desiredSize = new Size(200, 35);

            BuildTickList();

            return desiredSize;
        }

        /// <summary>
        /// Overridden method used to arrange the axis.
        /// </summary>
        /// <returns>Size.</returns>
        /// <param name="arrangeBounds">The arrange bounds.</param>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);

            SizeTickList(arrangeBounds.Width);
            return arrangeBounds;
        }

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system.
        /// The rendering instructions for this element are not used directly when this method is invoked, and are instead
        /// preserved for later asynchronous use by layout and drawing.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element.
        /// This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);

            // This is a transparent rectangle filling the entire background so that all code within this axis can use
            // dynamic mouse events without interfering with what is behind it.
            drawingContext.DrawRectangle(Brushes.Transparent, new Pen(Brushes.Transparent, 0), new Rect(0, 0, ActualWidth, ActualHeight));

            var lineStart = new Point(0, 0);
            var lineEnd = new Point(ActualWidth, 0);

            // Draw the line at the top of the axis
            var linePen = new Pen(Brushes.Black, 1);
            drawingContext.DrawLine(linePen, lineStart, lineEnd);

            // Render the ticks
            foreach (var tick in _ticks)
            {
                TimeDayTickRenderer.Render(drawingContext, this, tick);
            }
        }
        #endregion Overrides
        #region Private conversion methods

        private double LocalDateTimeToOffset(DateTime val, double displayWidth)
        {
            if (MinDate == null || MaxDate == null || MaxDate <= MinDate)
            {
                return 0;
            }

            var start = MinDate.Value.ToLocalTime();
            var end = MaxDate.Value.ToLocalTime();

            var totalTime = end.Ticks - start.Ticks;
            var posTime = val.Ticks - start.Ticks;

            if (posTime <= 0)
            {
                return 0;
            }

            return posTime >= totalTime ? displayWidth : (displayWidth / totalTime) * posTime;
        }
        #endregion Private conversion methods
    }
}
