/*
 * A WPF templated control that draws a time axis, converts between dates and horizontal pixel
 * offsets, and offers a drop-down range selector for changing the visible window. MinDateLocal and
 * MaxDateLocal hold the visible window, and ExtentMinLocal and ExtentMaxLocal hold the bounds the
 * selector may range over. OnApplyTemplate finds the scale and selector parts and wires the
 * selector's events back into these properties and into bubbling routed events for ancestors. A
 * click on the axis opens the selector, which animates its height open and closed and records its
 * visibility only when each animation completes. In climatology mode, dates are folded onto a
 * reference year or month and placed against the scale part's own track range instead of the
 * viewport properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using FirstFloor.ModernUI.Windows.Controls;

namespace ChartViewer.Components.CommonTimeAxis
{
    /// <summary>
    /// OnApplyTemplate looks up PART_Scale and PART_Selector by these names; if either is missing,
    /// no handlers are wired at all, so track clicks and selector events do nothing.
    /// </summary>
    [TemplatePart(Name = "PART_Scale", Type = typeof(LabelledDateTrack))]
    [TemplatePart(Name = "PART_OpenCloseBtn", Type = typeof (ModernButton))]
    [TemplatePart(Name = "PART_Selector", Type = typeof(DateRangeSelectionBar))]
    public class InteractiveCommonXTimeAxis : Control, ICommonTimeScaleConverter
    {
        #region Dependency Properties
        /// <summary>
        /// Defaults are computed once, at type initialisation, from the clock at that moment:
        /// extent min is now minus 4 days, viewport min now minus 2 days, viewport max now, and
        /// extent max now plus 2 days. Each date property re-runs measure, arrange and render when
        /// it changes.
        /// </summary>
        public static readonly DependencyProperty MinDateLocalProperty = DependencyProperty.Register("MinDateLocal", typeof(DateTime), typeof(InteractiveCommonXTimeAxis), new FrameworkPropertyMetadata(new DateTime(DateTime.Now.AddDays(-2).Ticks, DateTimeKind.Local),FrameworkPropertyMetadataOptions.AffectsMeasure|FrameworkPropertyMetadataOptions.AffectsArrange|FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty MaxDateLocalProperty = DependencyProperty.Register("MaxDateLocal", typeof(DateTime), typeof(InteractiveCommonXTimeAxis), new FrameworkPropertyMetadata(new DateTime(DateTime.Now.Ticks, DateTimeKind.Local), FrameworkPropertyMetadataOptions.AffectsMeasure|FrameworkPropertyMetadataOptions.AffectsArrange|FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ExtentMaxLocalProperty = DependencyProperty.Register("ExtentMaxLocal", typeof(DateTime), typeof(InteractiveCommonXTimeAxis), new FrameworkPropertyMetadata(new DateTime(DateTime.Now.AddDays(2).Ticks, DateTimeKind.Local), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ExtentMinLocalProperty = DependencyProperty.Register("ExtentMinLocal", typeof(DateTime), typeof(InteractiveCommonXTimeAxis), new FrameworkPropertyMetadata(new DateTime(DateTime.Now.AddDays(-4).Ticks, DateTimeKind.Local), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// A change runs DisplayUtcPropertyChanged, which keeps TzTypeLabel in step; no dates are
        /// converted by this property.
        /// </summary>
        public static readonly DependencyProperty DisplayUtcProperty = DependencyProperty.Register("DisplayUtc", typeof(bool), typeof (InteractiveCommonXTimeAxis),new PropertyMetadata(false,DisplayUtcPropertyChanged));
        /// <summary>
        /// The two Ignore flags choose how dates are folded onto a reference calendar, and the
        /// start and end month and day set where the folded period begins and where days are cut
        /// off; see ClimatologyValueToScreenOffset.
        /// </summary>
        public static readonly DependencyProperty ClimatologyModeProperty = DependencyProperty.Register("ClimatologyMode", typeof (bool), typeof (InteractiveCommonXTimeAxis), new PropertyMetadata(false));
        public static readonly DependencyProperty EnableInteractionProperty = DependencyProperty.Register("EnableInteraction", typeof (bool), typeof (InteractiveCommonXTimeAxis), new PropertyMetadata(true));
        public static readonly DependencyProperty ClimatologyIgnoreYearProperty = DependencyProperty.Register("ClimatologyIgnoreYear", typeof (bool), typeof (InteractiveCommonXTimeAxis), new PropertyMetadata(true));
        public static readonly DependencyProperty ClimatologyIgnoreMonthProperty = DependencyProperty.Register("ClimatologyIgnoreMonth", typeof (bool), typeof (InteractiveCommonXTimeAxis), new PropertyMetadata(true));
        public static readonly DependencyProperty ClimatologyStartMonthProperty = DependencyProperty.Register("ClimatologyStartMonth", typeof (int), typeof (InteractiveCommonXTimeAxis), new PropertyMetadata(1));
        public static readonly DependencyProperty ClimatologyEndMonthProperty = DependencyProperty.Register("ClimatologyEndMonth", typeof (int), typeof (InteractiveCommonXTimeAxis), new PropertyMetadata(12));
        public static readonly DependencyProperty ClimatologyStartDayProperty = DependencyProperty.Register("ClimatologyStartDay", typeof (int), typeof (InteractiveCommonXTimeAxis), new PropertyMetadata(1));
        public static readonly DependencyProperty ClimatologyEndDayProperty = DependencyProperty.Register("ClimatologyEndDay", typeof (int), typeof (InteractiveCommonXTimeAxis), new PropertyMetadata(31));
        /// <summary>
        /// The default "LOCAL" matches the default DisplayUtc of false.
        /// </summary>
        public static readonly DependencyProperty TzTypeLabelProperty = DependencyProperty.Register("TzTypeLabel", typeof (string), typeof (InteractiveCommonXTimeAxis), new PropertyMetadata("LOCAL"));
        #endregion
        /// <summary>
        /// The PART_Scale track, whose TrackStartDate and TrackEndDate give the range used in
        /// climatology mode; null until a template containing it is applied.
        /// </summary>
        private LabelledDateTrack _axis;
        /// <summary>
        /// Null until OnApplyTemplate finds PART_Selector; ShowSelector, HideSelector and
        /// ResyncThumbPosition use it without a null check.
        /// </summary>
        public DateRangeSelectionBar Selector { get; private set; }
        /// <summary>
        /// Becomes true only when the show animation finishes and false only when the hide
        /// animation finishes, so while either animation runs it still reports the previous state.
        /// </summary>
        private bool _selectorVisible;
        /// <summary>
        /// Once MapSelectorChangedEventToExtents sets this, live selector moves also rewrite
        /// MinDateLocal and MaxDateLocal; otherwise they only raise DateSelectorPositionChanged.
        /// </summary>
        private bool _propogatePositionChangeToDateProperties;
        /// <summary>
        /// Hooked to MouseLeftButtonUp on the whole control. It only opens the selector and never
        /// closes it, and it does nothing in climatology mode or when interaction is disabled;
        /// closing comes through the selector's CloseSelector event.
        /// </summary>
        private void OnTrackMouseClick(object sender, MouseButtonEventArgs e)
        {
            if (ClimatologyMode) return;
            if (!EnableInteraction) return;
            if(!_selectorVisible)
                ToggleSelectorView();
        }

        /// <summary>
        /// Returns null both when the named part is absent and when it is of another type.
        /// </summary>
        protected T GetChildControl<T>(string ctrlName) where T : DependencyObject
        {
            return GetTemplateChild(ctrlName) as T;
        }

        public bool IsSelectorVisible
        {
            get { return _selectorVisible; }
        }

        private void DoCloseSelector(object sender, RoutedEventArgs e)
        {
            ToggleSelectorView();
        }
        /// <summary>
        /// Animates one double property of target from startVal to endval over duration
        /// milliseconds and calls callback when the storyboard completes, for example the
        /// selector's Height from 0 to 61 over 180 ms.
        /// </summary>
        private void StartDoubleStoryBoard(DependencyObject target, string path, EventHandler callback, double startVal, double endval, double duration)
        {
            var twinValAnimation = new DoubleAnimation {From = startVal, To = endval, Duration = new Duration(TimeSpan.FromMilliseconds(duration))};
            var storyBoard = new Storyboard();
            storyBoard.Completed += callback;
            storyBoard.Children.Add(twinValAnimation);
            Storyboard.SetTarget(twinValAnimation, target);
            Storyboard.SetTargetProperty(twinValAnimation, new PropertyPath(path));
            storyBoard.Begin();
        }

        /// <summary>
        /// The direction depends on _selectorVisible, which flips only at the end of an animation,
        /// so a call made mid-animation picks the same direction as the running one.
        /// </summary>
        public void ToggleSelectorView()
        {

            if(!_selectorVisible)
                 ShowSelector();
            else
                 HideSelector();

        }

        /// <summary>
        /// Runs when the show animation completes: it sets Height to the fully open 61 and only now
        /// marks the selector visible.
        /// </summary>
        private void OnShowSelectorComplete(object sender, EventArgs e)
        {
            Selector.Height = 61.0;
            _selectorVisible = true;
        }
        /// <summary>
        /// Animates from the fully open height of 61 down to 0; the selector is hidden only in the
        /// completion handler.
        /// </summary>
        private void HideSelector()
        {
            StartDoubleStoryBoard(Selector,"Height",OnHideSelectorComplete,61.0,0.0,180.0);
        }
        /// <summary>
        /// Leaves the selector at zero height and Hidden, then clears the flag so the next track
        /// click can open it again.
        /// </summary>
        private void OnHideSelectorComplete(object sender, EventArgs e)
        {
            Selector.Height = 0.0;
            Selector.Visibility = Visibility.Hidden;
            _selectorVisible = false;
        }
        /// <summary>
        /// Start of the visible window; outside climatology mode ValueToScreenOffset maps it to x =
        /// 0 and MaxDateLocal to ActualWidth.
        /// </summary>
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
        /// <summary>
        /// The extent bounds reach the selector as its limits only when it opens; they play no part
        /// in the offset mapping.
        /// </summary>
        public DateTime ExtentMaxLocal
        {
            get { return (DateTime)GetValue(ExtentMaxLocalProperty); }
            set { SetValue(ExtentMaxLocalProperty, value); }
        }
        public DateTime ExtentMinLocal
        {
            get { return (DateTime)GetValue(ExtentMinLocalProperty); }
            set { SetValue(ExtentMinLocalProperty, value); }
        }

        public bool DisplayUtc
        {
            get { return (bool)GetValue(DisplayUtcProperty); }
            set { SetValue(DisplayUtcProperty, value); }
        }

        /// <summary>
        /// Static property-changed callback that forwards to the instance overload of the same
        /// name.
        /// </summary>
        private static void DisplayUtcPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var obj = dependencyObject as InteractiveCommonXTimeAxis;
            if (obj != null) obj.DisplayUtcPropertyChanged();
        }
        public bool ClimatologyMode
        {
            get { return (bool)GetValue(ClimatologyModeProperty); }
            set { SetValue(ClimatologyModeProperty, value); }
        }
        public bool EnableInteraction
        {
            get { return (bool)GetValue(EnableInteractionProperty); }
            set { SetValue(EnableInteractionProperty, value); }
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
        private void DisplayUtcPropertyChanged()
        {
            if (DisplayUtc)
                TzTypeLabel = "UTC";
            else
                TzTypeLabel = "LOCAL";
        }
        public string TzTypeLabel
        {
            get { return (string)GetValue(TzTypeLabelProperty); }
            set { SetValue(TzTypeLabelProperty, value); }
        }
        /// <summary>
        /// A plain CLR property rather than a dependency property, so it cannot be the target of a
        /// binding.
        /// </summary>
        public bool EnableSelectForecast { get; set; }

        /// <summary>
        /// Makes the control take its default style, and with it the template parts, from the theme
        /// style keyed on this type.
        /// </summary>
        static InteractiveCommonXTimeAxis()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InteractiveCommonXTimeAxis),  new FrameworkPropertyMetadata(typeof(InteractiveCommonXTimeAxis)));
        }

        #region Events

        /// <summary>
        /// All four events bubble, so handlers on any ancestor receive them; DateViewportChanged is
        /// exposed through the CLR event DateSelectionChanged.
        /// </summary>
        public static readonly RoutedEvent DateViewportChangedEvent = EventManager.RegisterRoutedEvent("DateViewportChanged", RoutingStrategy.Bubble, typeof(DateViewportChangedEventHandler), typeof(InteractiveCommonXTimeAxis));
        public static readonly RoutedEvent SpecificForecastSelectedEvent = EventManager.RegisterRoutedEvent("SpecificForecastSelected", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (InteractiveCommonXTimeAxis));
        public static readonly RoutedEvent SetDefaultExtentEvent = EventManager.RegisterRoutedEvent("SetDefaultExtent", RoutingStrategy.Bubble, typeof(DateViewportChangedEventHandler), typeof(InteractiveCommonXTimeAxis));
        public static readonly RoutedEvent DateSelectorPositionChangedEvent = EventManager.RegisterRoutedEvent("DateSelectorPositionChangedChanged", RoutingStrategy.Bubble, typeof(DateSelectorPositionChangedEventHandler), typeof(InteractiveCommonXTimeAxis));

        public event DateViewportChangedEventHandler DateSelectionChanged
        {
            add { AddHandler(DateViewportChangedEvent, value); }
            remove { RemoveHandler(DateViewportChangedEvent, value); }
        }

        /// <summary>
        /// The args are built from the current MinDateLocal and MaxDateLocal, so callers must set
        /// those before raising.
        /// </summary>
        private void RaiseDateViewportChangedEvent()
        {
            var newEventArgs = new DateViewportChangedEventArgs(MinDateLocal,MaxDateLocal);
            RaiseEvent(newEventArgs);
        }

        public event RoutedEventHandler SpecificForecastSelected
        {
            add { AddHandler(SpecificForecastSelectedEvent, value); }
            remove { RemoveHandler(SpecificForecastSelectedEvent, value); }
        }

        /// <summary>
        /// Raised when the selector asks for a specific date range.
        /// </summary>
        protected void RaiseSpecificForecastSelectedEvent()
        {
            RaiseEvent(new RoutedEventArgs(SpecificForecastSelectedEvent));
        }

        public event RoutedEventHandler SetDefaultExtent
        {
            add { AddHandler(SetDefaultExtentEvent, value); }
            remove { RemoveHandler(SetDefaultExtentEvent, value); }
        }
        public void RaiseSetDefaultExtentEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(SetDefaultExtentEvent);
            RaiseEvent(newEventArgs);
        }


        public event DateSelectorPositionChangedEventHandler DateSelectorPositionChanged
        {
            add { AddHandler(DateSelectorPositionChangedEvent, value); }
            remove { RemoveHandler(DateSelectorPositionChangedEvent, value); }
        }

        /// <summary>
        /// Carries the selector's own dates, which may differ from the viewport properties when
        /// propagation is off.
        /// </summary>
        private void RaiseDateSelectorPositionChangedEvent(DateTime newStart, DateTime newEnd)
        {
            DateSelectorPositionChangedEventArgs newEventArgs = new DateSelectorPositionChangedEventArgs(newStart, newEnd);
            RaiseEvent(newEventArgs);
        }
        #endregion
        /// <summary>
        /// Outside climatology mode this is a linear map from the Min/Max window onto
        /// 0..ActualWidth: with a one-day window from midnight and ActualWidth 800, 06:00 gives
        /// 0.25 × 800 = 200. Dates before MinDateLocal return 0, while dates after MaxDateLocal are
        /// not clamped and return more than ActualWidth.
        /// </summary>
        public double ValueToScreenOffset(DateTime value)
        {
            if (ClimatologyMode)
            {
                try
                {
                    // February 29 is moved to the 28th because folded dates may be rebuilt in
                    // 2001, which has no February 29.
                    if (value.Day == 29 && value.Month == 2) //Force leap year value to non-leap value
                    { value = value.AddDays(-1); }
                    return ClimatologyValueToScreenOffset(value);
                }
                catch(Exception)
                {
                    // Any failure while folding, such as a day that does not exist in the
                    // reference month or a template without PART_Scale, puts the point at 0.
                    return 0;
                }
            }
            if (value < MinDateLocal) return 0;
            TimeSpan timeRange = MaxDateLocal.Subtract(MinDateLocal);
            TimeSpan valueRange = value.Subtract(MinDateLocal);
            double ret = valueRange.Ticks/(double) timeRange.Ticks*ActualWidth;
            return ret;
            
        }

        /// <summary>
        /// Folds value onto a fixed reference calendar and measures it against the scale part's
        /// TrackStartDate..TrackEndDate. It returns -1 for days cut off by ClimatologyEndDay and 0
        /// for dates before the track start. When ClimatologyIgnoreYear is false, the date is used
        /// unchanged.
        /// </summary>
        private double ClimatologyValueToScreenOffset(DateTime value)
        {
            DateTime testTime = value;
            // Ignoring year and month keeps only the day and time. Days at or after
            // ClimatologyEndDay are rejected, and the rest go into May 2000, or June 2000 when
            // below ClimatologyStartDay, so the period wraps at the start day. With StartDay 10,
            // day 15 becomes 15 May 2000 and day 5 becomes 5 June 2000, which sorts after it.
            if (ClimatologyIgnoreYear && ClimatologyIgnoreMonth)
            {
                if (value.Day >= ClimatologyEndDay) return -1;
                int climoMonth = 5;
                if (value.Day < ClimatologyStartDay) climoMonth++;
                testTime = new DateTime(2000, climoMonth, value.Day, value.Hour, value.Minute, value.Second, DateTimeKind.Local);
            }
            else if (ClimatologyIgnoreYear && !ClimatologyIgnoreMonth)
            {
                // Ignoring only the year keeps month and day in 2000, or in 2001 when the date
                // falls before the start month and day, so a season that crosses the new year
                // stays in order. With StartMonth 10 and StartDay 1, 15 Nov becomes 15 Nov 2000
                // and 3 Mar becomes 3 Mar 2001.
                int climoYear = 2000;
                if (value.Month < ClimatologyStartMonth) climoYear++;
                else if (value.Month == ClimatologyStartMonth && value.Day < ClimatologyStartDay) climoYear++;
                testTime = new DateTime(climoYear, value.Month, value.Day, value.Hour, value.Minute, value.Second, DateTimeKind.Local);
            }
            // The same linear proportion as the non-climatology path, taken over the track's
            // range; values past TrackEndDate are not clamped.
            if (testTime < _axis.TrackStartDate) return 0;
            TimeSpan timeRange = _axis.TrackEndDate.Subtract(_axis.TrackStartDate);
            TimeSpan valueRange = testTime.Subtract(_axis.TrackStartDate);
            double ret = valueRange.Ticks /(double) timeRange.Ticks*ActualWidth;
            return ret;
        }

        /// <summary>
        /// Returns the folded date that ClimatologyValueToScreenOffset would position, or value
        /// unchanged outside climatology mode. Where the offset method gives -1 or 0, or where
        /// folding throws, it gives DateTime.MinValue. It does not move February 29 first, so that
        /// date folded into 2001 throws and yields MinValue.
        /// </summary>
        public DateTime GetClimoTestTime(DateTime value)
        {
            if (!ClimatologyMode) return value;
            try
            {
                DateTime testTime = value;
                if (ClimatologyIgnoreYear && ClimatologyIgnoreMonth)
                {
                    if (value.Day >= ClimatologyEndDay) return DateTime.MinValue;
                    int climoMonth = 5;
                    if (value.Day < ClimatologyStartDay) climoMonth++;
                    testTime = new DateTime(2000, climoMonth, value.Day, value.Hour, value.Minute, value.Second, DateTimeKind.Local);
                }
                else if (ClimatologyIgnoreYear && !ClimatologyIgnoreMonth)
                {
                    int climoYear = 2000;
                    if (value.Month < ClimatologyStartMonth) climoYear++;
                    else if (value.Month == ClimatologyStartMonth && value.Day < ClimatologyStartDay) climoYear++;
                    testTime = new DateTime(climoYear, value.Month, value.Day, value.Hour, value.Minute, value.Second, DateTimeKind.Local);
                }
                if (testTime < _axis.TrackStartDate) return DateTime.MinValue;
                return testTime;
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// Inverse of the non-climatology mapping, applied even in climatology mode: with
        /// ActualWidth 800 and a one-day window from midnight, offset 200 gives 06:00. Before
        /// layout, when the width is under 0.1, it returns DateTime.Now instead of dividing by
        /// about zero. Offsets outside 0..ActualWidth extrapolate past the window, and building
        /// from raw ticks gives a DateTime whose Kind is Unspecified.
        /// </summary>
        public DateTime ScreenOffsetToValue(double screenOffset)
        {
            if(Math.Abs(ActualWidth) < 0.1)
            {
                return DateTime.Now;
            }
            double offsetPct = screenOffset / ActualWidth;
            TimeSpan timeRange = MaxDateLocal.Subtract(MinDateLocal);
            double ticksAtPixelOffset = timeRange.Ticks * offsetPct;
            ticksAtPixelOffset += MinDateLocal.Ticks;
            return new DateTime((long)ticksAtPixelOffset);
        }
        #region ICommonTimeScaleConverter
        /// <summary>
        /// The converter interface exposes the visible window, not the extent bounds.
        /// </summary>
        public DateTime ScaleConverterMinimum {get { return MinDateLocal; }}
        public DateTime ScaleConverterMaximum { get { return MaxDateLocal; } }
        #endregion

        /// <summary>
        /// Marks the default range as set before re-raising the selector's request as this
        /// control's SetDefaultExtent event.
        /// </summary>
        private void SelectorSetDefaultExtent(object sender, RoutedEventArgs e)
        {
            DefaultRangeSet = true;
            RaiseSetDefaultExtentEvent();
        }

        /// <summary>
        /// Pushes the current viewport back into the selector after MinDateLocal or MaxDateLocal
        /// change from outside; it needs the template to have been applied.
        /// </summary>
        public void ResyncThumbPosition()
        {
            DateTime minAxis = MinDateLocal;
            DateTime maxAxis = MaxDateLocal;
            Selector.SetSelection(minAxis, maxAxis);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _axis = GetChildControl<LabelledDateTrack>("PART_Scale");
            Selector = GetChildControl<DateRangeSelectionBar>("PART_Selector");
            if (_axis == null || Selector == null)
            {
                return;
            }
            // Handlers are attached only after both parts are found; the track click is hooked on
            // this control itself rather than on the scale part.
            Selector.CloseSelector += DoCloseSelector;
            Selector.DateSelectionChanged += SelectorDateSelectionChanged;
            Selector.DateRangeChanged += SelectorPositionChanged;
            Selector.SetDefaultExtent += SelectorSetDefaultExtent;
            Selector.SelectSpecificDateRange += SelectorSelectSpecificForecast;
            Selector.ToggleTz += OnToggleDisplayedTimezone;
            MouseLeftButtonUp += OnTrackMouseClick;
        }

        private void SelectorSelectSpecificForecast(object sender, RoutedEventArgs e)
        {
            RaiseSpecificForecastSelectedEvent();
        }

        private void OnToggleDisplayedTimezone(object sender, RoutedEventArgs e)
        {
             DisplayUtc = !DisplayUtc;
        }

        /// <summary>
        /// A committed selection sets the viewport properties first, because
        /// RaiseDateViewportChangedEvent reads them back to build its args.
        /// </summary>
        private void SelectorDateSelectionChanged(object sender, DateSelectionChangedEventArgs e)
        {
            MinDateLocal = e.NewStartDate;
            MaxDateLocal = e.NewEndDate;
            RaiseDateViewportChangedEvent();
        }
        /// <summary>
        /// A live position change is always re-raised as DateSelectorPositionChanged; the viewport
        /// follows only after MapSelectorChangedEventToExtents has been called.
        /// </summary>
        private void SelectorPositionChanged(object sender, DateRangeChangedEventArgs e)
        {
                if (_propogatePositionChangeToDateProperties)
                {
                    MinDateLocal = e.NewStartDate;
                    MaxDateLocal = e.NewEndDate;
                }
                RaiseDateSelectorPositionChangedEvent(e.NewStartDate, e.NewEndDate);
        }

        /// <summary>
        /// A one-way switch: nothing in this control turns propagation off again.
        /// </summary>
        public void MapSelectorChangedEventToExtents()
        {
            _propogatePositionChangeToDateProperties = true;
        }

        /// <summary>
        /// Loads the selector with the extent limits and the current viewport before showing it,
        /// then makes it visible at height 0 and animates it to 61 over 180 ms; _selectorVisible
        /// becomes true only in the completion handler.
        /// </summary>
        private void ShowSelector()
        {
            var lastMax = MaxDateLocal;
            var lastMin = MinDateLocal;
            Selector.SetDataExtentLimits(ExtentMinLocal, ExtentMaxLocal);
            Selector.SetSelection(lastMin, lastMax);
            Selector.Height = 0.0;
            Selector.Visibility = Visibility.Visible;
            StartDoubleStoryBoard(Selector, "Height", OnShowSelectorComplete, 0.0, 61.0, 180.0);
        }

        /// <summary>
        /// Starts true and is set true again whenever the selector asks for the default extent;
        /// nothing in this control clears it.
        /// </summary>
        public bool DefaultRangeSet { get; set; }= true;
   }

    public delegate void DateViewportChangedEventHandler(object sender, DateViewportChangedEventArgs e);

    /// <summary>
    /// The base constructor ties these args to DateViewportChangedEvent, so RaiseEvent routes them
    /// as that event.
    /// </summary>
    public class DateViewportChangedEventArgs : RoutedEventArgs
    {
        public DateViewportChangedEventArgs(DateTime newStart, DateTime newEnd) : base(InteractiveCommonXTimeAxis.DateViewportChangedEvent)
        {
            NewStartDate = newStart;
            NewEndDate = newEnd;
        }
        public DateTime NewStartDate { get; set; }
        public DateTime NewEndDate { get; set; }
    }
    public delegate void DateSelectorPositionChangedEventHandler(object sender, DateSelectorPositionChangedEventArgs e);

    /// <summary>
    /// The base constructor ties these args to DateSelectorPositionChangedEvent, so RaiseEvent
    /// routes them as that event.
    /// </summary>
    public class DateSelectorPositionChangedEventArgs : RoutedEventArgs
    {
        public DateSelectorPositionChangedEventArgs(DateTime newStart, DateTime newEnd) : base(InteractiveCommonXTimeAxis.DateSelectorPositionChangedEvent)
        {
            NewStartDate = newStart;
            NewEndDate = newEnd;
        }
        public DateTime NewStartDate { get; set; }
        public DateTime NewEndDate { get; set; }
    }
}
