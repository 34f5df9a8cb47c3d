/*
 * Provides a horizontal range selector whose selection is two numbers, SelectionMinimum and
 * SelectionMaximum. They are kept inside Minimum..Maximum and between MinimumSelectionSize and
 * MaximumSelectionSize apart. Thumb drags, end drags and the line up/down commands all go through
 * the clamping setters or MoveSelectionPreservingSize. Every change to the four numeric
 * properties, every load and every resize calls UpdateThumb, which scales the selection by the
 * track's pixel width into ThumbOffset and ThumbWidth. The template must supply PART_Track and
 * PART_Thumb before any dragging works, and the calendar command exchanges only the four DateTime
 * properties with a modal dialog, leaving the numeric selection untouched.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Welbedor.CommonControls
{
    [TemplatePart(Name = "PART_Track", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_RangeOverviewContainer", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_Thumb", Type = typeof(RangeThumb))]
    [TemplatePart(Name = "PART_LineUpButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_LineDownButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_ZoomOutBtn", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ZoomInBtn", Type = typeof(Button))]
    [TemplatePart(Name = "PART_CalendarBtn", Type = typeof(Button))]
    public class DualZoomDateRangeBar : Control
    {
        #region Dependency Properties
        /// <summary>
        /// Lower date bound handed to the calendar dialog; AffectsArrange and AffectsRender make
        /// any change re-run arrangement and OnRender.
        /// </summary>
        public static readonly DependencyProperty MinDateLocalProperty = DependencyProperty.Register(
            "MinDateLocal", typeof(DateTime), typeof(DualZoomDateRangeBar),
            new FrameworkPropertyMetadata(new DateTime(1985, 1, 1), FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// DateTime.Now here is read once, when the type is initialised, so every instance that
        /// never sets this property shares that same moment rather than its own creation time.
        /// </summary>
        public static readonly DependencyProperty MaxDateLocalProperty = DependencyProperty.Register(
           "MaxDateLocal", typeof(DateTime), typeof(DualZoomDateRangeBar),
           new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Like the end-time default below, this default is fixed at type initialisation: three
        /// days before that moment, shared by all instances.
        /// </summary>
        public static readonly DependencyProperty SelectedStartTimeProperty = DependencyProperty.Register(
            "SelectedStartTime", typeof(DateTime), typeof(DualZoomDateRangeBar), new UIPropertyMetadata(DateTime.Now.AddDays(-3)));

        public static readonly DependencyProperty SelectedEndTimeProperty = DependencyProperty.Register(
            "SelectedEndTime", typeof(DateTime), typeof(DualZoomDateRangeBar), new UIPropertyMetadata(DateTime.Now));

        /// <summary>
        /// Bound per instance in the constructor; executing it on a control opens the date dialog
        /// for that control.
        /// </summary>
        public static RoutedUICommand OpenCalendarsCommand = new RoutedUICommand("OpenCalendarsCommand", "OpenCalendarsCommand", typeof(DualZoomDateRangeBar));
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Gets and sets the Width of the line up/down buttons.
        /// </summary>
        public static readonly DependencyProperty LineButtonWidthProperty =
            DependencyProperty.Register(
                "LineButtonWidth",
                typeof(Double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((Double)16.0));

        /// <summary>
        /// Gets and sets the amount by which the line up/down commands move the selection.
        /// </summary>
        public static readonly DependencyProperty LineIncrementProperty =
            DependencyProperty.Register(
                "LineIncrement",
                typeof(Double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((Double)1));

        /// <summary>
        /// Gets and sets the smallest allowed size of the selection.
        /// </summary>
        public static readonly DependencyProperty MinimumSelectionSizeProperty =
            DependencyProperty.Register(
                "MinimumSelectionSize",
                typeof(Double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((Double)10));

        /// <summary>
        /// Largest allowed width of the selection in slider units; the selection setters clamp
        /// against it together with MinimumSelectionSize.
        /// </summary>
        public static readonly DependencyProperty MaximumSelectionSizeProperty =
            DependencyProperty.Register(
                "MaximumSelectionSize",
                typeof(Double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((Double)40));

        /// <summary>
        /// Minimum value of the slider.  Always relative to the left-hand edge of the slider.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                "Minimum",
                typeof(Double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((Double)0, OnMinimumChanged));

        /// <summary>
        /// Maximum value of the slider.  Always relative to the right-hand edge of the slider.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                "Maximum",
                typeof(Double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((Double)100, OnMaximumChanged));


        /// <summary>
        /// Value representing the position of the left-hand edge of the selection.
        /// </summary>
        public static readonly DependencyProperty SelectionMinimumProperty =
            DependencyProperty.Register(
                "SelectionMinimum",
                typeof(Double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((Double)0, OnSelectionMinimumChanged));

        /// <summary>
        /// Value representing the position of the right-hand edge of the selection.
        /// </summary>
        public static readonly DependencyProperty SelectionMaximumProperty =
            DependencyProperty.Register(
                "SelectionMaximum",
                typeof(Double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((Double)20, OnSelectionMaximumChanged));


        /// <summary>
        /// Optional content for a horizontal overview of the track.
        /// </summary>
        public static readonly DependencyProperty RangeOverviewProperty =
            DependencyProperty.Register(
                "RangeOverview",
                typeof(UIElement),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((PropertyChangedCallback)null));


        /// <summary>
        /// left-hand edge of thumb at its current position.  changes as selection values change.
        /// </summary>
        public static readonly DependencyProperty ThumbOffsetProperty =
            DependencyProperty.Register(
                "ThumbOffset",
                typeof(Double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((Double)10));

        /// <summary>
        /// width of selection relative to screen units
        /// </summary>
        public static readonly DependencyProperty ThumbWidthProperty =
            DependencyProperty.Register(
                "ThumbWidth",
                typeof(Double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((Double)30));
        #endregion

        /// <summary>
        /// Template buttons looked up in OnApplyTemplate; each stays null when the template has no
        /// part of that name or it is not a Button.
        /// </summary>
        protected Button _zoomInBtn;
        protected Button _zoomOutBtn;
        protected Button _calDlgBtn;

        #region Tempates and Commands
        static DualZoomDateRangeBar()
        {
            // Points the default style key at this type so the theme style for
            // DualZoomDateRangeBar, which supplies the template parts, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DualZoomDateRangeBar),
                new FrameworkPropertyMetadata(typeof(DualZoomDateRangeBar)));

            // Class bindings apply to every instance without per-instance setup: a
            // ScrollBar.LineUpCommand or LineDownCommand routed to the control moves the selection
            // by LineIncrement.
            CommandBinding rangeLineUpBinding = new CommandBinding(ScrollBar.LineUpCommand);
            rangeLineUpBinding.Executed += new ExecutedRoutedEventHandler(RangeLineUpHandler);
            CommandManager.RegisterClassCommandBinding(
                typeof(DualZoomDateRangeBar), rangeLineUpBinding);

            CommandBinding rangeLineDownBinding = new CommandBinding(ScrollBar.LineDownCommand);
            rangeLineDownBinding.Executed += new ExecutedRoutedEventHandler(RangeLineDownHandler);
            CommandManager.RegisterClassCommandBinding(
                typeof(DualZoomDateRangeBar), rangeLineDownBinding);
        }
        #endregion

        #region Dependency Properties
        public DateTime MinDateLocal
        {
            get { return (DateTime)GetValue(MinDateLocalProperty); }
            set { SetValue(MinDateLocalProperty, value); }
        }

        public DateTime MaxDateLocal
        {
            get { return (DateTime)GetValue(MaxDateLocalProperty); }
            set { SetValue(MaxDateLocalProperty, value); }
        }
      

        public DateTime SelectedStartTime
        {
            get { return (DateTime)GetValue(SelectedStartTimeProperty); }
            set { SetValue(SelectedStartTimeProperty, value); }
        }

        public DateTime SelectedEndTime
        {
            get { return (DateTime)GetValue(SelectedEndTimeProperty); }
            set { SetValue(SelectedEndTimeProperty, value); }
        }

        /// <summary>
        /// The calendar command is always enabled; marking the query handled stops it from routing
        /// further.
        /// </summary>
        private void EnableOpenCalendars(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// Runs the dialog and marks the command handled so no outer binding also runs it.
        /// </summary>
        private void ExecOpenCalendarsCommand(Object sender, ExecutedRoutedEventArgs e)
        {
            DoOpenCalendars();
            e.Handled = true;
        }

        /// <summary>
        /// Shows the dialog modally, seeded with the current date bounds and selection. The
        /// selected times are written back only when ShowDialog returns true; a false or null
        /// result leaves them unchanged. Start is written before end, so anything reacting to the
        /// start change still sees the old end.
        /// </summary>
        private void DoOpenCalendars()
        {
            var dlg = new DateSelectDlg();
            dlg.MinDate = MinDateLocal;
            dlg.MaxDate = MaxDateLocal;
            dlg.StartDate = SelectedStartTime;
            dlg.EndDate = SelectedEndTime;

            bool? result = dlg.ShowDialog();
            if (result.HasValue && result.Value)
            {
                SelectedStartTime = dlg.StartDate;
                SelectedEndTime = dlg.EndDate;
            }
        }

        /// <summary>
        /// All four numeric-property callbacks do the same thing: recompute the thumb geometry from
        /// the new values.
        /// </summary>
        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DualZoomDateRangeBar drb = d as DualZoomDateRangeBar;
            if (drb == null) return;
            drb.UpdateThumb();
        }

        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DualZoomDateRangeBar drb = d as DualZoomDateRangeBar;
            if (drb == null) return;
            drb.UpdateThumb();
        }

        private static void OnSelectionMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DualZoomDateRangeBar drb = d as DualZoomDateRangeBar;
            if (drb == null) return;
            drb.UpdateThumb();
        }

        private static void OnSelectionMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DualZoomDateRangeBar drb = d as DualZoomDateRangeBar;
            if (drb == null) return;
            drb.UpdateThumb();
        }

        public Double LineButtonWidth
        {
            get { return (Double)GetValue(LineButtonWidthProperty); }
            set { SetValue(LineButtonWidthProperty, value); }
        }

        public Double LineIncrement
        {
            get { return (Double)GetValue(LineIncrementProperty); }
            set { SetValue(LineIncrementProperty, value); }
        }

        public Double MinimumSelectionSize
        {
            get { return (Double)GetValue(MinimumSelectionSizeProperty); }
            set { SetValue(MinimumSelectionSizeProperty, value); }
        }

        public Double MaximumSelectionSize
        {
            get { return (Double)GetValue(MaximumSelectionSizeProperty); }
            set { SetValue(MaximumSelectionSizeProperty, value); }
        }

        public Double Minimum
        {
            get { return (Double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public Double Maximum
        {
            get { return (Double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public Double SelectionMinimum
        {
            get { return (Double)GetValue(SelectionMinimumProperty); }
            set
            {
                // This clamping runs only through the CLR setter; bindings, styles and direct
                // SetValue calls write the dependency property and skip it. The value is first
                // held between MinimumSelectionSize and MaximumSelectionSize below the current
                // SelectionMaximum, then inside Minimum..Maximum. With the defaults
                // (SelectionMaximum 20, sizes 10 and 40, range 0..100): 15 becomes 10, 5 stays 5,
                // and -30 becomes -20 and then 0.
                Double val = value;
                if (value >= this.SelectionMaximum - this.MinimumSelectionSize)
                {
                    val = this.SelectionMaximum - this.MinimumSelectionSize;
                }
                else if (value <= this.SelectionMaximum - this.MaximumSelectionSize)
                {
                    val = this.SelectionMaximum - this.MaximumSelectionSize;
                }

                // Applied after the size limits, so when the two disagree the value stays inside
                // Minimum..Maximum even if the width then breaks a size limit.
                if (val <= Minimum)
                {
                    val = Minimum; // ensure that the value is within the accepted range; "clipping"
                }
                else if (val >= Maximum)
                {
                    val = Maximum;
                }


                SetValue(SelectionMinimumProperty, val);
            }
        }

        public Double SelectionMaximum
        {
            get { return (Double)GetValue(SelectionMaximumProperty); }
            set
            {
                // Mirror of the SelectionMinimum setter: the upper edge is held between
                // MinimumSelectionSize and MaximumSelectionSize above the current
                // SelectionMinimum, then inside Minimum..Maximum. With SelectionMinimum 0 and the
                // default sizes, 5 becomes 10, 25 stays 25 and 60 becomes 40.
                Double val = value;
                if (value <= this.SelectionMinimum + this.MinimumSelectionSize)
                {
                    val = this.SelectionMinimum + this.MinimumSelectionSize;
                }
                else if (value >= this.SelectionMinimum + this.MaximumSelectionSize)
                {
                    val = this.SelectionMinimum + this.MaximumSelectionSize;
                }

                if (val <= Minimum)
                {
                    val = Minimum; // ensure that the value is within the accepted range; "clipping"
                }
                else if (val >= Maximum)
                {
                    val = Maximum;
                }

                SetValue(SelectionMaximumProperty, val);
            }
        }

        public UIElement RangeOverview
        {
            get { return (UIElement)GetValue(RangeOverviewProperty); }
            set { SetValue(RangeOverviewProperty, value); }
        }


        //---- relative to thumb
        public Double ThumbOffset
        {
            get { return (Double)GetValue(ThumbOffsetProperty); }
            set { SetValue(ThumbOffsetProperty, value); }
        }

        public Double ThumbWidth
        {
            get { return (Double)GetValue(ThumbWidthProperty); }
            set { SetValue(ThumbWidthProperty, value); }
        }
        #endregion
        #region Members
        /// <summary>
        /// Track's ActualWidth sets the pixel scale and Thumb raises the drag events; both are null
        /// until a template with those parts is applied.
        /// </summary>
        protected Canvas Track { get; set; }

        protected RangeThumb Thumb { get; set; }
        #endregion

        #region Events Part 1
        /// <summary>
        /// Loaded and SizeChanged both recompute the thumb because the track's ActualWidth is only
        /// known after layout; the calendar command is bound per instance here.
        /// </summary>
        public DualZoomDateRangeBar()
        {
            Track = null;
            Thumb = null;
            IsUpperRangeExtentDragCaptured = false;
            IsLowerRangeExtentDragCaptured = false;

            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);

            this.CommandBindings.Add(new CommandBinding(OpenCalendarsCommand, ExecOpenCalendarsCommand, EnableOpenCalendars));
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateThumb();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.UpdateThumb();
        }
        #endregion

        #region Template
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Track and Thumb are required: without either, the method returns before wiring drag
            // handlers or looking up the buttons, and the scale properties then return 0.
            this.Track = this.GetTemplateChild("PART_Track") as Canvas;
            this.Thumb = this.GetTemplateChild("PART_Thumb") as RangeThumb;

            // ensure all template parts are valid.
            if (this.Track == null || this.Thumb == null)
            {
                return;
            }

            // Handlers go on the Thumb of this template; applying a new template fetches its Thumb
            // and wires that one.
            this.Thumb.DragDelta += this.ThumbDragDelta;
            this.Thumb.ExtentDragStarted += this.ThumbExtentDragStarted;
            this.Thumb.ExtentDragDelta += this.ThumbExtentDragDelta;
            this.Thumb.ExtentDragCompleted += this.ThumbExtentDragCompleted;

            _zoomInBtn  = this.GetTemplateChild("PART_ZoomInBtn") as Button;
            _zoomOutBtn = this.GetTemplateChild("PART_ZoomOutBtn") as Button;
            _calDlgBtn = this.GetTemplateChild("PART_CalendarBtn") as Button;
        }

        /// <summary>
        /// Shifts both edges by delta while keeping the width, shortening delta so the selection
        /// stops at Minimum or Maximum. Each edge is set through its clamping setter, leading edge
        /// first: moving right, setting the lower edge first would briefly shrink the selection and
        /// the MinimumSelectionSize clamp would stop it. For example, with 10..30 and delta 15,
        /// setting SelectionMinimum to 25 first would be clamped to 20. A zero delta returns at
        /// once.
        /// </summary>
        public void MoveSelectionPreservingSize(Double delta)
        {
            if (delta == 0)
            {
                return;
            }

            Double selectionMinimum = this.SelectionMinimum;
            Double selectionMaximum = this.SelectionMaximum;
            Double newDelta = delta;

            if (delta < 0)
            {
                // Moving left: with 10..30, Minimum 0 and delta -15, 10-15 reaches past 0, so
                // newDelta becomes -10 and the result is 0..20.
                if ((selectionMinimum + delta) <= this.Minimum)
                {
                    newDelta = -(selectionMinimum - this.Minimum);
                }

                this.SelectionMinimum = this.SelectionMinimum + newDelta;
                this.SelectionMaximum = this.SelectionMaximum + newDelta;
                this.SelectionMinimum = selectionMinimum + newDelta;

                return;

            }

            // Moving right: with 70..90, Maximum 100 and delta 15, 90+15 reaches past 100, so
            // newDelta becomes 10 and the result is 80..100.
            if ((selectionMaximum + delta) >= this.Maximum)
            {
                newDelta = this.Maximum - selectionMaximum;
            }

            this.SelectionMaximum = this.SelectionMaximum + newDelta;
            this.SelectionMinimum = this.SelectionMinimum + newDelta;
            this.SelectionMaximum = selectionMaximum + newDelta;
        }
        #endregion

        #region Functions
        /// <summary>
        /// Pixels per slider unit, the track's ActualWidth over Maximum minus Minimum: a 400-pixel
        /// track over 0..100 gives 4. It is 0 with no track, and Maximum must differ from Minimum
        /// for a finite result.
        /// </summary>
        protected Double ScreenUnitsPerViewportUnits
        {
            get
            {
                if (Track == null)
                {
                    return 0;
                }
                return Track.ActualWidth / (this.Maximum - this.Minimum);
            }
        }

        /// <summary>
        /// Inverse scale, slider units per pixel, used to turn drag distances into selection
        /// changes: 400 pixels over 0..100 gives 0.25, and 0 with no track.
        /// </summary>
        protected Double ViewportUnitsPerScreenUnit
        {
            get
            {
                if (Track == null)
                {
                    return 0;
                }
                return (this.Maximum - this.Minimum) / Track.ActualWidth;
            }
        }

        /// <summary>
        /// Converts the selection into pixels for the thumb: at 4 pixels per unit, a selection of
        /// 5..25 gives ThumbOffset 20 and ThumbWidth 80. Before layout, or without a track, both
        /// come out 0.
        /// </summary>
        protected void UpdateThumb()
        {
            Double offset = this.ScreenUnitsPerViewportUnits * (this.SelectionMinimum - this.Minimum);
            Double width = this.ScreenUnitsPerViewportUnits * (this.SelectionMaximum - this.SelectionMinimum);
            this.ThumbOffset = offset;
            this.ThumbWidth = width;
        }
        #endregion

        #region Commands impl.

        /// <summary>
        /// Line up moves the selection towards Maximum by LineIncrement and line down (below)
        /// towards Minimum; the sender check ignores any other element.
        /// </summary>
        private static void RangeLineUpHandler(object sender, ExecutedRoutedEventArgs e)
        {
            DualZoomDateRangeBar aDualControlRange = sender as DualZoomDateRangeBar;
            if (aDualControlRange == null)
            {
                return;
            }
            aDualControlRange.MoveSelectionPreservingSize(aDualControlRange.LineIncrement);
        }

        private static void RangeLineDownHandler(object sender, ExecutedRoutedEventArgs e)
        {
            DualZoomDateRangeBar aDualControlRange = sender as DualZoomDateRangeBar;
            if (aDualControlRange == null)
            {
                return;
            }
            aDualControlRange.MoveSelectionPreservingSize(-1 * aDualControlRange.LineIncrement);
        }
        #endregion
        #region Thumb Events Part2

        /// <summary>
        /// Each flag is true only between an ExtentDragStarted and the matching ExtentDragCompleted
        /// for that end of the thumb.
        /// </summary>
        protected Boolean IsLowerRangeExtentDragCaptured { get; set; }
        protected Boolean IsUpperRangeExtentDragCaptured { get; set; }

        protected void ThumbDragDelta(
            object source,
            DragDeltaEventArgs e)
        {
            if (this.Track == null || this.Thumb == null)
            {
                return;
            }

            // Converts the pixel drag into slider units: on a 400-pixel track over 0..100, an
            // 8-pixel drag moves the whole selection 2 units.
            this.MoveSelectionPreservingSize(e.HorizontalChange * this.ViewportUnitsPerScreenUnit);
        }

        /// <summary>
        /// Resizes one end only; that end's setter then enforces the size limits and the range.
        /// Dragging the lower end past the upper one stops it MinimumSelectionSize short of the
        /// upper end.
        /// </summary>
        private void ThumbExtentDragDelta(object source, ExtentDragDeltaEventArgs e)
        {
            if (e.Extent.Equals(ThumbExtent.Lower))
            {
                this.SelectionMinimum = this.SelectionMinimum + e.Delta * this.ViewportUnitsPerScreenUnit;
            }
            else if (e.Extent.Equals(ThumbExtent.Upper))
            {
                this.SelectionMaximum = this.SelectionMaximum + e.Delta * this.ViewportUnitsPerScreenUnit;
            }
        }

        private void ThumbExtentDragStarted(object source, ExtentDragStartedEventArgs e)
        {
            if (e.Extent.Equals(ThumbExtent.Lower))
            {
                IsLowerRangeExtentDragCaptured = true;
            }
            else if (e.Extent.Equals(ThumbExtent.Upper))
            {
                IsUpperRangeExtentDragCaptured = true;
            }
        }

        private void ThumbExtentDragCompleted(object source, ExtentDragCompletedEventArgs e)
        {
            if (e.Extent.Equals(ThumbExtent.Lower))
            {
                IsLowerRangeExtentDragCaptured = false;
            }
            else if (e.Extent.Equals(ThumbExtent.Upper))
            {
                IsUpperRangeExtentDragCaptured = false;
            }
        }
        #endregion

        #region Measure and Arrangement
        protected override Size MeasureOverride(Size availableSize)
        {
            Size desiredSize = base.MeasureOverride(availableSize);

            return desiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size desiredSize = base.ArrangeOverride(arrangeBounds);

            return desiredSize;
        }
        #endregion

        #region Rendering
        protected override void OnRender(DrawingContext dc)
        {
            Typeface typeface = new Typeface(new FontFamily("Arial"),
                                     FontStyles.Normal,
                                     FontWeights.Normal,
                                     FontStretches.Normal);

            FormattedText mystring = new FormattedText(
                                            "Testing 1234",
                                             System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                             FlowDirection.LeftToRight, typeface, 10.0, Brushes.Black);

            var point = new System.Windows.Point(20, 20);
            dc.DrawText(mystring, point);

        }
        #endregion
    }

    /// <summary>
    /// Converts a brightness byte to a white color that uses it as alpha.
    /// </summary>
    public class BrightnessToColorConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// The value must be a boxed byte: the unboxing cast throws InvalidCastException for any
        /// other type, an int included, and NullReferenceException for null. The result is white
        /// with that alpha, so 128 gives #80FFFFFF, half-transparent white, and 0 gives fully
        /// transparent.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            byte val = (byte) value;
           
            return Color.FromArgb(val,255,255,255);
        }

        /// <summary>
        /// Only one-way bindings are supported; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
