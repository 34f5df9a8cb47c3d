/*
 * Maps a date range onto a thumb on a fixed 1500-unit track and back again. A track window
 * (TrackMinimumDate to TrackMaximumDate) is chosen from a fixed ladder of zoom widths and kept
 * inside the data extent (MinimumDate to MaximumDate). The thumb's SelectionMinimum and
 * SelectionMaximum are positions in that window, and UpdateSelectionValues turns them into
 * SelectedStartDate and SelectedEndDate, rebuilds the display string and raises DateRangeChanged.
 * Dragging, scrolling and zooming each move either the thumb or the window and then run that
 * conversion. SetDataExtentLimits has to run first so the zoom ceiling and window exist, and
 * SetSelection then places the thumb for a given range, while the remaining buttons only raise
 * bubbling routed events for an ancestor to handle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels;

namespace ChartViewer.Components.CommonTimeAxis
{

    /// <summary>
    /// OnApplyTemplate looks up only PART_Track and PART_Thumb by name; the drag behaviour depends
    /// on both being present with the listed types.
    /// </summary>
    [System.Windows.TemplatePart(Name = "PART_Thumb", Type = typeof(RangeThumb))]
    [System.Windows.TemplatePart(Name = "PART_LineUpButton", Type = typeof(RepeatButton))]
    [System.Windows.TemplatePart(Name = "PART_LineDownButton", Type = typeof(RepeatButton))]
    [System.Windows.TemplatePart(Name = "PART_Track", Type = typeof(Canvas))]
    [System.Windows.TemplatePart(Name = "PART_RangeOverviewContainer", Type = typeof(ContentControl))]
    public class DateRangeSelectionBar : System.Windows.Controls.Control
    {
        #region DateRangeSelected Event

        /// <summary>
        /// Routed event raised when the selected date range changes.
        /// </summary>
        public static readonly RoutedEvent DateRangeChangedEvent =
            EventManager.RegisterRoutedEvent("DateRangeChanged",
                RoutingStrategy.Bubble, typeof(DateRangeChangedEventHandler),
                typeof(DateRangeSelectionBar));
        #endregion

        public static readonly DependencyProperty TzTypeLabelProperty = DependencyProperty.Register(
            "TzTypeLabel",
            typeof(string),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata("LOCAL", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// SetDataExtentLimits copies StartDateLocal and EndDateLocal into the track window, and
        /// SetZoomLimits takes their span in days to pick the first zoom step, so both should hold
        /// the intended range before that call.
        /// </summary>
        public static readonly DependencyProperty StartDateLocalProperty = DependencyProperty.Register(
            "StartDateLocal",
            typeof(DateTime),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(new DateTime(1980, 1, 1), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The DateTime.Now default is evaluated once, when the property is registered, so every
        /// instance shares that same default rather than the time it was created.
        /// </summary>
        public static readonly DependencyProperty EndDateLocalProperty = DependencyProperty.Register(
            "EndDateLocal",
            typeof(DateTime),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Changing DisplayUtc rebuilds FormattedRangeString at once through DisplayUtcChanged; it
        /// only changes how the selection is printed, never the stored dates.
        /// </summary>
        public static readonly DependencyProperty DisplayUtcProperty = DependencyProperty.Register(
            "DisplayUtc",
            typeof(bool),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender, DisplayUtcChanged));

        /// <summary>
        /// While this is true, SelectSpecificDateRangeCommand reports that it cannot execute.
        /// </summary>
        public static readonly DependencyProperty ClimatologyModeProperty = DependencyProperty.Register(
            "ClimatologyMode",
            typeof(bool),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ClimatologyIgnoreYearProperty = DependencyProperty.Register(
            "ClimatologyIgnoreYear",
            typeof(bool),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ClimatologyIgnoreMonthProperty = DependencyProperty.Register(
            "ClimatologyIgnoreMonth",
            typeof(bool),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ClimatologyStartMonthProperty = DependencyProperty.Register(
            "ClimatologyStartMonth",
            typeof(int),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ClimatologyEndMonthProperty = DependencyProperty.Register(
            "ClimatologyEndMonth",
            typeof(int),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(12, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ClimatologyStartDayProperty = DependencyProperty.Register(
            "ClimatologyStartDay",
            typeof(int),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ClimatologyEndDayProperty = DependencyProperty.Register(
            "ClimatologyEndDay",
            typeof(int),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(31, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// MinimumDate and MaximumDate bound every track window: SetCurrentZoom, both scroll
        /// methods and SetBestZoom clamp against them. SetDataExtentLimits is the method that sets
        /// both together.
        /// </summary>
        public static readonly DependencyProperty MinimumDateProperty = DependencyProperty.Register(
            "MinimumDate",
            typeof(DateTime),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(new DateTime(1985, 1, 1), FrameworkPropertyMetadataOptions.AffectsRender, null));

        /// <summary>
        /// Like the other date defaults, DateTime.UtcNow is read once at registration and shared by
        /// all instances.
        /// </summary>
        public static readonly DependencyProperty MaximumDateProperty = DependencyProperty.Register(
            "MaximumDate", typeof(DateTime), typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(DateTime.UtcNow,
                FrameworkPropertyMetadataOptions.AffectsRender, null));

        /// <summary>
        /// SelectedStartDate and SelectedEndDate have no change callback, so writing them,
        /// including through a two-way binding, does not move the thumb or raise an event;
        /// SetSelection is the way to place the thumb for a range. UpdateSelectionValues overwrites
        /// both whenever the thumb or window moves.
        /// </summary>
        public static readonly DependencyProperty SelectedStartDateProperty = DependencyProperty.Register(
            "SelectedStartDate", typeof(DateTime), typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(DateTime.UtcNow.AddDays(-1), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null));

        public static readonly DependencyProperty SelectedEndDateProperty = DependencyProperty.Register(
            "SelectedEndDate", typeof(DateTime), typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(DateTime.UtcNow, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null));

        /// <summary>
        /// TrackMinimumDate and TrackMaximumDate are the dates spread across the 1500 track units.
        /// Both defaults are the same date, so the window has zero length until SetDataExtentLimits
        /// or SetSelection sets a real one.
        /// </summary>
        public static readonly DependencyProperty TrackMinimumDateProperty = DependencyProperty.Register(
            "TrackMinimumDate", typeof(DateTime), typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(new DateTime(1985, 1, 1), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TrackMaximumDateProperty = DependencyProperty.Register(
            "TrackMaximumDate", typeof(DateTime), typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(new DateTime(1985, 1, 1), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Controls the zone suffix in the local display string; it has no change callback, so a
        /// new value shows only after the next UpdateFormattedStatus call.
        /// </summary>
        public static readonly DependencyProperty DisplayTimeZoneProperty = DependencyProperty.Register(
            "DisplayTimeZone",
            typeof(bool),
            typeof(DateRangeSelectionBar),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Formatted string showing the selected date range
        /// </summary>
        internal static readonly DependencyProperty FormattedRangeStringProperty = DependencyProperty.Register(
            "FormattedRangeString", typeof(string), typeof(DateRangeSelectionBar),
            new UIPropertyMetadata("No range selected."));

        /// <summary>
        /// Largest zoom index whose width the data extent allows, computed in SetZoomLimits and
        /// used by CanZoomOut as the outer limit. It is 0 until SetZoomLimits runs, so zooming out
        /// stays disabled before then.
        /// </summary>
        private int _currentMaxZoomIndex;

        #region Public Properties

        public string TzTypeLabel
        {
            get { return (string)GetValue(TzTypeLabelProperty); }
            set { SetValue(TzTypeLabelProperty, value); }
        }

        public DateTime StartDateLocal
        {
            get { return (DateTime)GetValue(StartDateLocalProperty); }
            set { SetValue(StartDateLocalProperty, value); }
        }

        public DateTime EndDateLocal
        {
            get { return (DateTime)GetValue(EndDateLocalProperty); }
            set { SetValue(EndDateLocalProperty, value); }
        }

        public bool DisplayUtc
        {
            get { return (bool)GetValue(DisplayUtcProperty); }
            set { SetValue(DisplayUtcProperty, value); }
        }

        /// <summary>
        /// Property-changed callback for DisplayUtc: rebuilds the display string so the shown zone
        /// switches without touching the selection or raising a range event.
        /// </summary>
        private static void DisplayUtcChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var x = dependencyObject as DateRangeSelectionBar;
            x?.UpdateFormattedStatus();
        }

        public bool ClimatologyMode
        {
            get { return (bool)GetValue(ClimatologyModeProperty); }
            set { SetValue(ClimatologyModeProperty, value); }
        }

        public bool ClimatologyIgnoreYear
        {
            get { return (bool)GetValue(ClimatologyIgnoreYearProperty); }
            set { SetValue(ClimatologyIgnoreYearProperty, value); }
        }

        public bool ClimatologyIgnoreMonth
        {
            get { return (bool)GetValue(ClimatologyIgnoreMonthProperty); }
            set { SetValue(ClimatologyIgnoreMonthProperty, value); }
        }

        public int ClimatologyStartMonth
        {
            get { return (int)GetValue(ClimatologyStartMonthProperty); }
            set { SetValue(ClimatologyStartMonthProperty, value); }
        }

        public int ClimatologyEndMonth
        {
            get { return (int)GetValue(ClimatologyEndMonthProperty); }
            set { SetValue(ClimatologyEndMonthProperty, value); }
        }

        public int ClimatologyStartDay
        {
            get { return (int)GetValue(ClimatologyStartDayProperty); }
            set { SetValue(ClimatologyStartDayProperty, value); }
        }

        public int ClimatologyEndDay
        {
            get { return (int)GetValue(ClimatologyEndDayProperty); }
            set { SetValue(ClimatologyEndDayProperty, value); }
        }

        /// <summary>
        /// Lower extent of full date range
        /// </summary>
        public DateTime MinimumDate
        {
            get { return (DateTime)GetValue(MinimumDateProperty); }
            set { SetValue(MinimumDateProperty, value); }
        }
        /// <summary>
        /// Upper extent of full date range
        /// </summary>
        public DateTime MaximumDate
        {
            get { return (DateTime)GetValue(MaximumDateProperty); }
            set { SetValue(MaximumDateProperty, value); }
        }
        /// <summary>
        /// Lower extent of selected date range
        /// </summary>
        public DateTime SelectedStartDate
        {
            get { return (DateTime)GetValue(SelectedStartDateProperty); }
            set { SetValue(SelectedStartDateProperty, value); }
        }
        /// <summary>
        /// Upper extent of selected date range
        /// </summary>
        public DateTime SelectedEndDate
        {
            get { return (DateTime)GetValue(SelectedEndDateProperty); }
            set { SetValue(SelectedEndDateProperty, value); }
        }

        public DateTime TrackMinimumDate
        {
            get { return (DateTime)GetValue(TrackMinimumDateProperty); }
            set { SetValue(TrackMinimumDateProperty, value); }
        }

        public DateTime TrackMaximumDate
        {
            get { return (DateTime)GetValue(TrackMaximumDateProperty); }
            set { SetValue(TrackMaximumDateProperty, value); }
        }

        public bool DisplayTimeZone
        {
            get { return (bool)GetValue(DisplayTimeZoneProperty); }
            set { SetValue(DisplayTimeZoneProperty, value); }
        }

        /// <summary>
        /// Formatted string showing the selected date range
        /// </summary>
        internal string FormattedRangeString
        {
            get { return (string) GetValue(FormattedRangeStringProperty); }
            set { SetValue(FormattedRangeStringProperty, value); }
        }

        #endregion

        #region OpenCalendars Command

        /// <summary>
        ///     Open calendars command and handlers.
        /// </summary>
        public static RoutedUICommand OpenCalendarsCommand { get; set; } = new RoutedUICommand(
            "OpenCalendarsCommand", "OpenCalendarsCommand",
            typeof(DateRangeSelectionBar));

        /// <summary>
        /// Shared CanExecute for the commands that are always available: open calendars, close
        /// selector and set default extent.
        /// </summary>
        private void EnableComponents(object sender, CanExecuteRoutedEventArgs e)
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
        /// Opens a modal date dialog seeded with the data extent and the current selection, and
        /// copies the chosen dates back only when the dialog reports OK. The thumb and track window
        /// are not recomputed here and no range event is raised, because the selected-date
        /// properties have no change callback.
        /// </summary>
        private void DoOpenCalendars()
        {
            var dRsVm = new DateRangeSelectorViewModel
            {
                MinDate = MinimumDate,
                MaxDate = MaximumDate,
                StartDate = SelectedStartDate,
                EndDate = SelectedEndDate
            };

            var pickerDlg = new DateSelectDlg(dRsVm);

            var result = pickerDlg.ShowDialog();
            // GetValueOrDefault turns a null dialog result into false, so closing the dialog
            // without a choice is treated the same as Cancel and leaves everything unchanged.
            if (!result.GetValueOrDefault())
                return;

            // A date the view model leaves null becomes DateTime.MinValue through
            // GetValueOrDefault.
            SelectedStartDate = dRsVm.StartDate.GetValueOrDefault();
            SelectedEndDate = dRsVm.EndDate.GetValueOrDefault();
        }

        #endregion

        #region CloseSelector Command

        /// <summary>
        ///     CloseSelector command and handlers.
        /// </summary>
        public static RoutedUICommand CloseSelectorCommand { get; set; } = new RoutedUICommand(
            "CloseSelectorCommand", "CloseSelectorCommand",
            typeof(DateRangeSelectionBar));
        private void ExecCloseSelectorCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DoCloseSelector();
            e.Handled = true;
        }

        /// <summary>
        /// Changes no state itself; it only raises the bubbling CloseSelector event, so whatever
        /// closing happens is done by a handler further up the tree.
        /// </summary>
        private void DoCloseSelector()
        {
            RaiseCloseSelectorEvent();
        }

        /// <summary>
        ///     Event raised when the selector is to be closed.
        /// </summary>
        public static readonly RoutedEvent CloseSelectorEvent =
            EventManager.RegisterRoutedEvent("CloseSelector", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(DateRangeSelectionBar));
        /// <summary>
        ///     Occurs when the selector is to be closed
        /// </summary>
        public event RoutedEventHandler CloseSelector
        {
            add => AddHandler(CloseSelectorEvent, value);
            remove => RemoveHandler(CloseSelectorEvent, value);
        }

        private void RaiseCloseSelectorEvent()
        {
            var newEventArgs = new RoutedEventArgs(CloseSelectorEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion


        #region SetDefaultExtent Command

        /// <summary>
        ///     SetDefaultExtent command and handlers.
        /// </summary>
        public static RoutedUICommand SetDefaultExtentCommand { get; set; } = new RoutedUICommand(
            "SetDefaultExtentCommand", "SetDefaultExtentCommand",
            typeof(DateRangeSelectionBar));

        private void ExecSetDefaultExtentCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DoSetDefaultExtent();
            e.Handled = true;
        }

        /// <summary>
        /// Computes no range itself; it only raises the bubbling SetDefaultExtent event, and the
        /// window and selection change only if a handler sets them.
        /// </summary>
        private void DoSetDefaultExtent()
        {
            RaiseSetDefaultExtentEvent();
        }

        /// <summary>
        ///     Event raised when the default extent is requested.
        /// </summary>
        public static readonly RoutedEvent SetDefaultExtentEvent =
            EventManager.RegisterRoutedEvent("SetDefaultExtent", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(DateRangeSelectionBar));
        /// <summary>
        ///     Occurs when the default extent is requested
        /// </summary>
        public event RoutedEventHandler SetDefaultExtent
        {
            add => AddHandler(SetDefaultExtentEvent, value);
            remove => RemoveHandler(SetDefaultExtentEvent, value);
        }

        private void RaiseSetDefaultExtentEvent()
        {
            var newEventArgs = new RoutedEventArgs(SetDefaultExtentEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion

        #region ToggleTimeZone Command

        /// <summary>
        ///     ToggleTimeZone command and handlers.
        /// </summary>
        public static RoutedUICommand ToggleTzCommand { get; set; } = new RoutedUICommand(
            "ToggleTzCommand", "ToggleTzCommand",
            typeof(DateRangeSelectionBar));

        private void EnableToggleTzCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void ExecToggleTzCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DoToggleTz();
            e.Handled = true;
        }

        /// <summary>
        /// Does not flip DisplayUtc; it only raises ToggleTz, so DisplayUtc and the display string
        /// change only when some handler sets DisplayUtc, for example through its two-way binding.
        /// </summary>
        private void DoToggleTz()
        {
            RaiseToggleTzEvent();
        }

        /// <summary>
        ///     Event raised when the time zone display is toggled.
        /// </summary>
        public static readonly RoutedEvent ToggleTzEvent =
            EventManager.RegisterRoutedEvent("ToggleTz", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(DateRangeSelectionBar));
        /// <summary>
        ///     Occurs when the time zone display is toggled
        /// </summary>
        public event RoutedEventHandler ToggleTz
        {
            add => AddHandler(ToggleTzEvent, value);
            remove => RemoveHandler(ToggleTzEvent, value);
        }

        private void RaiseToggleTzEvent()
        {
            var newEventArgs = new RoutedEventArgs(ToggleTzEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion

        #region SelectSpecificDateRange Command

        /// <summary>
        ///     Select specific date range command and handlers.
        /// </summary>
        public static RoutedUICommand SelectSpecificDateRangeCommand { get; set; } = new RoutedUICommand(
            "SelectSpecificDateRangeCommand", "SelectSpecificDateRangeCommand",
            typeof(DateRangeSelectionBar));

        /// <summary>
        /// WPF re-queries CanExecute on input, so controls bound to this command disable themselves
        /// while ClimatologyMode is true.
        /// </summary>
        private void EnableSelectSpecificDateRangeCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ClimatologyMode == false;
            e.Handled = true;
        }

        private void ExecSelectSpecificDateRangeCmd(object sender, ExecutedRoutedEventArgs e)
        {
            DoSelectSpecificDateRange();
            e.Handled = true;
        }

        private void DoSelectSpecificDateRange()
        {
            RaiseSelectSpecificDateRangeEvent();
        }

        /// <summary>
        ///     Event raised when a specific date range selection is requested.
        /// </summary>
        public static readonly RoutedEvent SelectSpecificDateRangeEvent =
            EventManager.RegisterRoutedEvent("SelectSpecificDateRange", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(DateRangeSelectionBar));

        /// <summary>
        ///     Occurs when a specific date range selection is requested
        /// </summary>
        public event RoutedEventHandler SelectSpecificDateRange
        {
            add => AddHandler(SelectSpecificDateRangeEvent, value);
            remove => RemoveHandler(SelectSpecificDateRangeEvent, value);
        }

        private void RaiseSelectSpecificDateRangeEvent()
        {
            var newEventArgs = new RoutedEventArgs(SelectSpecificDateRangeEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion

        #region The Range Selector component
        public static readonly DependencyProperty LineButtonWidthProperty =
             DependencyProperty.Register("LineButtonWidth", typeof(double), typeof(DateRangeSelectionBar),
             new PropertyMetadata(16.0));

        public static readonly DependencyProperty LineIncrementProperty =
             DependencyProperty.Register("LineIncrement", typeof(double), typeof(DateRangeSelectionBar),
             new PropertyMetadata(1.0));

        public static readonly DependencyProperty MinimumSelectionSizeProperty =
             DependencyProperty.Register("MinimumSelectionSize", typeof(double), typeof(DateRangeSelectionBar),
             new PropertyMetadata(10.0));

        public static readonly DependencyProperty MaximumSelectionSizeProperty =
             DependencyProperty.Register("MaximumSelectionSize", typeof(double), typeof(DateRangeSelectionBar),
             new PropertyMetadata(40.0));

        public static readonly DependencyProperty MinimumProperty =
             DependencyProperty.Register("Minimum", typeof(double), typeof(DateRangeSelectionBar),
             new PropertyMetadata(0.0, OnSelectionChanged));



        public static readonly DependencyProperty MaximumProperty =
              DependencyProperty.Register("Maximum", typeof(double),
              typeof(DateRangeSelectionBar), new PropertyMetadata(100.0, OnSelectionChanged));


        public static readonly DependencyProperty SelectionMinimumProperty =
              DependencyProperty.Register("SelectionMinimum", typeof(double), typeof(DateRangeSelectionBar),
              new PropertyMetadata(0.0, OnSelectionChanged));

        public static readonly DependencyProperty SelectionMaximumProperty =
              DependencyProperty.Register("SelectionMaximum", typeof(double),
              typeof(DateRangeSelectionBar), new PropertyMetadata(20.0, OnSelectionChanged));

        public static readonly DependencyProperty RangeOverviewProperty =
              DependencyProperty.Register("RangeOverview", typeof(UIElement), typeof(DateRangeSelectionBar),
              new PropertyMetadata(null));


        public static readonly DependencyProperty ThumbOffsetProperty =
              DependencyProperty.Register("ThumbOffset", typeof(double),
              typeof(DateRangeSelectionBar), new PropertyMetadata(10.0));

        public static readonly DependencyProperty ThumbWidthProperty =
              DependencyProperty.Register("ThumbWidth", typeof(double),
              typeof(DateRangeSelectionBar), new PropertyMetadata(30.0));

        public static readonly DependencyProperty ThumbOffsetRightProperty =
              DependencyProperty.Register("ThumbOffsetRight", typeof(double),
              typeof(DateRangeSelectionBar), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ThumbRightSpareWidthProperty =
              DependencyProperty.Register("ThumbRightSpareWidth", typeof(double),
              typeof(DateRangeSelectionBar), new PropertyMetadata(0.0));

        static DateRangeSelectionBar()
        {
            // override the default style key so the control's own style is used
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateRangeSelectionBar),
                new FrameworkPropertyMetadata(typeof(DateRangeSelectionBar)));

            // add the line up and line down handlers 
            var lineUpBinding = new CommandBinding { Command = ScrollBar.LineUpCommand };
            lineUpBinding.Executed += RangeLineUpHandler;

            CommandManager.RegisterClassCommandBinding(typeof(DateRangeSelectionBar), lineUpBinding);

            var lineDownBinding = new CommandBinding { Command = ScrollBar.LineDownCommand };
            lineDownBinding.Executed += RangeLineDownHandler;

            CommandManager.RegisterClassCommandBinding(typeof(DateRangeSelectionBar), lineDownBinding);
        }

        public double LineButtonWidth
        {
            get { return (double)GetValue(LineButtonWidthProperty); }
            set { SetValue(LineButtonWidthProperty, value); }
        }

        public double LineIncrement
        {
            get { return (double)GetValue(LineIncrementProperty); }
            set { SetValue(LineIncrementProperty, value); }
        }


        public double MinimumSelectionSize
        {
            get { return (double)GetValue(MinimumSelectionSizeProperty); }
            set { SetValue(MinimumSelectionSizeProperty, value); }
        }

        public double MaximumSelectionSize
        {
            get { return (double)GetValue(MaximumSelectionSizeProperty); }
            set { SetValue(MaximumSelectionSizeProperty, value); }
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>
        /// The CLR setter does the clamping and the date update; WPF bindings and direct SetValue
        /// calls go straight to the dependency property and skip both, leaving only the UpdateThumb
        /// callback.
        /// </summary>
        public double SelectionMinimum
        {
            get => (double)GetValue(SelectionMinimumProperty);
            set
            {
                var newValue = value;
                // First keeps the lower end at least MinimumSelectionSize below the upper end.
                // Example: upper end 500, size 30, requested 490 gives 470.
                if (value >= SelectionMaximum - MinimumSelectionSize)
                {
                    newValue = SelectionMaximum - MinimumSelectionSize;
                }

                // Then keeps the value inside Minimum..Maximum; this runs second, so at the track
                // edges the range limit wins over the size rule.
                if (newValue <= Minimum)
                {
                    newValue = Minimum;
                }
                else if (newValue >= Maximum)
                {
                    newValue = Maximum;
                }

                SetValue(SelectionMinimumProperty, newValue);

                UpdateSelectionValues();
            }
        }

        /// <summary>
        /// Mirror of SelectionMinimum: the upper end is pushed to at least MinimumSelectionSize
        /// above the lower end, then clamped into Minimum..Maximum. Example: lower end 100, size
        /// 30, requested 110 gives 130; requested 1600 with Maximum 1500 gives 1500.
        /// </summary>
        public double SelectionMaximum
        {
            get => (double)GetValue(SelectionMaximumProperty);
            set
            {
                var newValue = value;
                if (value <= SelectionMinimum + MinimumSelectionSize)
                    newValue = SelectionMinimum + MinimumSelectionSize;

                if (newValue <= Minimum)
                    newValue = Minimum;
                else if (newValue >= Maximum)
                    newValue = Maximum;

                // SetValue triggers UpdateThumb through OnSelectionChanged only when the stored
                // value actually changes, while UpdateSelectionValues runs on every assignment and
                // so raises DateRangeChanged every time.
                SetValue(SelectionMaximumProperty, newValue);
                UpdateSelectionValues();
            }
        }

        /// <summary>
        /// Gets or sets an object that displays an overview of the range that the DateRangeSelector represents in its track.
        /// </summary>
        public UIElement RangeOverview
        {
            get { return (UIElement)GetValue(RangeOverviewProperty); }
            set { SetValue(RangeOverviewProperty, value); }
        }

        public double ThumbOffset
        {
            get { return (double)GetValue(ThumbOffsetProperty); }
            set { SetValue(ThumbOffsetProperty, value); }
        }

        public double ThumbWidth
        {
            get { return (double)GetValue(ThumbWidthProperty); }
            set { SetValue(ThumbWidthProperty, value); }
        }

        public double ThumbOffsetRight
        {
            get { return (double)GetValue(ThumbOffsetRightProperty); }
            set { SetValue(ThumbOffsetRightProperty, value); }
        }

        public double ThumbRightSpareWidth
        {
            get { return (double)GetValue(ThumbRightSpareWidthProperty); }
            set { SetValue(ThumbRightSpareWidthProperty, value); }
        }
        /// <summary>
        /// Track and Thumb stay null until OnApplyTemplate finds both parts; while Track is null
        /// the pixel conversions return 0 and thumb dragging is ignored.
        /// </summary>
        protected Canvas Track { get; set; }
        protected RangeThumb Thumb { get; set; }

        /// <summary>
        /// Shared callback for Minimum, Maximum, SelectionMinimum and SelectionMaximum: recomputes
        /// only the pixel layout, never the dates.
        /// </summary>
        private static void OnSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DateRangeSelectionBar rangeBar)
            {
                rangeBar.UpdateThumb();
            }
        }

        /// <summary>
        /// Sets up the 0..1500 unit track and the instance bindings for the commands not bound at
        /// class level. Assigning Maximum here fires UpdateThumb while Track is still null, so all
        /// pixel values start at 0. MinimumSelectionSize of 30 units is 0.6 days on a 30-day
        /// window.
        /// </summary>
        public DateRangeSelectionBar()
        {
            Track = null;
            Thumb = null;

            IsUpperRangeExtentDragCaptured = false;
            IsLowerRangeExtentDragCaptured = false;

            Maximum = 1500;
            Minimum = 0;
            MaximumSelectionSize = 1000;
            MinimumSelectionSize = 30;

            // Pixel positions depend on Track.ActualWidth, so a resize recomputes them while track
            // units and dates stay the same.
            SizeChanged += OnSizeChanged;

            // Range Selector
            CommandBindings.Add(new CommandBinding(OpenCalendarsCommand, ExecOpenCalendarsCommand, EnableComponents));
            // The zoom commands have their own CanExecute so their buttons disable at either end
            // of the zoom ladder.
            CommandBindings.Add(new CommandBinding(ZoomInCommand, ExecZoomIn, EnableZoomIn));
            CommandBindings.Add(new CommandBinding(ZoomOutCommand, ExecZoomOut, EnableZoomOut));
            CommandBindings.Add(new CommandBinding(CloseSelectorCommand, ExecCloseSelectorCommand, EnableComponents));
            CommandBindings.Add(new CommandBinding(SetDefaultExtentCommand, ExecSetDefaultExtentCommand, EnableComponents));
            CommandBindings.Add(new CommandBinding(ToggleTzCommand, ExecToggleTzCommand, EnableToggleTzCommand));
            CommandBindings.Add(new CommandBinding(SelectSpecificDateRangeCommand, ExecSelectSpecificDateRangeCmd, EnableSelectSpecificDateRangeCmd));

        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateThumb();
        }

        /// <summary>
        /// Fetches the track and thumb and wires the drag handlers. The as-casts give null for a
        /// missing part or a part of the wrong type, and then the method returns without wiring,
        /// leaving dragging inert while the commands still work.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Track = GetTemplateChild("PART_Track") as Canvas;
            Thumb = GetTemplateChild("PART_Thumb") as RangeThumb;

            // make sure required components are present 
            if (Track == null || Thumb == null)
                return;

            // hook the drag to the selection bar 
            Thumb.DragDelta += ThumbDragDelta;

            Thumb.ExtentDragStarted += ThumbExtentDragStarted;
            Thumb.ExtentDragDelta += ThumbExtentDragDelta;
            Thumb.ExtentDragCompleted += ThumbExtentDragCompleted;
            Thumb.LostMouseCapture += Thumb_LostMouseCapture;
        }

        /// <summary>
        /// Mouse capture is released when a drag ends, so DateSelectionChanged reports the final
        /// selection once per drag, while DateRangeChanged fires on every intermediate step.
        /// </summary>
        private void Thumb_LostMouseCapture(object sender, MouseEventArgs e)
        {
            RaiseDateSelectionChangedEvent();
        }

        /// <summary>
        ///     Event raised when the date selection changes.
        /// </summary>
        public static readonly RoutedEvent DateSelectionChangedEvent =
            EventManager.RegisterRoutedEvent("DateSelectionChanged", RoutingStrategy.Bubble,
                typeof(DateSelectionChangedEventHandler), typeof(DateRangeSelectionBar));
        /// <summary>
        ///     Occurs when selection changes
        /// </summary>
        public event DateSelectionChangedEventHandler DateSelectionChanged
        {
            add => AddHandler(DateSelectionChangedEvent, value);
            remove => RemoveHandler(DateSelectionChangedEvent, value);
        }

        /// <summary>
        /// Carries the current SelectedStartDate and SelectedEndDate; in this class it is raised
        /// after each scroll and when the thumb loses capture, not after zoom or dialog changes.
        /// </summary>
        private void RaiseDateSelectionChangedEvent()
        {
            var newEventArgs = new DateSelectionChangedEventArgs(SelectedStartDate, SelectedEndDate);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Shifts both ends by the same number of track units, trimming delta so the leading edge
        /// stops exactly at Minimum or Maximum. Example: selection 100..200, delta -150, Minimum 0,
        /// so realDelta becomes -100 and the selection ends at 0..100 with its 100-unit span
        /// intact.
        /// </summary>
        public void MoveSelectionPreservingSize(double delta)
        {
            // A zero delta returns before any assignment, so no date update or DateRangeChanged
            // event happens.
            if (delta.Equals(0))
                return;

            var minimum = SelectionMinimum;
            var maximum = SelectionMaximum;
            var realDelta = delta;

            // Moving left, the lower end moves first. If the upper end moved first it would be
            // clamped against the old lower end plus MinimumSelectionSize and the span would
            // shrink; moving right, the upper end goes first for the same reason.
            if (delta < 0)
            {
                if (minimum + delta <= Minimum)
                    realDelta = -(minimum - Minimum);
                SelectionMinimum += realDelta;
                SelectionMaximum += realDelta;
                return;
            }

            // Trims the shift so the upper end lands on Maximum. Example: upper end 1450, delta
            // 100, Maximum 1500 gives realDelta 50.
            if (maximum + delta >= Maximum)
                realDelta = (Maximum - maximum);
            SelectionMaximum += realDelta;
            SelectionMinimum += realDelta;
        }

        /// <summary>
        /// Screen units X per one viewport unit - size of the bar in screen 
        /// </summary>
        protected double ScreenUnitsPerViewportUnits
        {
            // Pixels per track unit: a 750-pixel track over 1500 units gives 0.5. Returns 0 before
            // the template is applied, which places every pixel value at 0.
            get
            {
                if (Track == null)
                    return 0;
                return Track.ActualWidth / (Maximum - Minimum);
            }
        }

        protected double ViewportUnitsPerScreenUnit
        {
            // Inverse of ScreenUnitsPerViewportUnits: 2 track units per pixel on a 750-pixel
            // track. The drag handlers use it to turn pixel deltas into track units.
            get
            {
                if (Track == null)
                    return 0;
                return (Maximum - Minimum) / Track.ActualWidth;
            }
        }

        /// <summary>
        /// Converts the selection's track units into pixel values for the template to bind to; any
        /// hand-set value is overwritten on the next call. Example at 0.5 pixels per unit with
        /// selection 300..600: offset 150, width 150, right edge 300.
        /// </summary>
        protected void UpdateThumb()
        {
            var newThumbOffset = ScreenUnitsPerViewportUnits * SelectionMinimum;
            var newThumbWidth = ScreenUnitsPerViewportUnits * (SelectionMaximum - SelectionMinimum);
            ThumbOffset = newThumbOffset;
            ThumbWidth = newThumbWidth;
            ThumbOffsetRight = ThumbOffset + ThumbWidth;
            // Pixels from the thumb's right edge to the track end; with Minimum 0, Maximum times
            // the scale is the track width, so the example above gives 750 - 300 = 450.
            ThumbRightSpareWidth = ScreenUnitsPerViewportUnits * Maximum - ThumbOffsetRight;
        }
        #endregion

        #region Zoom

        #region ZoomIn

        /// <summary>
        ///     Zoom in command and handlers.
        /// </summary>
        public static RoutedUICommand ZoomInCommand { get; set; } = new RoutedUICommand(
            "ZoomInCommand", "ZoomInCommand",
            typeof(DateRangeSelectionBar));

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
        #endregion

        #region ZoomOut

        /// <summary>
        ///     Zoom out command and handlers.
        /// </summary>
        public static RoutedUICommand ZoomOutCommand { get; set; } = new RoutedUICommand(
            "ZoomOutCommand", "ZoomOutCommand",
            typeof(DateRangeSelectionBar));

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
        /// Zoom ladder: window width in days for each zoom index, narrowest first.
        /// </summary>
        readonly double[] _zoomWidths = { 1, 2, 4, 7, 14, 30, 90, 180, 380 };
        /// <summary>
        /// Starts at index 2, a 4-day window.
        /// </summary>
        private int _currentZoomIndex = 2;
        /// <summary>
        /// Last valid index of _zoomWidths; the zoom loops scan up to and including it.
        /// </summary>
        private int _sysMaxZoomIndex = 8;

        /// <summary>
        /// Sets the data extent. Zoom constraints are calculated and zoom setting is applied.
        /// </summary>
        /// <param name="minDataLimit">Start date of data extent</param>
        /// <param name="maxDataLimit">End date of data extent</param>
        public void SetDataExtentLimits(DateTime minDataLimit, DateTime maxDataLimit)
        {
            // The order of steps matters: the extent must be set before SetZoomLimits reads it,
            // and TrackMaximumDate must hold EndDateLocal because SetCurrentZoom anchors the new
            // window on it.
            MinimumDate = minDataLimit;
            MaximumDate = maxDataLimit;

            TrackMaximumDate = EndDateLocal; // Local or default times are both fine for internal use.
            TrackMinimumDate = StartDateLocal;
            SetZoomLimits();
        }

        public void SetSelection(DateTime start, DateTime end)
        {
            UpdateThumbExtentFromRangeVals(start, end);
        }

        /// <summary>
        /// Picks a starting zoom from the StartDateLocal..EndDateLocal span and the zoom ceiling
        /// from the full data extent, then builds the window for that starting zoom.
        /// </summary>
        private void SetZoomLimits()
        {
            int initZoom = 0;
            double days = EndDateLocal.Subtract(StartDateLocal).TotalDays;
            // Assumes zoom range calculation previous to be OK i.e. number of days in initial range

            for (int i = 0; i <= _sysMaxZoomIndex; i++) // No range can be smaller than 1 point or 1 day
            {
                if (_zoomWidths[i] > days)
                {
                    initZoom = i;
                    break;
                }
            }
            // Ceiling from the data extent: the first width larger than the extent, or the last
            // index if none is. Example: a 100-day extent stops at index 7 (180 days); a 500-day
            // extent leaves it at 8.
            days = MaximumDate.Subtract(MinimumDate).TotalDays;
            {
                for (int m = 0; m <= _sysMaxZoomIndex; m++)
                {
                    _currentMaxZoomIndex = m;
                    if (_zoomWidths[m] > days)
                    {
                        break;
                    }
                }
            }
            // Steps one rung wider so the range does not fill the whole track. Example: a 10-day
            // span first exceeds width 14 at index 4, and stepping up gives index 5, a 30-day
            // window.
            if (initZoom < _currentMaxZoomIndex)
            {
                // range extension: one extra zoom out step
                initZoom++;
            }
            _currentZoomIndex = initZoom;
            SetCurrentZoom(initZoom);
        }

        /// <summary>
        /// Builds a window of the zoom width ending at the current TrackMaximumDate; here startDate
        /// holds the later bound and endDate the earlier one. UpdateSelectionValues then reads the
        /// unchanged thumb units against the new window, so the selected dates move with it.
        /// </summary>
        private void SetCurrentZoom(int zoomIndex)
        {
            var startDate = TrackMaximumDate;
            var endDate = TrackMaximumDate.AddDays(-_zoomWidths[zoomIndex]);
            // If the window would begin before MinimumDate it is pinned to begin there and run one
            // width forward, capped at MaximumDate. Example: width 30 and a track end 10 days
            // after MinimumDate gives MinimumDate..MinimumDate plus 30 days.
            if (endDate < MinimumDate)
            {
                endDate = MinimumDate;
                startDate = endDate.AddDays(_zoomWidths[zoomIndex]);
                if (startDate > MaximumDate)
                {
                    startDate = MaximumDate;
                }
            }

            TrackMinimumDate = endDate;
            TrackMaximumDate = startDate;
            UpdateSelectionValues();
        }

        private bool CanZoomOut()
        {
            if (_currentZoomIndex < _currentMaxZoomIndex)
            {
                return true;
            }
            return false;
        }

        private bool CanZoomIn()
        {
            if (_currentZoomIndex > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Steps one rung narrower, relying on CanZoomIn to keep the index above 0 because the
        /// array index is not checked here. The selected dates are kept before SetCurrentZoom
        /// rewrites them, and SetThumbExtentFromDateRange then maps them back onto the thumb,
        /// clipped to the window.
        /// </summary>
        private void DoZoomIn()
        {
            var start = SelectedStartDate;
            var end = SelectedEndDate;
            _currentZoomIndex--;
            SetCurrentZoom(_currentZoomIndex);
            SetThumbExtentFromDateRange(start, end);
        }

        /// <summary>
        /// Steps one rung wider, relying on CanZoomOut to stop at the ceiling, then re-places the
        /// thumb in the same way as DoZoomIn.
        /// </summary>
        private void DoZoomOut()
        {
            var start = SelectedStartDate;
            var end = SelectedEndDate;
            _currentZoomIndex++;
            SetCurrentZoom(_currentZoomIndex);
            SetThumbExtentFromDateRange(start, end);
        }
        #endregion

        #region Scroll
        /// <summary>
        /// Slides the window later by 80% of the current zoom width, leaving a 20% overlap: at 7
        /// days it moves 5.6 days. The thumb units stay put, so UpdateSelectionValues moves the
        /// selected dates along with the window, and DateSelectionChanged then reports the result.
        /// </summary>
        private void DoScrollRight()
        {
            var moveAmount = 0.8 * _zoomWidths[_currentZoomIndex];

            var scrollRightBegin = TrackMinimumDate.AddDays(moveAmount);
            var scrollRightEnd = TrackMaximumDate.AddDays(moveAmount);

            // Near the end of the data the window is pinned to end at MaximumDate, with exactly
            // one zoom width before it.
            if (scrollRightEnd > MaximumDate)
            {
                scrollRightEnd = MaximumDate;
                scrollRightBegin = scrollRightEnd.AddDays(-_zoomWidths[_currentZoomIndex]);
            }

            TrackMinimumDate = scrollRightBegin;
            TrackMaximumDate = scrollRightEnd;
            UpdateSelectionValues();
            RaiseDateSelectionChangedEvent();
        }

        /// <summary>
        /// Mirror of DoScrollRight toward earlier dates: at 30 days the window moves back 24 days,
        /// and near the start it is pinned to begin at MinimumDate with one zoom width after it.
        /// </summary>
        private void DoScrollLeft()
        {
            const double proportion = 0.8;
            var scrollLeftBegin = TrackMinimumDate.AddDays(-1 * proportion * _zoomWidths[_currentZoomIndex]);
            var scrollLeftEnd = TrackMaximumDate.AddDays(-1 * proportion * _zoomWidths[_currentZoomIndex]);
            if (scrollLeftBegin < MinimumDate)
            {
                scrollLeftBegin = MinimumDate;
                scrollLeftEnd = scrollLeftBegin.AddDays(_zoomWidths[_currentZoomIndex]);
            }

            TrackMinimumDate = scrollLeftBegin;
            TrackMaximumDate = scrollLeftEnd;
            UpdateSelectionValues();
            RaiseDateSelectionChangedEvent();
        }

        #endregion

        #region Date Range Selector
        /// <summary>
        /// Chooses the zoom rung for a selection: the first width larger than the selection, plus
        /// one rung while below the ceiling. Example: a 3-day selection picks 4 days at index 2,
        /// then 7 days at index 3. It also stores that index in _currentZoomIndex so the zoom
        /// commands continue from it.
        /// </summary>
        private void SetBestZoom(DateTime endDate, double selectionWidthDays)
        {
            int intDays = 0;
            for (int i = 0; i <= _sysMaxZoomIndex; i++)
            {
                if (_zoomWidths[i] > selectionWidthDays)
                {
                    intDays = i;
                    break;
                }
            }
            if (intDays < _currentMaxZoomIndex)
            {
                intDays++;
            }
            _currentZoomIndex = intDays;

            // Show one of the set zoom widths - usually a larger range than the
            // current selection
            DateTime tmpDateTooLater = endDate;
            // The window's right edge is the selection end, capped at MaximumDate.
            if (tmpDateTooLater > MaximumDate)
            {
                tmpDateTooLater = MaximumDate; // pull in too much range
            }
            DateTime tmpDateTooEarly = tmpDateTooLater.AddDays
                           (-_zoomWidths[_currentZoomIndex]);
            // The left edge is one zoom width earlier but cut at MinimumDate, so near the start of
            // the data the window can be shorter than the rung.
            if (tmpDateTooEarly < MinimumDate)
            {
                tmpDateTooEarly = MinimumDate; // too much earlier range
            }
            TrackMinimumDate = tmpDateTooEarly;
            TrackMaximumDate = tmpDateTooLater;
        }

        /// <summary>
        /// The zoom is fixed before the thumb is placed because thumb units are relative to the
        /// window that SetBestZoom builds.
        /// </summary>
        private void UpdateThumbExtentFromRangeVals(DateTime start, DateTime end)
        {
            double intDayCount = end.Subtract(start).TotalDays;
            // this is critical as the selection width determines the 
            // zoom to be displayed
            SetBestZoom(end, intDayCount);
            SetThumbExtentFromDateRange(start, end);
        }

        /// <summary>
        /// Converts dates into track units: ticks from the window start divided by the ticks of one
        /// unit, after clipping both dates into the window. Example: on a 30-day window one unit is
        /// 28.8 minutes, an end on the window end maps to 1500, and a start 10 days earlier maps to
        /// 1000.
        /// </summary>
        private void SetThumbExtentFromDateRange(DateTime start, DateTime end)
        {
            long longCalcStart = start.Ticks;
            long longCalcEnd = end.Ticks;
            long longTrackDuration = TrackMaximumDate.Subtract(TrackMinimumDate).Ticks;

            long longDateTooEarlyTicks = TrackMinimumDate.Ticks;
            long longDateTooLateTicks = TrackMaximumDate.Ticks;
            // Integer division: remainder ticks are dropped and the results are whole units. The
            // window must span at least 1500 ticks so this factor is nonzero.
            long longTickFactor = longTrackDuration / 1500;

            // First ensure the range is inside the moving window called by the
            // range selector, to avoid range exceptions when calculating the 
            // selection values.
            if (longCalcStart < longDateTooEarlyTicks)
            {
                longCalcStart = longDateTooEarlyTicks;
            }

            if (longCalcEnd > longDateTooLateTicks)
            {
                longCalcEnd = longDateTooLateTicks;
            }

            // The valid range has been ensured. Now the thumb range selector
            // values can be calculated and set.
            // First the right (later) one
            var selectionMaximum = (longCalcEnd - longDateTooEarlyTicks) / longTickFactor;
            // The upper end is set first so the lower end, set next, is clamped against the new
            // upper end rather than the old one. Each assignment runs UpdateSelectionValues, so
            // DateRangeChanged fires twice, the first time paired with the old lower end.
            SelectionMaximum = selectionMaximum;

            // then the left (earlier) value of the thumb extent
            selectionMaximum = (longCalcStart - longDateTooEarlyTicks) / longTickFactor;
            SelectionMinimum = selectionMaximum;

        }

        /// <summary>
        /// Inverse of SetThumbExtentFromDateRange: each date is the window start plus unit ticks
        /// times thumb units. Scrolling, zooming and every thumb move end here, and it always
        /// raises DateRangeChanged, even when the dates came out the same.
        /// </summary>
        private void UpdateSelectionValues()
        {
            long longTrackDuration = TrackMaximumDate.Subtract(TrackMinimumDate).Ticks;
            long longDateTooEarlyTicks = TrackMinimumDate.Ticks;
            // The long casts drop fractional units. Example: on a 30-day window SelectionMinimum
            // 750.6 is read as 750 and gives the window start plus 15 days; the new DateTime
            // values have Kind Unspecified.
            long longTickFactor = longTrackDuration / 1500;
            long longSelectionStartDateTicks =
                (longTickFactor * (long)SelectionMinimum) + longDateTooEarlyTicks;
            long longSelectionEndDateTicks =
                (longTickFactor * (long)SelectionMaximum) + longDateTooEarlyTicks;
            var newSelectedStartDate = new DateTime(longSelectionStartDateTicks);
            var newSelectedEndDate = new DateTime(longSelectionEndDateTicks);

            SelectedStartDate = newSelectedStartDate;
            SelectedEndDate = newSelectedEndDate;

            // The display string is rebuilt before the event so handlers that read
            // FormattedRangeString see the new range.
            UpdateFormattedStatus();
            RaiseDateRangeChangedEvent(SelectedStartDate, SelectedEndDate);
        }

        /// <summary>
        /// In UTC mode both dates go through ToUniversalTime, which treats the Unspecified dates
        /// from UpdateSelectionValues as local time, and the Z in the pattern is printed literally.
        /// </summary>
        private void UpdateFormattedStatus()
        {
            var startDate = SelectedStartDate;
            var endDate = SelectedEndDate;
            string formattedString;

            if (DisplayUtc)
            {
                formattedString = startDate.ToUniversalTime().ToString("dd-MMM-yy HH:mmZ") + " - " +
                                  endDate.ToUniversalTime().ToString("dd-MMM-yy HH:mmZ");
            }
            else
            {
                // Each date gets its own suffix, so a range that crosses a daylight-saving change
                // shows a different suffix on each end.
                formattedString = startDate.ToString("dd-MMM-yy HH:mm") + GetFormattedTimezone(startDate) + " - " +
                                  endDate.ToString("dd-MMM-yy HH:mm") + GetFormattedTimezone(endDate);
            }
            FormattedRangeString = formattedString;
        }

        /// <summary>
        /// Returns the daylight or standard suffix according to IsDaylightSavingTime under the
        /// machine's local zone rules, and an empty string when DisplayTimeZone is false.
        /// </summary>
        private string GetFormattedTimezone(DateTime dt)
        {
            string returnvalue = "";
            if (DisplayUtc==false && DisplayTimeZone)
            {
                returnvalue = (dt.IsDaylightSavingTime()) ? " (NZDT)" : " (NZST)";
            }
            else if (DisplayUtc && DisplayTimeZone)
            {
                returnvalue = " (UTC)";
            }

            return returnvalue;
        }
        #endregion

        #region Scroll
        /// <summary>
        /// Class handler for ScrollBar.LineUpCommand, registered in the static constructor: LineUp
        /// moves the window to later dates. The type test skips any sender that is not a
        /// DateRangeSelectionBar.
        /// </summary>
        private static void RangeLineUpHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is DateRangeSelectionBar rangeBar)
            {
                rangeBar.DoScrollRight();
            }
        }

        /// <summary>
        /// Class handler for ScrollBar.LineDownCommand: LineDown moves the window to earlier dates.
        /// </summary>
        private static void RangeLineDownHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is DateRangeSelectionBar rangeBar)
            {
                rangeBar.DoScrollLeft();
            }
        }
        #endregion

        #region Dragging
        /// <summary>
        /// Each flag is true only between ExtentDragStarted and ExtentDragCompleted for its end of
        /// the thumb; both are visible to subclasses.
        /// </summary>
        protected bool IsLowerRangeExtentDragCaptured { get; set; }
        protected bool IsUpperRangeExtentDragCaptured { get; set; }
        /// <summary>
        /// Whole-thumb drag: the pixel delta times units per pixel shifts the selection without
        /// changing its span. Example on a 750-pixel track with a 30-day window: 10 pixels right is
        /// 20 units, or 0.4 days.
        /// </summary>
        protected void ThumbDragDelta(object source, DragDeltaEventArgs e)
        {
            if (Track == null || Thumb == null) // cannot drag directly unless both are set.
                return;

            MoveSelectionPreservingSize(e.Delta * ViewportUnitsPerScreenUnit);

        }

        /// <summary>
        /// Dragging one edge resizes the selection through the clamping setters, so dragging past
        /// the other edge stops MinimumSelectionSize units short of it and the track limits hold.
        /// </summary>
        private void ThumbExtentDragDelta(object source, ExtentDragDeltaEventArgs e)
        {
            if (e.Extent.Equals(ThumbExtent.Lower))
            {
                SelectionMinimum += e.Delta * ViewportUnitsPerScreenUnit;
            }
            else if (e.Extent.Equals(ThumbExtent.Upper))
            {
                SelectionMaximum += e.Delta * ViewportUnitsPerScreenUnit;
            }
        }

        /// <summary>
        /// Records which edge is being dragged; the matching completion handler clears the same
        /// flag.
        /// </summary>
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

        #region DateRangeChanged Event

        /// <summary>
        /// Occurs when the select date range changes
        /// </summary>
        public event DateRangeChangedEventHandler DateRangeChanged
        {
            add => AddHandler(DateRangeChangedEvent, value);
            remove => RemoveHandler(DateRangeChangedEvent, value);
        }
        /// <summary>
        /// Bubbles from this control, and handlers receive the same start and end that
        /// UpdateSelectionValues has just stored in SelectedStartDate and SelectedEndDate.
        /// </summary>
        private void RaiseDateRangeChangedEvent(DateTime newStart, DateTime newEnd)
        {
            var newEventArgs = new DateRangeChangedEventArgs(newStart, newEnd);
            RaiseEvent(newEventArgs);
        }
        #endregion
    }
}
