/*
 * Keeps a date window picked on a timeline, converting between selection values on a fixed scale
 * of 0 to 1500 units and real dates on a visible track. Dragging the thumb or its ends changes
 * SelectionMinimum and SelectionMaximum. Each change goes through UpdateSelectionValues, which
 * maps the units onto TrackMinimumDate..TrackMaximumDate, writes SelectedStartDate and
 * SelectedEndDate, rebuilds the label and raises DateRangeChanged. Zoom commands and the line
 * buttons move the track window, picking widths from a table of days. SetSelection and the
 * calendar dialog go the other way, from dates back to thumb units. The template must supply
 * PART_Track and PART_Thumb before drags do anything.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

#endregion

namespace Welbedor.CommonControls {
    /// <summary>
    /// A control that allows the user to select a range of dates/times 
    /// </summary>
    [TemplatePart(Name = "PART_RangeOverviewContainer", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_LineDownButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_Thumb", Type = typeof(RangeThumb))]
    [TemplatePart(Name = "PART_LineUpButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_Track", Type = typeof(Canvas))]
    public class DateRangeSelectionBar : Control {

        #region Dependency properties

        /// <summary>
        /// Outer lower limit for any date the track may show. A change moves the track's left edge
        /// to the new value, recomputes how far the user may zoom out, and re-derives the selected
        /// dates.
        /// </summary>
        public static readonly DependencyProperty MinimumDateProperty = DependencyProperty.Register(
            "MinimumDate",
            typeof(DateTime),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(new DateTime(1985, 1, 1),
                FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                OnMinimumDateChanged));

        /// <summary>
        /// The smallest date the user can select.
        /// </summary>
        public DateTime MinimumDate {
            get { return (DateTime)GetValue(MinimumDateProperty); }
            set { SetValue(MinimumDateProperty, value); }
        }
        /// <summary>
        /// Instances of other types are ignored, so the instance handler only runs for this
        /// control.
        /// </summary>
        private static void OnMinimumDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            DateRangeSelectionBar ctl = d as DateRangeSelectionBar;
            if (ctl == null) return;
            ctl.DateRangeStartChanged(e);
        }

        /// <summary>
        /// The default is read once, when the type is initialised, so every instance starts with
        /// the same upper limit and it does not advance while the program runs.
        /// </summary>
        public static readonly DependencyProperty MaximumDateProperty = DependencyProperty.Register(
            "MaximumDate",
            typeof(DateTime),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(DateTime.UtcNow,
                FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                OnMaximumDateChanged));

        /// <summary>
        /// The largest date the user can select.
        /// </summary>
        public DateTime MaximumDate {
            get { return (DateTime)GetValue(MaximumDateProperty); }
            set { SetValue(MaximumDateProperty, value); }
        }
        private static void OnMaximumDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            DateRangeSelectionBar ctl = d as DateRangeSelectionBar;
            if (ctl == null) return;
            ctl.DateRangeEndChanged(e);
        }

        /// <summary>
        /// The default is one day before the moment the type was initialised. Its change callback
        /// does nothing, so assigning this property does not move the thumb or the track;
        /// SetSelection does that.
        /// </summary>
        public static readonly DependencyProperty SelectedStartDateProperty = DependencyProperty.Register(
            "SelectedStartDate",
            typeof(DateTime), typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(DateTime.UtcNow.AddDays(-1),
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                OnSelectedStartDateChanged));

        /// <summary>
        /// The selected start date.
        /// </summary>
        public DateTime SelectedStartDate {
            get { return (DateTime)GetValue(SelectedStartDateProperty); }
            set { SetValue(SelectedStartDateProperty, value); }
        }
        private static void OnSelectedStartDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            DateRangeSelectionBar ctl = d as DateRangeSelectionBar;
            if (ctl == null) return;
            ctl.SelectionStartChanged(e);
        }

        /// <summary>
        /// Written by UpdateSelectionValues on every thumb or track change, so a value assigned
        /// from outside is replaced on the next such change.
        /// </summary>
        public static readonly DependencyProperty SelectedEndDateProperty = DependencyProperty.Register(
            "SelectedEndDate",
            typeof(DateTime), typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(DateTime.UtcNow,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.AffectsRender,
                OnSelectedEndDateChanged));

        /// <summary>
        /// The selected end date.
        /// </summary>
        public DateTime SelectedEndDate {
            get { return (DateTime)GetValue(SelectedEndDateProperty); }
            set { SetValue(SelectedEndDateProperty, value); }
        }
        private static void OnSelectedEndDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            DateRangeSelectionBar ctl = d as DateRangeSelectionBar;
            if (ctl == null) return;
            ctl.SelectionEndChanged(e);
        }

        /// <summary>
        /// Left edge of the visible track; selection unit 0 maps to this date. It has no callback,
        /// so code that writes it must call UpdateSelectionValues to bring the selected dates into
        /// line.
        /// </summary>
        public static readonly DependencyProperty TrackMinimumDateProperty = DependencyProperty.Register(
            "TrackMinimumDate",
            typeof(DateTime),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(new DateTime(1985, 1, 1),
                FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The smallest date displayed in the "track".
        /// </summary>
        public DateTime TrackMinimumDate {
            get { return (DateTime)GetValue(TrackMinimumDateProperty); }
            set { SetValue(TrackMinimumDateProperty, value); }
        }

        /// <summary>
        /// Right edge of the visible track; selection unit 1500 maps to this date.
        /// </summary>
        public static readonly DependencyProperty TrackMaximumDateProperty = DependencyProperty.Register(
            "TrackMaximumDate",
            typeof(DateTime),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(DateTime.UtcNow,
                FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The largest date displayed in the "track".
        /// </summary>
        public DateTime TrackMaximumDate {
            get { return (DateTime)GetValue(TrackMaximumDateProperty); }
            set { SetValue(TrackMaximumDateProperty, value); }
        }

        /// <summary>
        /// Only picks which label GetFormattedTimezone appends; the dates themselves are not
        /// converted.
        /// </summary>
        public static readonly DependencyProperty ShowLocalTimesProperty = DependencyProperty.Register(
            "ShowLocalTimes",
            typeof(Boolean),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(true,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Whether the times of the date range are labelled as local times.
        /// Otherwise, they are labelled as UTC
        /// </summary>
        public bool ShowLocalTimes
        {
            get { return (bool)GetValue(ShowLocalTimesProperty); }
            set { SetValue(ShowLocalTimesProperty, value);}
        }

        /// <summary>
        /// When false, no zone label is appended, whatever ShowLocalTimes says.
        /// </summary>
        public static readonly DependencyProperty DisplayTimeZoneProperty = DependencyProperty.Register(
            "DisplayTimeZone",
            typeof (Boolean),
            typeof (DateRangeSelectionBar),
            new FrameworkPropertyMetadata(true,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Whether to display the time zone at the end of the formatted date range string.
        /// </summary>
        public bool DisplayTimeZone
        {
            get { return (bool)GetValue(DisplayTimeZoneProperty); }
            set { SetValue(DisplayTimeZoneProperty, value); }
        }

        /// <summary>
        /// A formatted date range string. e.g., dd-MMM-yy HH:mm (UTC)
        /// </summary>
        internal static readonly DependencyProperty FormattedRangeStringProperty = DependencyProperty.Register(
            "FormattedRangeString",
            typeof(string),
            typeof(DateRangeSelectionBar),
            new UIPropertyMetadata("No range selected.") );

        /// <summary>
        /// Shows the default text until UpdateSelectionValues first runs.
        /// </summary>
        internal string FormattedRangeString {
            get { return (string) GetValue(FormattedRangeStringProperty); }
            set { SetValue(FormattedRangeStringProperty, value); }
        }

        #endregion

        #region Routed Commands

        /// <summary>
        /// Always enabled; running it opens the modal calendar dialog.
        /// </summary>
        public static RoutedUICommand OpenCalendarsCommand = new RoutedUICommand("OpenCalendarsCommand", "OpenCalendarsCommand", typeof (DateRangeSelectionBar));

        private void EnableOpenCalendars(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void ExecOpenCalendarsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DoOpenCalendars();
            e.Handled = true;
        }

        /// <summary>
        /// Copies the allowed limits and the current selection into the dialog and shows it
        /// modally. The selection is copied back only when ShowDialog returns true; false or null
        /// leaves it unchanged.
        /// </summary>
        private void DoOpenCalendars()
        {
            DateSelectDlg dsel = new DateSelectDlg();

            dsel.MinDate = MinimumDate;
            dsel.MaxDate = MaximumDate;

            dsel.StartDate = SelectedStartDate;
            dsel.EndDate = SelectedEndDate;

            var retval = dsel.ShowDialog();

            if ((retval.HasValue) && (retval.Value))
            {
                // The selected dates are set, then the track and thumb are moved to show them.
                SelectedStartDate = dsel.StartDate;
                SelectedEndDate = dsel.EndDate;
                SetSelection(dsel.StartDate, dsel.EndDate);
            }
        }

        /// <summary>
        /// Always enabled; running it only raises CloseSelectorEvent for an ancestor to handle.
        /// </summary>
        public static RoutedUICommand CloseSelectorCommand = new RoutedUICommand("CloseSelectorCommand", "CloseSelectorCommand", typeof(DateRangeSelectionBar));

        private void EnableCloseSelector(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void ExecCloseSelectorCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DoCloseSelector();
            e.Handled = true;
        }

        private void DoCloseSelector()
        {
            RaiseLaunchProductEvent();
        }

        /// <summary>
        /// Bubbles, so any ancestor element can close or hide the control.
        /// </summary>
        public static readonly RoutedEvent CloseSelectorEvent = EventManager.RegisterRoutedEvent("LaunchProduct",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DateRangeSelectionBar));

        public event RoutedEventHandler CloseSelector {
            add { AddHandler(CloseSelectorEvent, value); }
            remove { RemoveHandler(CloseSelectorEvent, value); }
        }

        /// <summary>
        /// Builds plain RoutedEventArgs with CloseSelectorEvent as the routed event and raises it
        /// from this control.
        /// </summary>
        private void RaiseLaunchProductEvent() {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(DateRangeSelectionBar.CloseSelectorEvent);

            RaiseEvent(newEventArgs);
        }
        /// <summary>
        /// When the lower bound changes, re-layout
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            DateRangeSelectionBar range = d as DateRangeSelectionBar;
            if (range == null) {
                return;
            }
            // Thumb offset and width are scaled by Maximum - Minimum, so a change in either bound
            // must re-lay the thumb out.
            range.UpdateThumb();
        }

        /// <summary>
        /// When the upper bound changes, re-layout
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            DateRangeSelectionBar range = d as DateRangeSelectionBar;
            if (range == null) {
                return;
            }
            range.UpdateThumb();
        }

        /// <summary>
        /// When the lower selection value changes, re-layout
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnSelectionMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            DateRangeSelectionBar range = d as DateRangeSelectionBar;
            if (range == null) {
                return;
            }
            // A change to the selection value re-lays the thumb out, however the value was set.
            range.UpdateThumb();
        }

        /// <summary>
        /// When the upper selection value changes, re-layout
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnSelectionMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            DateRangeSelectionBar range = d as DateRangeSelectionBar;
            if (range == null) {
                return;
            }
            range.UpdateThumb();
        }

        public static readonly DependencyProperty LineButtonWidthProperty =
            DependencyProperty.Register("LineButtonWidth", typeof(double), typeof(DateRangeSelectionBar),
                                        new PropertyMetadata(16.0));

        /// <summary>
        /// The width of the line up and line down buttons
        /// </summary>
        /// <value>The width of the line button.</value>
        public double LineButtonWidth {
            get { return (double)GetValue(LineButtonWidthProperty); }
            set { SetValue(LineButtonWidthProperty, value); }
        }

        public static readonly DependencyProperty LineIncrementProperty =
            DependencyProperty.Register("LineIncrement", typeof(double), typeof(DateRangeSelectionBar),
                                        new PropertyMetadata(1.0));

        /// <summary>
        /// The line increment
        /// </summary>
        /// <value>The line increment.</value>
        public double LineIncrement {
            get { return (double)GetValue(LineIncrementProperty); }
            set { SetValue(LineIncrementProperty, value); }
        }

        /// <summary>
        /// Smallest gap, in selection units, between SelectionMinimum and SelectionMaximum. The
        /// constructor sets 30. With a 7-day track, one unit is 4,032,000,000 ticks, so 30 units
        /// keep the window at least 3.36 hours wide.
        /// </summary>
        public static readonly DependencyProperty MinimumSelectionSizeProperty =
            DependencyProperty.Register("MinimumSelectionSize", typeof(double), typeof(DateRangeSelectionBar),
                                        new PropertyMetadata(10.0));

        public double MinimumSelectionSize {
            get { return (double)GetValue(MinimumSelectionSizeProperty); }
            set { SetValue(MinimumSelectionSizeProperty, value); }
        }

        public static readonly DependencyProperty MaximumSelectionSizeProperty =
            DependencyProperty.Register("MaximumSelectionSize", typeof(double), typeof(DateRangeSelectionBar),
                                        new PropertyMetadata(40.0));

        public double MaximumSelectionSize {
            get { return (double)GetValue(MaximumSelectionSizeProperty); }
            set { SetValue(MaximumSelectionSizeProperty, value); }
        }

        /// <summary>
        /// Lower end of the selection scale. The constructor sets 0, and the date conversions
        /// assume the scale starts there.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(DateRangeSelectionBar),
                                        new PropertyMetadata(0.0, OnMinimumChanged));

        /// <summary>
        /// The least value along the range of values managed by this control
        /// </summary>
        /// <value>The minimum.</value>
        public double Minimum {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Upper end of the selection scale. The constructor sets 1500 to match the 1500 divisor
        /// used in UpdateSelectionValues and SetThumbExtentFromDateRange; if the two differ, dates
        /// and thumb drift apart.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(DateRangeSelectionBar), new PropertyMetadata(100.0, OnMaximumChanged));

        /// <summary>
        /// The greatest value along the raneg of values managed by this control
        /// </summary>
        /// <value>The maximum.</value>
        public double Maximum {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// The clamping below lives only in the CLR setter. SetValue calls made directly, by
        /// bindings or by styles skip it and also skip UpdateSelectionValues.
        /// </summary>
        public static readonly DependencyProperty SelectionMinimumProperty =
            DependencyProperty.Register("SelectionMinimum", typeof(double), typeof(DateRangeSelectionBar),
                                        new PropertyMetadata(0.0, OnSelectionMinimumChanged));

        /// <summary>
        /// The value of the lower selection.  Within Minimum and SelectionMaximum-MinSelectSize
        /// </summary>
        /// <value>The selection minimum value.</value>
        public double SelectionMinimum {
            get { return (double)GetValue(SelectionMinimumProperty); }
            // Clamps first against SelectionMaximum less the minimum size, then into
            // Minimum..Maximum, so the scale bounds win. Example with max 1500 and size 30: 1490
            // becomes 1470, and -20 becomes 0.
            set {
                if (value >= SelectionMaximum - MinimumSelectionSize) {
                    value = SelectionMaximum - MinimumSelectionSize;
                }
                if (value <= Minimum) {
                    value = Minimum;
                }
                else if (value >= Maximum) {
                    value = Maximum;
                }
                SetValue(SelectionMinimumProperty, value);
                // Every assignment, clamped or not, re-derives the dates and raises
                // DateRangeChanged.
                UpdateSelectionValues();
            }
        }

        public static readonly DependencyProperty SelectionMaximumProperty = DependencyProperty.Register("SelectionMaximum",
            typeof(double), typeof(DateRangeSelectionBar), new PropertyMetadata(20.0, OnSelectionMaximumChanged));

        /// <summary>
        /// The value of the upper selection.  Within SelectionMinimum+MinSelectSize and Maximum
        /// </summary>
        /// <value>The selection maximum value.</value>
        public double SelectionMaximum {
            get { return (double)GetValue(SelectionMaximumProperty); }
            // Mirrors the lower setter. Example with min 1000 and size 30: 1010 becomes 1030, and
            // 1600 becomes 1500.
            set {
                if (value <= SelectionMinimum + MinimumSelectionSize) {
                    value = SelectionMinimum + MinimumSelectionSize;
                }
                if (value <= Minimum) {
                    value = Minimum;
                }
                else if (value >= Maximum) {
                    value = Maximum;
                }
                SetValue(SelectionMaximumProperty, value);
                UpdateSelectionValues();
            }
        }

        /// <summary>
        /// Any element can be given here; the template places it behind the buttons.
        /// </summary>
        public static readonly DependencyProperty RangeOverviewProperty = DependencyProperty.Register("RangeOverview",
            typeof(UIElement), typeof(DateRangeSelectionBar), new PropertyMetadata(null));

        /// <summary>
        /// An element to be rendered behind the buttons.  This could be anything.  The current range, 
        ///  a graph, etc.
        /// </summary>
        public UIElement RangeOverview {
            get { return (UIElement)GetValue(RangeOverviewProperty); }
            set { SetValue(RangeOverviewProperty, value); }
        }

        /// <summary>
        /// Left offset of the thumb in screen units, written by UpdateThumb.
        /// </summary>
        public static readonly DependencyProperty ThumbOffsetProperty = DependencyProperty.Register("ThumbOffset",
            typeof(double), typeof(DateRangeSelectionBar), new PropertyMetadata(10.0));

        public double ThumbOffset {
            get { return (double)GetValue(ThumbOffsetProperty); }
            set { SetValue(ThumbOffsetProperty, value); }
        }

        /// <summary>
        /// Width of the thumb in screen units, written by UpdateThumb.
        /// </summary>
        public static readonly DependencyProperty ThumbWidthProperty = DependencyProperty.Register("ThumbWidth",
            typeof(double), typeof(DateRangeSelectionBar), new PropertyMetadata(30.0));

        public double ThumbWidth {
            get { return (double)GetValue(ThumbWidthProperty); }
            set { SetValue(ThumbWidthProperty, value); }
        }
        #endregion

        #region Private properties

        /// <summary>
        /// Track widths in days, ordered from narrowest to widest; a zoom index selects one entry.
        /// </summary>
        private double[] ZoomWidths = new double[] { 1.0, 4.0, 7.0, 14.0, 30.0, 90.0, 180.0, 360.0, 1000.0, 4000.0, 8000.0, 16000.0 };

        /// <summary>
        /// Starts at index 2, a 7-day track.
        /// </summary>
        private int _currentZoomIndex = 2;

        /// <summary>
        /// Last valid index in ZoomWidths.
        /// </summary>
        private int _sysMaxZoomIndex = 11;

        /// <summary>
        /// Widest index allowed for the current MinimumDate..MaximumDate span; recomputed by
        /// SetZoomLimits and used by CanZoomOut.
        /// </summary>
        private int _currentMaxZoomIndex;

        #endregion

        #region Template parts

        /// <summary>
        /// The region behind the buttons, titles, and thumb.  Thumb is placed onto this
        ///  and moved when the selection range is changed
        /// </summary>
        protected Canvas Track { get; set; }

        /// <summary>
        /// Set from the template in OnApplyTemplate; null when the template lacks a RangeThumb
        /// named PART_Thumb.
        /// </summary>
        protected RangeThumb Thumb { get; set; }

        #endregion

        /// <summary>
        /// Makes the control look up its default style by its own type, and binds the scroll bar
        /// line commands for every instance.
        /// </summary>
        static DateRangeSelectionBar() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateRangeSelectionBar), new FrameworkPropertyMetadata(typeof(DateRangeSelectionBar)));

            // LineUp scrolls the track later in time and LineDown earlier, through the static
            // handlers below.
            CommandManager.RegisterClassCommandBinding(typeof(DateRangeSelectionBar), new CommandBinding(ScrollBar.LineUpCommand, RangeLineUpHandler));
            CommandManager.RegisterClassCommandBinding(typeof(DateRangeSelectionBar), new CommandBinding(ScrollBar.LineDownCommand, RangeLineDownHandler));
        }

        /// <summary>
        /// Sets up the 0..1500 selection scale and a minimum window of 30 units, and binds the
        /// calendar, zoom and close commands on this instance.
        /// </summary>
        public DateRangeSelectionBar() {

            Track = null;
            Thumb = null;
            IsUpperRangeExtentDragCaptured = false;
            IsLowerRangeExtentDragCaptured = false;

            Maximum = 1500;
            Minimum = 0;
            MaximumSelectionSize = 1000;
            MinimumSelectionSize = 30;

            // Loading sets the first selection and zoom limits; resizing re-scales the thumb.
            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;

            CommandBindings.Add(new CommandBinding(OpenCalendarsCommand, ExecOpenCalendarsCommand, EnableOpenCalendars));
            CommandBindings.Add(new CommandBinding(ZoomInCommand, ExecZoomIn, EnableZoomIn));
            CommandBindings.Add(new CommandBinding(ZoomOutCommand, ExecZoomOut, EnableZoomOut));
            CommandBindings.Add(new CommandBinding(CloseSelectorCommand, ExecCloseSelectorCommand, EnableCloseSelector));
        }

        /// <summary>
        /// ActualWidth has changed, so the screen-per-unit ratio and thus the thumb geometry change
        /// too.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
            UpdateThumb();
        }

        /// <summary>
        /// Sets the first selection to units 1000..1500, the last third of the track. Maximum is
        /// set first so it is clamped against the old minimum of 0; then the minimum is clamped
        /// against 1500. Each assignment raises DateRangeChanged.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e) {
            UpdateThumb();
            SelectionMaximum = 1500;
            SelectionMinimum = 1000;
            // Runs after the selection is set, so a zoom reset here re-derives dates from the
            // 1000..1500 units.
            SetZoomLimits();
        }

        #region Template overrides

        /// <summary>
        /// Picks up the track canvas and thumb from the template and wires the thumb's drag events.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            Track = GetTemplateChild("PART_Track") as Canvas;
            Thumb = GetTemplateChild("PART_Thumb") as RangeThumb;
            // When either part is missing, no handlers are attached and dragging has no effect.
            if ((Track == null) || (Thumb == null)) {
                return;
            }
            Thumb.DragDelta += ThumbDragDelta;
            Thumb.ExtentDragStarted += ThumbExtentDragStarted;
            Thumb.ExtentDragDelta += ThumbExtentDragDelta;
            Thumb.ExtentDragCompleted += ThumbExtentDragCompleted;
        }
        #endregion
        /// <summary>
        /// Moves the selection thumb without changing the selection size
        /// </summary>
        /// <param name="delta"></param>
        public void MoveSelectionPreservingSize(double delta) {
            // A zero delta returns at once and raises no event.
            if (delta == 0) {
                return;
            }
            double min = SelectionMinimum;
            double max = SelectionMaximum;
            double delt = delta;
            // The order of the two assignments matters: moving left, the minimum drops first so it
            // is not clamped by the old maximum; moving right, the maximum rises first for the
            // same reason.
            if (delta < 0) {
                // Limits the step so the window stops at Minimum with its size kept. Example: min
                // 20, Minimum 0, delta -50 gives a step of -20, so the window moves to 0..(max -
                // 20).
                if ((min + delta) <= (Minimum)) {
                    delt = -(min - Minimum);
                }
                SelectionMinimum += delt;
                SelectionMaximum += delt;
            }
            else {
                // Same at the top. Example: max 1480, Maximum 1500, delta 50 gives a step of 20.
                if ((max + delta) >= Maximum) {
                    delt = Maximum - max;
                }
                SelectionMaximum += delt;
                SelectionMinimum += delt;
            }
        }

        /// <summary>
        /// Screen units per selection unit. Example: a 300-wide track over 1500 units gives 0.2;
        /// returns 0 before the template is applied.
        /// </summary>
        protected double ScreenUnitsPerViewportUnits {
            get {
                if (Track == null) {
                    return 0.0;
                }
                return Track.ActualWidth / (Maximum - Minimum);
            }
        }

        /// <summary>
        /// Selection units per screen unit, the inverse ratio used for drags. Example: 1500 units
        /// over a 300-wide track gives 5, so a 10-unit drag moves the selection 50 units.
        /// </summary>
        protected double ViewportUnitsPerScreenUnit {
            get {
                if (Track == null) {
                    return 0.0;
                }
                return (Maximum - Minimum) / Track.ActualWidth;
            }
        }

        /// <summary>
        /// Turns the selection into screen geometry. Example at 0.2 screen per unit: selection
        /// 1000..1500 gives offset 200 and width 100.
        /// </summary>
        protected void UpdateThumb() {
            double newOffset = ScreenUnitsPerViewportUnits * SelectionMinimum;
            double newWidth = ScreenUnitsPerViewportUnits * (SelectionMaximum - SelectionMinimum);
            ThumbOffset = newOffset;
            ThumbWidth = newWidth;
        }

        #region Routed Commands

        public static RoutedUICommand ZoomInCommand = new RoutedUICommand("ZoomInCommand", "ZoomInCommand", typeof(DateRangeSelectionBar));

        public static RoutedUICommand ZoomOutCommand = new RoutedUICommand("ZoomOutCommand", "ZoomOutCommand", typeof(DateRangeSelectionBar));

        private static TimeZone tz = TimeZone.CurrentTimeZone;

        /// <summary>
        /// Enabled only while the index can go below 0.
        /// </summary>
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

        /// <summary>
        /// Enabled only while the index is below the limit set by SetZoomLimits.
        /// </summary>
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
        #endregion

        /// <summary>
        /// Finds the widest zoom whose width is still less than the allowed date span, then pulls
        /// the current zoom back if it is wider.
        /// </summary>
        private void SetZoomLimits()
        {
            double dateWidthDays = MaximumDate.Subtract(MinimumDate).TotalDays;

            // determine the max zoom index for this data range
            _currentMaxZoomIndex = 0;
            for (int i = 1; i <= _sysMaxZoomIndex; i++)
            {
                // Example: a 20-day span passes 4, 7 and 14 days and stops at 30, so the limit is
                // index 3. A span of 4 days or less gives index 0, set before the loop.
                if (dateWidthDays > ZoomWidths[i])
                {
                    _currentMaxZoomIndex = i;
                }
                else
                {
                    break;
                }
            }

            // make sure that we aren't currently zoom out too far
            if (_currentZoomIndex > _currentMaxZoomIndex)
            {
                // The zoom index is lowered and the track reset to the narrower width.
                _currentZoomIndex = _currentMaxZoomIndex;
                SetCurrentZoom(_currentZoomIndex);
            }
        }

        /// <summary>
        /// Sets the track to the chosen width, ending at the current right edge, then re-derives
        /// the dates from the unchanged thumb units.
        /// </summary>
        private void SetCurrentZoom(int zoomIndex)
        {
            DateTime end = TrackMaximumDate;
            DateTime start = TrackMaximumDate.AddDays(-ZoomWidths[zoomIndex]);

            // When the new width would run past MinimumDate, the track starts there instead and
            // extends to the right, but never beyond MaximumDate.
            if (start < MinimumDate)
            {
                start = MinimumDate;
                end = start.AddDays(ZoomWidths[zoomIndex]);

                if (end > MaximumDate)
                {
                    end = MaximumDate;
                }
            }

            TrackMinimumDate = start;
            TrackMaximumDate = end;

            // The thumb stays put in units, so the selected dates change with the track and
            // DateRangeChanged is raised.
            UpdateSelectionValues();
        }

        private bool CanZoomOut()
        {
            if (_currentZoomIndex < _currentMaxZoomIndex)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool CanZoomIn()
        {
            if (_currentZoomIndex > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Narrows the track by one step. The selected dates are saved before SetCurrentZoom
        /// rewrites them, so the thumb is placed back on the dates chosen before zooming.
        /// </summary>
        private void DoZoomIn()
        {
            DateTime oldStart = this.SelectedStartDate;
            DateTime oldEnd = this.SelectedEndDate;

            _currentZoomIndex--;
            SetCurrentZoom(_currentZoomIndex);
            this.SetThumbExtentFromDateRange(oldStart, oldEnd);
        }

        /// <summary>
        /// Widens the track by one step. The selected dates are saved before SetCurrentZoom
        /// rewrites them, so the thumb is placed back on the dates chosen before zooming.
        /// </summary>
        private void DoZoomOut()
        {
            DateTime oldStart = this.SelectedStartDate;
            DateTime oldEnd = this.SelectedEndDate;

            _currentZoomIndex++;
            SetCurrentZoom(_currentZoomIndex);
            this.SetThumbExtentFromDateRange(oldStart, oldEnd);
        }

        /// <summary>
        /// Moves the track later by 80% of its width. Example: at 7 days the shift is 5.6 days, so
        /// the new track overlaps the old one by 1.4 days.
        /// </summary>
        private void DoScrollRight()
        {
            double adjust = (0.8 * ZoomWidths[_currentZoomIndex]);
            DateTime end, start;

            start = this.TrackMinimumDate.AddDays(adjust);
            end = this.TrackMaximumDate.AddDays(adjust);

            // At the upper limit, the end is pinned to MaximumDate and the track keeps its full
            // width backwards from there.
            if(end > this.MaximumDate) {
                end = this.MaximumDate;
                start = end.AddDays(-ZoomWidths[_currentZoomIndex]);
            }

            this.TrackMinimumDate = start;
            this.TrackMaximumDate = end;

            // The thumb keeps its screen position, so scrolling moves the selected dates along
            // with the track.
            UpdateSelectionValues();
        }

        /// <summary>
        /// Mirror of DoScrollRight: moves the track earlier by 80% of its width.
        /// </summary>
        private void DoScrollLeft()
        {
            double adjust = (-0.8 * ZoomWidths[_currentZoomIndex]);
            DateTime end, start;

            end = this.TrackMaximumDate.AddDays(adjust);
            start = this.TrackMinimumDate.AddDays(adjust);

            // At the lower limit, the start is pinned to MinimumDate and the track keeps its full
            // width forwards from there.
            if (start < this.MinimumDate)
            {
                start = this.MinimumDate;
                end = start.AddDays(ZoomWidths[_currentZoomIndex]);
            }

            this.TrackMinimumDate = start;
            this.TrackMaximumDate = end;
            
            UpdateSelectionValues();
        }

        /// <summary>
        /// Picks the narrowest zoom from index 1 up whose width is at least the selection width,
        /// and sets the track to end at the given date.
        /// </summary>
        private void SetBestZoom(DateTime endDate, double selectionWidthDays)
        {
            int i = 0;
            // Example: a 10-day selection passes 4 and 7 days and stops at 14, so the index is 3.
            // Index 0 is never chosen, since the loop increments before its first test.
            do
            {
                i++;
            } while( selectionWidthDays > ZoomWidths[i] );

            _currentZoomIndex = i;

            // The end is held to MaximumDate before the start is derived from it.
            DateTime end = endDate;
            if (end > this.MaximumDate)
            {
                end = this.MaximumDate;
            }
            
            // The start is held to MinimumDate, but the end is not moved, so the track can be
            // narrower than the zoom width here.
            DateTime start = end.AddDays(-ZoomWidths[_currentZoomIndex]);
            if( start < this.MinimumDate )
            {
                start = this.MinimumDate;
            }

            TrackMinimumDate = start;
            TrackMaximumDate = end;
        }

        /// <summary>
        /// Moves the track and thumb to show the given dates; the start is expected to come before
        /// the end.
        /// </summary>
        public void SetSelection(DateTime start, DateTime end)
        {
            this.UpdateThumbExtentFromRangeVals(start, end);
        }

        private void UpdateThumbExtentFromRangeVals(DateTime start, DateTime end)
        {
            // Resets the thumb to units 1000..1500 first; each assignment raises DateRangeChanged
            // with the old track.
            this.SelectionMinimum = 1000;
            this.SelectionMaximum = 1500;

            double selectionWidthDays = end.Subtract(start).TotalDays;

            // Zoom and track are chosen before the dates are converted, so the conversion uses the
            // new track.
            this.SetBestZoom(end, selectionWidthDays);

            this.SetThumbExtentFromDateRange(start, end);
        }

        /// <summary>
        /// Converts dates into selection units on the current track. Dates before the track start
        /// are pulled up to it; dates after its end are not limited here, and the SelectionMaximum
        /// setter holds the result to 1500.
        /// </summary>
        private void SetThumbExtentFromDateRange(DateTime start, DateTime end)
        {
            long min = start.Ticks;
            long max = end.Ticks;

            long trackWidthTicks = TrackMaximumDate.Subtract(TrackMinimumDate).Ticks;
            long trackMinTicks = TrackMinimumDate.Ticks;

            // Ticks per selection unit across 1500 units. Example: a 7-day track is
            // 6,048,000,000,000 ticks, so one unit is 4,032,000,000 ticks, about 6.72 minutes.
            long ticksPerPixel = trackWidthTicks / 1500;

            if (min < trackMinTicks)
            {
                min = trackMinTicks;
            }

            if (max < trackMinTicks)
            {
                max = trackMinTicks;
            }

            long adjMax = max - trackMinTicks;
            long adjMin = min - trackMinTicks;

            // Integer division rounds down. Example on a 7-day track: a start one day in is
            // 864,000,000,000 ticks, which gives unit 214.
            long maxPix = adjMax / ticksPerPixel;
            long minPix = adjMin / ticksPerPixel;

            // The maximum is set first and clamped against the old minimum; then the minimum is
            // clamped against the new maximum. Each raises DateRangeChanged.
            this.SelectionMaximum = maxPix;
            this.SelectionMinimum = minPix;
        }

        /// <summary>
        /// Places the thumb on the current SelectedStartDate and SelectedEndDate.
        /// </summary>
        private void SetThumbExtentFromDateRange()
        {
            SetThumbExtentFromDateRange(SelectedStartDate, SelectedEndDate);
        }

        /// <summary>
        /// Maps the thumb units back to dates on the current track, refreshes the label and
        /// announces the range, even when the dates are unchanged.
        /// </summary>
        private void UpdateSelectionValues()
        {
            long trackWidthTicks = TrackMaximumDate.Subtract(TrackMinimumDate).Ticks;
            long trackMinTicks = TrackMinimumDate.Ticks;
            long ticksPerPixel = trackWidthTicks / 1500;

            // Units are cut to whole numbers before scaling. Example on a 7-day track: unit 1000
            // is 4,032,000,000,000 ticks past the track start, which is 4 days 16 hours.
            long start = ticksPerPixel * ((long) SelectionMinimum) + trackMinTicks;
            long end = ticksPerPixel * ((long) SelectionMaximum) + trackMinTicks;

            // A DateTime built from ticks alone has Kind Unspecified.
            SelectedStartDate = new DateTime(start);
            SelectedEndDate = new DateTime(end);

            UpdateFormattedStatus();

            RaiseDateRangeChangedEvent(SelectedStartDate, SelectedEndDate);
        }

        /// <summary>
        /// Builds the label as start, optional zone, a dash, then end and optional zone, each date
        /// as day, short month, two-digit year and 24-hour time.
        /// </summary>
        private void UpdateFormattedStatus() {
            DateTime start = this.SelectedStartDate;
            DateTime end = this.SelectedEndDate;

            string s = start.ToString("dd-MMM-yy HH:mm") + GetFormattedTimezone(start) + " - " + end.ToString("dd-MMM-yy HH:mm") + GetFormattedTimezone(end);
            this.FormattedRangeString = s;
        }

        /// <summary>
        /// Returns one of two fixed local labels, chosen by whether the date falls in daylight
        /// saving time, or a UTC label, or an empty string when DisplayTimeZone is false.
        /// </summary>
        private string GetFormattedTimezone(DateTime dt)
        {
            string txt = "";
            if (this.ShowLocalTimes)
            {
                if (this.DisplayTimeZone)
                {
                    // On a Kind Unspecified value this test treats the date as local time.
                    if (dt.IsDaylightSavingTime())
                    {
                        txt = " (NZDT)";
                    }
                    else
                    {
                        txt = " (NZST)";
                    }
                }
            }
            else
            {
                if (this.DisplayTimeZone)
                {
                    txt = " (UTC)";
                }
            }
            return txt;
        }

        /// <summary>
        /// A new MinimumDate becomes the track's left edge; the zoom limits are then recomputed for
        /// the new span and the dates re-derived.
        /// </summary>
        private void DateRangeStartChanged(DependencyPropertyChangedEventArgs e)
        {
            TrackMinimumDate = (DateTime) e.NewValue;
            SetZoomLimits();

            UpdateSelectionValues();
        }

        /// <summary>
        /// A new MaximumDate becomes the track's right edge, followed by the same steps as for a
        /// new start.
        /// </summary>
        private void DateRangeEndChanged(DependencyPropertyChangedEventArgs e)
        {
            TrackMaximumDate = (DateTime) e.NewValue;
            SetZoomLimits();

            UpdateSelectionValues();
        }
        private void SelectionStartChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        private void SelectionEndChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Reached through the class binding for ScrollBar.LineUpCommand; only a
        /// DateRangeSelectionBar sender scrolls.
        /// </summary>
        private static void RangeLineUpHandler(object sender, ExecutedRoutedEventArgs e) {
            DateRangeSelectionBar source = sender as DateRangeSelectionBar;
            if (source == null) {
                return;
            }
            source.DoScrollRight();
        }

        /// <summary>
        /// Reached through the class binding for ScrollBar.LineDownCommand; scrolls the track
        /// earlier.
        /// </summary>
        private static void RangeLineDownHandler(object sender, ExecutedRoutedEventArgs e) {
            DateRangeSelectionBar source = sender as DateRangeSelectionBar;
            if (source == null) {
                return;
            }
            source.DoScrollLeft();
        }

        #region Implementation of drag handling

        /// <summary>
        /// True from the start of a lower-end drag until it completes.
        /// </summary>
        protected bool IsLowerRangeExtentDragCaptured { get; set; }

        protected bool IsUpperRangeExtentDragCaptured { get; set; }

        /// <summary>
        /// A drag on the thumb body moves the whole window with its size kept, converting the
        /// screen delta into selection units.
        /// </summary>
        protected void ThumbDragDelta(object source, DragDeltaEventArgs e) {
            if ((Track == null) || (Thumb == null)) {
                return;
            }
            MoveSelectionPreservingSize(e.Delta * ViewportUnitsPerScreenUnit);
        }

        /// <summary>
        /// A drag on one end changes only that end, so the window can grow or shrink, within the
        /// clamps of the setters.
        /// </summary>
        private void ThumbExtentDragDelta(object source, ExtentDragDeltaEventArgs e) {
            if (e.Extent.Equals(ThumbExtent.Lower)) {
                SelectionMinimum += e.Delta * ViewportUnitsPerScreenUnit;
            }
            else if (e.Extent.Equals(ThumbExtent.Upper)) {
                SelectionMaximum += e.Delta * ViewportUnitsPerScreenUnit;
            }
        }

        /// <summary>
        /// Records which end is being dragged; other extents are ignored.
        /// </summary>
        private void ThumbExtentDragStarted(object source, ExtentDragStartedEventArgs e) {
            if (e.Extent.Equals(ThumbExtent.Lower)) {
                IsLowerRangeExtentDragCaptured = true;
            }
            else if (e.Extent.Equals(ThumbExtent.Upper)) {
                IsUpperRangeExtentDragCaptured = true;
            }
        }

        /// <summary>
        /// Clears the flag set when that end's drag began.
        /// </summary>
        private void ThumbExtentDragCompleted(object source, ExtentDragCompletedEventArgs e) {
            if (e.Extent.Equals(ThumbExtent.Lower)) {
                IsLowerRangeExtentDragCaptured = false;
            }
            else if (e.Extent.Equals(ThumbExtent.Upper)) {
                IsUpperRangeExtentDragCaptured = false;
            }
        }

        #endregion

        #region Public routed events

        /// <summary>
        /// Bubbles, so a parent can listen for range changes from any number of these controls.
        /// </summary>
        public static readonly RoutedEvent DateRangeChangedEvent = EventManager.RegisterRoutedEvent(
            "DateRangeChanged", RoutingStrategy.Bubble, typeof(DateRangeChangedEventHandler), typeof(DateRangeSelectionBar)
            );

        public event DateRangeChangedEventHandler DateRangeChanged
        {
            add { AddHandler(DateRangeChangedEvent, value); }
            remove { RemoveHandler(DateRangeChangedEvent, value); }
        }

        #endregion

        #region RaiseDateRangeChangedEvent()

        /// <summary>
        /// Packs the new start and end into the event args and raises them from this control.
        /// </summary>
        private void RaiseDateRangeChangedEvent(DateTime newStart, DateTime newEnd)
        {
            DateRangeChangedEventArgs args = new DateRangeChangedEventArgs( newStart, newEnd );
            RaiseEvent(args);
        }
        #endregion

    }
}
