/*
 * Draws a date axis on a WPF Canvas: a line along the top, a row of labelled major ticks spanning
 * the date range, and an optional timezone hint at the bottom. ArrangeOverride first measures
 * sample label widths, then fills the shared _ticks list, either as normal ticks or as climatology
 * ticks laid out over a fixed virtual year. Normal ticks are day, month or year ticks, picked by
 * how many labels of each kind fit the width. OnRender only draws what the last arrange left in
 * _ticks, so ticks appear only after a layout pass. In climatology mode TrackStartDate and
 * TrackEndDate read virtual dates that DetermineVDates must set before any ticks are built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ChartViewer.Components.CommonTimeAxis
{

    /// <summary>
    /// Renders a track that contains overlapping labelled datetime points.  Track labels will progressively
    /// reduce in precision to ensure they fit within available display space.
    /// </summary>
    public class LabelledDateTrack : Canvas
    {
        /// <summary>
        /// Year label shapes: Full prints the start year as "yyyy", Short as "yy", and Range prints
        /// the first and last year of a multi-year tick as "yy-yy".
        /// </summary>
        private enum YearLabelFormat { Full, Short, Range }

        /// <summary>
        /// Every layout property below carries AffectsMeasure, AffectsArrange and AffectsRender, so
        /// changing any of them reruns ArrangeOverride and rebuilds the whole tick list. The start
        /// date defaults to 1 January 1980.
        /// </summary>
        public static readonly DependencyProperty StartDateLocalProperty =
            DependencyProperty.Register("StartDateLocal",
                typeof(DateTime), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(new DateTime(1980, 1, 1),
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the StartDateLocal property.  This dependency property 
        /// indicates the Date that the track should start from.
        /// </summary>
        public DateTime StartDateLocal
        {
            get => (DateTime)GetValue(StartDateLocalProperty);
            set => SetValue(StartDateLocalProperty, value);
        }

        /// <summary>
        /// The default is DateTime.Now evaluated once, when the static field is initialised, so
        /// every instance that never sets an end date shares that same moment.
        /// </summary>
        public static readonly DependencyProperty EndDateLocalProperty =
            DependencyProperty.Register("EndDateLocal", typeof(DateTime), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(DateTime.Now,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the EndDateLocal property.  This dependency property 
        /// indicates the Date that the track should end at.
        /// </summary>
        public DateTime EndDateLocal
        {
            get => (DateTime)GetValue(EndDateLocalProperty);
            set => SetValue(EndDateLocalProperty, value);
        }

        public static readonly DependencyProperty DisplayTimeZoneProperty =
            DependencyProperty.Register("DisplayTimeZone", typeof(bool), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(true,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the DisplayTimezone property.  This dependency property 
        /// indicates whether the timezone of displayed points should be included
        /// with their display.
        /// </summary>
        public bool DisplayTimeZone
        {
            get => (bool)GetValue(DisplayTimeZoneProperty);
            set => SetValue(DisplayTimeZoneProperty, value);
        }

        /// <summary>
        /// When true, TrackStartDate and TrackEndDate convert the set dates to UTC, and the hint
        /// label reads "(All times UTC)".
        /// </summary>
        public static readonly DependencyProperty DisplayUtcProperty =
            DependencyProperty.Register("DisplayUtc", typeof(bool), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the DisplayUtc property.  This dependency property 
        /// indicates whether all times on this axis should be given in UTC format.
        /// </summary>
        public bool DisplayUtc
        {
            get => (bool)GetValue(DisplayUtcProperty);
            set => SetValue(DisplayUtcProperty, value);
        }

        /// <summary>
        /// When false, RenderTzHintLabel returns at once and neither the hint text nor its
        /// separator line is drawn.
        /// </summary>
        public static readonly DependencyProperty ShowTrackTimezoneHintProperty =
            DependencyProperty.Register("ShowTrackTimezoneHint", typeof(bool), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(true,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets whether the Track should show a hint label with 
        /// the timezone label.
        /// </summary>
        public bool ShowTrackTimezoneHint
        {
            get => (bool)GetValue(ShowTrackTimezoneHintProperty);
            set => SetValue(ShowTrackTimezoneHintProperty, value);
        }

        public static readonly DependencyProperty TzTypeLabelProperty =
            DependencyProperty.Register("TzTypeLabel", typeof(string), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata("LOCAL",
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the label to provide for the hint text.
        /// </summary>
        public string TzTypeLabel
        {
            get => (string)GetValue(TzTypeLabelProperty);
            set => SetValue(TzTypeLabelProperty, value);
        }

        /// <summary>
        /// When true, ArrangeOverride takes the ArrangeClimatology path, and the track range comes
        /// from the virtual dates instead of StartDateLocal and EndDateLocal.
        /// </summary>
        public static readonly DependencyProperty ClimatologyModeProperty =
            DependencyProperty.Register("ClimatologyMode", typeof(bool), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets whether the track should be rendered in climatology 
        /// (that is, discarding year) mode.
        /// </summary>
        public bool ClimatologyMode
        {
            get => (bool)GetValue(ClimatologyModeProperty);
            set => SetValue(ClimatologyModeProperty, value);
        }

        /// <summary>
        /// Together with ClimatologyIgnoreMonth this selects the climatology layout. Both true
        /// gives a day-only track inside one virtual month. Ignoring year but not month gives a
        /// month track across the virtual year.
        /// </summary>
        public static readonly DependencyProperty ClimatologyIgnoreYearProperty =
            DependencyProperty.Register("ClimatologyIgnoreYear", typeof(bool), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(true,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets whether the climatology ribbon should ignore year when positioning
        /// dates.
        /// </summary>
        public bool ClimatologyIgnoreYear
        {
            get => (bool)GetValue(ClimatologyIgnoreYearProperty);
            set => SetValue(ClimatologyIgnoreYearProperty, value);
        }

        public static readonly DependencyProperty ClimatologyIgnoreMonthProperty =
            DependencyProperty.Register("ClimatologyIgnoreMonth", typeof(bool), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(true,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets whether the climatology ribbon should ignore month when positioning
        /// dates.
        /// </summary>
        public bool ClimatologyIgnoreMonth
        {
            get => (bool)GetValue(ClimatologyIgnoreMonthProperty);
            set => SetValue(ClimatologyIgnoreMonthProperty, value);
        }

        /// <summary>
        /// Read only in the month-aware climatology layout, where it must be 1 to 12 for the
        /// DateTime constructor in DetermineVDates to succeed.
        /// </summary>
        public static readonly DependencyProperty ClimatologyStartMonthProperty =
            DependencyProperty.Register("ClimatologyStartMonth", typeof(int), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(1,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the start month for the climatology ribbon when not ignoring month.
        /// </summary>
        public int ClimatologyStartMonth
        {
            get => (int)GetValue(ClimatologyStartMonthProperty);
            set => SetValue(ClimatologyStartMonthProperty, value);
        }

        public static readonly DependencyProperty ClimatologyEndMonthProperty =
            DependencyProperty.Register("ClimatologyEndMonth", typeof(int), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(12,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the end month for the climatology ribbon when not ignoring month.
        /// </summary>
        public int ClimatologyEndMonth
        {
            get => (int)GetValue(ClimatologyEndMonthProperty);
            set => SetValue(ClimatologyEndMonthProperty, value);
        }

        /// <summary>
        /// In day-only climatology mode this must be strictly less than ClimatologyEndDay, or
        /// DetermineVDates throws. In month mode it must be a day that exists in
        /// ClimatologyStartMonth of the virtual year 2000.
        /// </summary>
        public static readonly DependencyProperty ClimatologyStartDayProperty =
            DependencyProperty.Register("ClimatologyStartDay", typeof(int), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(1,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the start day of month for the climatology ribbon when not ignoring day.
        /// </summary>
        public int ClimatologyStartDay
        {
            get => (int)GetValue(ClimatologyStartDayProperty);
            set => SetValue(ClimatologyStartDayProperty, value);
        }

        /// <summary>
        /// Defaults to 31, which is valid in day-only mode because that mode places days in May, a
        /// 31-day month.
        /// </summary>
        public static readonly DependencyProperty ClimatologyEndDayProperty =
            DependencyProperty.Register("ClimatologyEndDay", typeof(int), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(31,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the end day of month for the climatology ribbon when not ignoring day.
        /// </summary>
        public int ClimatologyEndDay
        {
            get => (int)GetValue(ClimatologyEndDayProperty);
            set => SetValue(ClimatologyEndDayProperty, value);
        }

        /// <summary>
        /// Default font is Verdana. Changing family, style, weight or size makes the next
        /// LabelTypeface read rebuild the cached Typeface.
        /// </summary>
        public static readonly DependencyProperty LabelFontFamilyProperty =
            DependencyProperty.Register("FontName", typeof(FontFamily), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(new FontFamily("Verdana"),
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the LabelFontFamily property.  This dependency property 
        /// indicates the font that the label should be rendered in.
        /// </summary>
        public FontFamily LabelFontFamily
        {
            get => (FontFamily)GetValue(LabelFontFamilyProperty);
            set => SetValue(LabelFontFamilyProperty, value);
        }

        public static readonly DependencyProperty LabelFontStyleProperty =
            DependencyProperty.Register("LabelFontStyle", typeof(FontStyle), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(FontStyles.Normal,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the LabelFontStyle property.  This dependency property 
        /// indicates the font style that the label should be rendered in.
        /// </summary>
        public FontStyle LabelFontStyle
        {
            get => (FontStyle)GetValue(LabelFontStyleProperty);
            set => SetValue(LabelFontStyleProperty, value);
        }

        public static readonly DependencyProperty LabelFontWeightProperty =
            DependencyProperty.Register("LabelFontWeight", typeof(FontWeight), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(FontWeights.Normal,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the LabelFontWeight property.  This dependency property 
        /// indicates the font weight that the label should be rendered in.
        /// </summary>
        public FontWeight LabelFontWeight
        {
            get => (FontWeight)GetValue(LabelFontWeightProperty);
            set => SetValue(LabelFontWeightProperty, value);
        }

        /// <summary>
        /// The size is not part of the Typeface. It is passed separately to every FormattedText
        /// built for measuring and drawing labels.
        /// </summary>
        public static readonly DependencyProperty LabelFontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(10d,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Gets or sets the LabelFontSize property.  This dependency property 
        /// indicates the font size that the label should be rendered in.
        /// </summary>
        public double LabelFontSize
        {
            get => (double)GetValue(LabelFontSizeProperty);
            set => SetValue(LabelFontSizeProperty, value);
        }

        /// <summary>
        /// Unlike the layout properties, this brush only affects rendering, so a colour change
        /// redraws without rebuilding ticks. Label widths never depend on brush.
        /// </summary>
        public static readonly DependencyProperty LineBrushProperty =
            DependencyProperty.Register("LineBrush", typeof(Brush), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the LineBrush property.  This dependency property 
        /// indicates the brush to use when rendering the line.
        /// </summary>
        public Brush LineBrush
        {
            get => (Brush)GetValue(LineBrushProperty);
            set => SetValue(LineBrushProperty, value);
        }

        public static readonly DependencyProperty LabelBrushProperty =
            DependencyProperty.Register("LabelBrush", typeof(Brush), typeof(LabelledDateTrack),
                new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the LabelBrush property.  This dependency property 
        /// indicates the brush to use when rendering the Label.
        /// </summary>
        public Brush LabelBrush
        {
            get => (Brush)GetValue(LabelBrushProperty);
            set => SetValue(LabelBrushProperty, value);
        }

        /// <summary>
        /// These fields record the font settings last used to build _currentTypeface, so the
        /// Typeface is rebuilt only when one of them differs.
        /// </summary>
        private FontFamily _lastFontFamily;
        private FontStyle _lastFontStyle;
        private FontWeight _lastFontWeight;
        private double _lastFontSize;
        private Typeface _currentTypeface;
        /// <summary>
        /// Every read goes through the change check, so callers always get a Typeface that matches
        /// the current font properties.
        /// </summary>
        public Typeface LabelTypeface => GetCurrentLabelTypeface();

        /// <summary>
        /// A null cache forces the first build. The family uses object.Equals and the size uses
        /// double.Equals, so any change in either counts as a difference.
        /// </summary>
        private bool LabelFontHasChanged() => (_currentTypeface is null
                                               || !Equals(_lastFontFamily, LabelFontFamily)
                                               || _lastFontStyle != LabelFontStyle
                                               || _lastFontWeight != LabelFontWeight
                                               || !_lastFontSize.Equals(LabelFontSize));

        private void UpdateLabelTypeface()
        {
            _lastFontFamily = LabelFontFamily;
            _lastFontStyle = LabelFontStyle;
            _lastFontWeight = LabelFontWeight;
            _lastFontSize = LabelFontSize;

            // Stretch is always Normal, since the control exposes no stretch property.
            _currentTypeface = new Typeface(_lastFontFamily, _lastFontStyle, _lastFontWeight, FontStretches.Normal);
        }

        private Typeface GetCurrentLabelTypeface()
        {
            if (LabelFontHasChanged())
            {
                UpdateLabelTypeface();
            }

            return _currentTypeface;
        }

        /// <summary>
        /// Gets the wrapped datetime at the start of the track as it should be used 
        /// for layout and rendering of labels.
        /// </summary>
        internal DateTime TrackStartDate
        {
            // In climatology mode this returns the value DetermineVDates last stored. Before the
            // first arrange that is the DateTime.Now captured at construction.
            get
            {
                if (ClimatologyMode)
                {
                    return _climatologyVStartDate;
                }

                if (DisplayUtc)
                {
                    // This conversion sequence allows us to preserve the effect that if
                    // the original time is local, it is displayed as the utc it corresponds to.
                    var localStartDate = StartDateLocal;
                    // ToUniversalTime converts Local and Unspecified values as local time and
                    // leaves Utc values unchanged. For example, 09:00 local at UTC+2 becomes
                    // 07:00.
                    localStartDate = localStartDate.ToUniversalTime();
                    // The result is tagged Utc, so labels formatted from it print UTC wall-clock
                    // values.
                    return new DateTime(localStartDate.Ticks, DateTimeKind.Utc);
                }

                return StartDateLocal;
            }
        }
        /// <summary>
        /// Gets the wrapped datetime at the end of the track.
        /// </summary>
        internal DateTime TrackEndDate
        {
            // Mirrors TrackStartDate: the virtual end date in climatology mode, the UTC conversion
            // when DisplayUtc is set, and the raw end date otherwise.
            get
            {
                if (ClimatologyMode)
                {
                    return _climatologyVEndDate;
                }

                if (DisplayUtc)
                {
                    // This conversion sequence allows us to preserve the effect that if
                    // the original time is local, it is displayed as the utc it corresponds to.
                    var localEndDate = EndDateLocal;
                    localEndDate = localEndDate.ToUniversalTime();
                    return new DateTime(localEndDate.Ticks, DateTimeKind.Utc);
                }

                return EndDateLocal;
            }
        }

        /// <summary>
        /// This culture is passed to every FormattedText used to measure and draw labels.
        /// </summary>
        public readonly CultureInfo LabelCultureInfo = CultureInfo.GetCultureInfo("en-us");
        /// <summary>
        /// Rebuilt from scratch on every arrange and read by RenderTicks on every render.
        /// </summary>
        private readonly List<MajorTimeTick> _ticks = new List<MajorTimeTick>();
        /// <summary>
        /// Virtual dates that hold the climatology range. They keep their construction-time values
        /// until DetermineVDates runs.
        /// </summary>
        private DateTime _climatologyVStartDate = DateTime.Now;
        private DateTime _climatologyVEndDate = DateTime.Now;
        /// <summary>
        /// The typical widths each include MinSpacing, so comparing them against available space
        /// already leaves room between labels. The height does not include MinSpacing.
        /// </summary>
        internal double TypicalYearLabelWidth;
        internal double TypicalMonLabelWidth;
        internal double TypicalDayLabelWidth;
        internal double TypicalMonYrLabelWidth;
        internal double TypicalDayMonYrLabelWidth;
        internal double TypicalLabelHeight;

        /// <summary>
        /// Measures sample strings shaped like each label format in the current font, size and DPI.
        /// For example, if "2888" measures 24 px, TypicalYearLabelWidth becomes 34. These widths
        /// drive both the tick type choice and the label sizes given to each tick.
        /// </summary>
        private void UpdateTypicalLabelDimensions()
        {
            // Calculate our typical width under current configuration.
            var typicalLabelGenerator = new FormattedText("2888", LabelCultureInfo,
                LabelFlowDir, LabelTypeface, LabelFontSize, LabelBrush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            TypicalYearLabelWidth = typicalLabelGenerator.Width + MinSpacing;

            typicalLabelGenerator = new FormattedText("EEE", LabelCultureInfo,
                LabelFlowDir, LabelTypeface, LabelFontSize, LabelBrush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            TypicalMonLabelWidth = typicalLabelGenerator.Width + MinSpacing;

            typicalLabelGenerator = new FormattedText("88", LabelCultureInfo,
                LabelFlowDir, LabelTypeface, LabelFontSize, LabelBrush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            TypicalDayLabelWidth = typicalLabelGenerator.Width + MinSpacing;

            typicalLabelGenerator = new FormattedText("EEE-88", LabelCultureInfo,
                LabelFlowDir, LabelTypeface, LabelFontSize, LabelBrush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            TypicalMonYrLabelWidth = typicalLabelGenerator.Width + MinSpacing;

            typicalLabelGenerator = new FormattedText("Mmm 88-EEE-88", LabelCultureInfo,
                LabelFlowDir, LabelTypeface, LabelFontSize, LabelBrush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            TypicalDayMonYrLabelWidth = typicalLabelGenerator.Width + MinSpacing;

            typicalLabelGenerator = new FormattedText("Egq", LabelCultureInfo,
                LabelFlowDir, LabelTypeface, LabelFontSize, LabelBrush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            // The height of one line of text in the label font, used as the height of every label
            // size.
            TypicalLabelHeight = typicalLabelGenerator.Height;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelledDateTrack"/> class.
        /// </summary>
        public LabelledDateTrack()
        {
            // Labels and tick spans that extend past the track edges are clipped to the control's
            // bounds.
            ClipToBounds = true;
            // Layout is always performed with rounding before we are
            // given the coordinates we draw to.
            UseLayoutRounding = true;
            // Together with layout rounding, this keeps the 1 px axis line on whole device pixels.
            SnapsToDevicePixels = true;
        }

        /// <summary>
        /// Measures the child elements of a <see cref="T:System.Windows.Controls.Canvas"/> in anticipation of arranging them during the <see cref="M:System.Windows.Controls.Canvas.ArrangeOverride(System.Windows.Size)"/> pass.
        /// </summary>
        /// <param name="constraint">An upper limit <see cref="T:System.Windows.Size"/> that should not be exceeded.</param>
        /// <returns>
        /// A <see cref="T:System.Windows.Size"/> that represents the size that is required to arrange child content.
        /// </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // Sizing is left entirely to Canvas. All tick work happens in ArrangeOverride, once
            // the final width is known.
            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// When implemented in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="arrangeSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var finalSize = base.ArrangeOverride(arrangeSize);
            // This must come before tick generation, because DetermineMajorTickType and every
            // label size read the typical widths. Measuring here also picks up font or DPI
            // changes.
            UpdateTypicalLabelDimensions();
            if (ClimatologyMode)
            {
                ArrangeClimatology(arrangeSize);
            }
            else
            {
                // Ticks are laid out against the arranged width, which is the width OnRender later
                // draws across.
                GenerateTicks(arrangeSize.Width);
            }

            return finalSize;
        }

        /// <summary>
        /// Draws the track line along the top and then the ticks.
        /// </summary>
        /// <param name="dc">The drawing context.</param>
        protected override void OnRender(DrawingContext dc)
        {
            // Aliased edges keep the 1 px lines crisp instead of blurred across two pixels.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            var lineStart = new Point(0, TopOffset);
            var lineEnd = new Point(ActualWidth, TopOffset);
            // The axis line runs the full width, TopOffset pixels below the top edge.
            dc.DrawLine(new Pen(LineBrush, 1), lineStart, lineEnd);
            // Ticks are drawn after the line, so tick drawing paints over it.
            RenderTicks(dc);
        }

        #region Not Climatology Mode

        private void GenerateTicks(double displayWidth)
        {
            // Clearing first means an empty or reversed range leaves no stale ticks from an
            // earlier layout.
            _ticks.Clear();
            // An empty or reversed range draws only the axis line and the hint.
            if (TrackEndDate <= TrackStartDate) return;

            var majorTickType = DetermineMajorTickType(displayWidth);
            switch (majorTickType)
            {
                case MajorTimeTickType.Day:
                    BuildDayMajorTicks(displayWidth);
                    break;
                case MajorTimeTickType.Month:
                    BuildMonthMajorTicks(displayWidth);
                    break;
                case MajorTimeTickType.Year:
                    BuildYearMajorTicks(displayWidth);
                    break;
            }
        }

        private MajorTimeTickType DetermineMajorTickType(double displayWidth)
        {
            var totalDays = TrackEndDate.Subtract(TrackStartDate).TotalDays;
            // Day ticks are chosen only when every day can show a full day label plus 12 px of
            // extra padding. For example, with a label width of 100 over 7 days, 112 × 7 = 784
            // fits an 800 px track.
            if ((TypicalDayMonYrLabelWidth + 12) * totalDays <= displayWidth)
            {
                return MajorTimeTickType.Day;
            }
            // Month ticks require a range under 730 days and room for about totalDays / 30 month
            // labels. For example, 365 days gives about 12.2 months, and at a width of 60 + 12
            // that needs about 876 px.
            if ((totalDays < 730) && ((TypicalMonYrLabelWidth + 12) * (totalDays / 30)) <= displayWidth)
            {
                return MajorTimeTickType.Month;
            }

            // Year ticks are the fallback for long ranges and narrow tracks.
            return MajorTimeTickType.Year;
        }
        private void BuildYearMajorTicks(double displayWidth)
        {
            if (displayWidth <= 0) return;

            // Years are approximated as 365-day blocks, which is enough precision for choosing
            // label density.
            var totalYears = TrackEndDate.Subtract(TrackStartDate).TotalDays / 365;

            var format = YearLabelFormat.Full;
            var yearsPerTick = 1d;
            // This is the width each year would get. It picks the densest format that fits: Full
            // if a four-digit label fits, and Short if the half-width two-digit label fits. For
            // example, with a year label width of 34 and a MinSpacing of 10, the Short threshold
            // is (34 - 10) / 2 + 10 = 22 px.
            var requestedTickWidth = displayWidth / totalYears;
            if (requestedTickWidth > TypicalYearLabelWidth)
            {
                format = YearLabelFormat.Full;
            }
            else if (requestedTickWidth > (TypicalYearLabelWidth - MinSpacing) / 2 + MinSpacing)
            {
                format = YearLabelFormat.Short;
            }
            else
            {
                // Range labels group years together. The number of ticks is capped by how many
                // month-year-sized labels fit at 1.2× spacing, and the years per tick is the total
                // divided by that cap.
                format = YearLabelFormat.Range;
                var maxNumTicks = displayWidth / (TypicalMonYrLabelWidth * 1.2);
                yearsPerTick = totalYears / maxNumTicks;
            }

            // Only fractional counts above one go through RoundUp. A single year per tick is left
            // as is.
            if (yearsPerTick > 1) yearsPerTick = RoundingExtensionMethods.RoundUp(yearsPerTick);
            // The count becomes an offset added to the start year. One year per tick gives offset
            // 0, so the tick ends in its own year. Three years per tick gives offset 2, so a tick
            // starting in 2001 ends on 31 December 2003.
            yearsPerTick--;

            // We don't want to tell each tick the exact date/time range it covers because we're going to
            // mess around with the layout a little.  So here's the code for building the first tick that
            // covers a whole year.
            var tickStart = TrackStartDate;
            // The first tick starts at the track start, which may fall mid-year, and ends on 31
            // December. Unlike later ticks its end is not clamped, so its LayoutEndX can exceed
            // displayWidth, and ClipToBounds keeps the drawing inside the control.
            var tickEnd = new DateTime(tickStart.Year + (int)yearsPerTick, 12, 31, 23, 59, 59);
            var firstTick = new MajorTimeTick
            {
                TickType = MajorTimeTickType.Year,
                StartDate = tickStart,
                EndDate = tickEnd,
                LayoutStartX = DateToTrackOffset(tickStart, TrackStartDate, TrackEndDate, displayWidth),
                LayoutEndX = DateToTrackOffset(tickEnd, TrackStartDate, TrackEndDate, displayWidth),
                RenderedLabel = GenerateYearLabel(tickStart, tickEnd, format),
                RenderedLabelSize = GetYearLabelSize(format)
            };
            // Each major tick builds its own minor ticks from this track's settings before it is
            // stored.
            firstTick.BuildMinorTicks(this);
            _ticks.Add(firstTick);
            // Ticks are added until one reaches the track end. Each later tick starts on 1 January
            // of the year after the previous tick ended.
            while (tickEnd < TrackEndDate)
            {
                tickStart = new DateTime(tickEnd.Year + 1, 01, 01, 0, 0, 0);
                tickEnd = new DateTime(tickStart.Year + (int)yearsPerTick, 12, 31, 23, 59, 59);

                // Only the last tick is clamped, so its span and Range label stop at the real
                // track end.
                if (tickEnd > TrackEndDate) tickEnd = TrackEndDate;

                var tick = new MajorTimeTick
                {
                    TickType = MajorTimeTickType.Year,
                    StartDate = tickStart,
                    EndDate = tickEnd,
                    LayoutStartX = DateToTrackOffset(tickStart, TrackStartDate, TrackEndDate, displayWidth),
                    LayoutEndX = DateToTrackOffset(tickEnd, TrackStartDate, TrackEndDate, displayWidth),
                    RenderedLabel = GenerateYearLabel(tickStart, tickEnd, format),
                    RenderedLabelSize = GetYearLabelSize(format)
                };

                tick.BuildMinorTicks(this);
                _ticks.Add(tick);
            }
        }

        /// <summary>
        /// These sizes match the widths used in BuildYearMajorTicks when choosing the format, so
        /// the layout agrees with that choice. Full is the default case.
        /// </summary>
        private Size GetYearLabelSize(YearLabelFormat format)
        {
            switch (format)
            {
                default: return new Size(TypicalYearLabelWidth, TypicalLabelHeight);
                case YearLabelFormat.Short: return new Size((TypicalYearLabelWidth - MinSpacing) / 2 + MinSpacing, TypicalLabelHeight);
                case YearLabelFormat.Range: return new Size(TypicalMonYrLabelWidth, TypicalLabelHeight);
            }
        }

        private string GenerateYearLabel(DateTime start, DateTime end, YearLabelFormat format)
        {
            string result;
            if (format == YearLabelFormat.Full)
            {
                result = start.ToString("yyyy");
            }
            else if (format == YearLabelFormat.Short)
            {
                result = start.ToString("yy");
            }
            else
            {
                // Range labels join the first and last years, so a tick from 2001 to 2003 reads
                // "01-03". A clamped final tick shows the track end's year.
                result = start.ToString("yy") + "-" + end.ToString("yy");
            }

            return result;
        }

        /// <summary>
        /// Builds the major ticks in month mode.
        /// </summary>
        /// <param name="displayWidth">Width of the display.</param>
        /// <param name="climatologyMode"></param>
        private void BuildMonthMajorTicks(double displayWidth, bool climatologyMode = false)
        {
            // A non-positive width returns before any tick is built, leaving the cleared list
            // empty.
            if (displayWidth <= 0) return;

            // We don't want to tell each tick the exact date/time range it covers because we're going to
            // mess around with the layout a little.  So here's the code for building the first tick that
            // covers a whole year.
            var tickStart = TrackStartDate;
            // The first month tick runs from the track start, possibly mid-month, to 23:59:59 on
            // that month's last day, clamped to the track end.
            var rawTickEnd = EndOfCurrentMonth(tickStart);

            var tickEnd = rawTickEnd;
            if (tickEnd > TrackEndDate) tickEnd = TrackEndDate;
            var firstTick = new MajorTimeTick
            {
                TickType = MajorTimeTickType.Month,
                StartDate = tickStart,
                EndDate = tickEnd,
                LayoutStartX = DateToTrackOffset(tickStart, TrackStartDate, TrackEndDate, displayWidth),
                LayoutEndX = DateToTrackOffset(tickEnd, TrackStartDate, TrackEndDate, displayWidth),
                RenderedLabel = GenerateMonthLabel(tickStart, climatologyMode),
                RenderedLabelSize = GetMonthLabelSize(climatologyMode)
            };
            firstTick.BuildMinorTicks(this);
            _ticks.Add(firstTick);
            // Each following tick covers one calendar month. Ticks leave a one-second gap between
            // 23:59:59 and midnight, which is negligible in layout.
            while (tickEnd < TrackEndDate)
            {
                tickStart = StartOfNextMonth(tickEnd);
                rawTickEnd = EndOfCurrentMonth(tickStart);

                tickEnd = rawTickEnd;
                if (tickEnd > TrackEndDate) tickEnd = TrackEndDate;
                var tick = new MajorTimeTick
                {
                    TickType = MajorTimeTickType.Month,
                    StartDate = tickStart,
                    EndDate = tickEnd,
                    LayoutStartX = DateToTrackOffset(tickStart, TrackStartDate, TrackEndDate, displayWidth),
                    LayoutEndX = DateToTrackOffset(tickEnd, TrackStartDate, TrackEndDate, displayWidth),
                    RenderedLabel = GenerateMonthLabel(tickStart, climatologyMode),
                    RenderedLabelSize = GetMonthLabelSize(climatologyMode)
                };

                tick.BuildMinorTicks(this);
                _ticks.Add(tick);
            }
        }

        /// <summary>
        /// Keeps the input's Kind and uses DaysInMonth, so February ends on the 28th or 29th as the
        /// year requires.
        /// </summary>
        private DateTime EndOfCurrentMonth(DateTime currentDate)
        {
            return new DateTime(currentDate.Year, currentDate.Month,
                DateTime.DaysInMonth(currentDate.Year, currentDate.Month), 23, 59, 59, currentDate.Kind);
        }

        /// <summary>
        /// The result always has Kind Unspecified. Offsets are unaffected, because DateTime
        /// subtraction ignores Kind.
        /// </summary>
        private DateTime StartOfNextMonth(DateTime currentDate)
        {
            var nextMonthYear = currentDate.Year;
            var nextMonth = currentDate.Month + 1;

            // December rolls over to January of the following year.
            if (nextMonth == 13)
            {
                nextMonthYear++;
                nextMonth = 1;
            }

            return new DateTime(nextMonthYear, nextMonth, 1, 0, 0, 0);
        }

        /// <summary>
        /// Climatology month labels have no year, so they get the narrower month-only width.
        /// </summary>
        private Size GetMonthLabelSize(bool climatologyMode = false)
        {
            return climatologyMode ? new Size(TypicalMonLabelWidth, TypicalLabelHeight)
                                   : new Size(TypicalMonYrLabelWidth, TypicalLabelHeight);
        }

        private string GenerateMonthLabel(DateTime value, bool climatologyMode = false)
        {
            // A climatology label prints only the month, such as "May". A normal label adds the
            // two-digit year, such as "May-00".
            return climatologyMode ? value.ToString("MMM") : value.ToString("MMM-yy");
        }

        /// <summary>
        /// Builds the major ticks in day mode.
        /// </summary>
        private void BuildDayMajorTicks(double displayWidth, bool climatologyMode = false)
        {
            if (displayWidth <= 0) return;

            // We don't want to tell each tick the exact date/time range it covers because we're going to
            // mess around with the layout a little.  So here's the code for building the first tick that
            // covers a whole year.
            var tickStart = TrackStartDate;
            // The first day tick ends at 23:59:59 on the start day and is not clamped to the track
            // end.
            var tickEnd = new DateTime(tickStart.Year, tickStart.Month, tickStart.Day, 23, 59, 59);
            var firstTick = new MajorTimeTick
            {
                TickType = MajorTimeTickType.Day,
                StartDate = tickStart,
                EndDate = tickEnd,
                LayoutStartX = DateToTrackOffset(tickStart, TrackStartDate, TrackEndDate, displayWidth),
                LayoutEndX = DateToTrackOffset(tickEnd, TrackStartDate, TrackEndDate, displayWidth),
                RenderedLabel = GenerateDayLabel(tickStart, climatologyMode),
                RenderedLabelSize = GetDayLabelSize(climatologyMode)
            };
            firstTick.BuildMinorTicks(this);
            _ticks.Add(firstTick);
            while (tickEnd < TrackEndDate)
            {
                // Adding one second to 23:59:59 lands on midnight of the next day, which starts
                // the next tick.
                tickStart = tickEnd.AddSeconds(1);
                tickEnd = new DateTime(tickStart.Year, tickStart.Month, tickStart.Day, 23, 59, 59);

                // Only the final day tick is shortened to the track end.
                if (tickEnd > TrackEndDate) tickEnd = TrackEndDate;
                var tick = new MajorTimeTick
                {
                    TickType = MajorTimeTickType.Day,
                    StartDate = tickStart,
                    EndDate = tickEnd,
                    LayoutStartX = DateToTrackOffset(tickStart, TrackStartDate, TrackEndDate, displayWidth),
                    LayoutEndX = DateToTrackOffset(tickEnd, TrackStartDate, TrackEndDate, displayWidth),
                    RenderedLabel = GenerateDayLabel(tickStart, climatologyMode),
                    RenderedLabelSize = GetDayLabelSize(climatologyMode)
                };

                tick.BuildMinorTicks(this);
                _ticks.Add(tick);
            }
        }

        private Size GetDayLabelSize(bool climatologyMode = false)
        {
            return climatologyMode ? new Size(TypicalDayLabelWidth, TypicalLabelHeight)
                                   : new Size(TypicalDayMonYrLabelWidth, TypicalLabelHeight);
        }

        private string GenerateDayLabel(DateTime value, bool climatologyMode = false)
        {
            // A full day label looks like "Mon 01-May-00". Climatology shows only the two-digit
            // day, such as "01".
            return climatologyMode ? value.ToString("dd") : value.ToString("ddd dd-MMM-yy");
        }

        #endregion

        #region Climatology Mode

        private void ArrangeClimatology(Size arrangeBounds)
        {
            // The virtual dates must be set first, because TrackStartDate and TrackEndDate return
            // them in climatology mode and tick generation reads both.
            DetermineVDates();
            GenerateClimatologyTicks(arrangeBounds.Width);
        }
        /// <summary>
        /// Generates a path for the tick display for climatology.
        /// </summary>
        /// <param name="displayWidth">Width of the display.</param>
        private void GenerateClimatologyTicks(double displayWidth)
        {
            _ticks.Clear();
            // The virtual range is checked the same way as a normal range, and an empty range
            // draws no ticks.
            if (TrackEndDate <= TrackStartDate) return;

            if (ClimatologyIgnoreYear && ClimatologyIgnoreMonth)
            {
                // Day-only climatology reuses the normal day builder with year-free labels, so the
                // axis shows day numbers across one virtual month.
                BuildDayMajorTicks(displayWidth, true);
                return;
            }
            if (ClimatologyIgnoreYear && !ClimatologyIgnoreMonth)
            {
                // Month climatology reuses the month builder with month-name labels across the
                // virtual year.
                BuildMonthMajorTicks(displayWidth, true);
            }
        }

        /// <summary>
        /// This function converts start and end month and day values to dates in VYEAR and then deals with wrap-around.
        /// </summary>
        private void DetermineVDates()
        {
            if (ClimatologyIgnoreYear && ClimatologyIgnoreMonth)
            {
                // Equal start and end days also throw, so a valid day-only range always spans at
                // least two days.
                if (ClimatologyStartDay >= ClimatologyEndDay)
                    throw new Exception("Climatology timeline configuration is bad.  Start Day must be before end day.");
                // Days are placed in May of the virtual year, and the end gets one extra day so
                // the end day is fully covered. For example, days 1 to 31 become 1 May 2000 up to
                // 1 June 2000 at 00:00.
                _climatologyVStartDate = new DateTime(VStartYear, VStartMonth, ClimatologyStartDay, 0, 0, 0, DateTimeKind.Local);
                _climatologyVEndDate =
                    new DateTime(VStartYear, VStartMonth, ClimatologyEndDay, 0, 0, 0, DateTimeKind.Local).AddDays(1);
            }
            else if (ClimatologyIgnoreYear && !ClimatologyIgnoreMonth)
            {
                // Month mode places the start on its month and day in the virtual year. A day that
                // does not exist in that month, such as 31 April, makes the DateTime constructor
                // throw.
                _climatologyVStartDate = new DateTime(VStartYear, ClimatologyStartMonth, ClimatologyStartDay, 0, 0, 0,
                    DateTimeKind.Local);
                var endYear = VStartYear;
                // The range wraps into the next year when the end month comes before the start
                // month. For example, 1 November to 28 February becomes 1 November 2000 up to 1
                // March 2001. Identical start and end dates do not wrap and give a one-day range.
                if (ClimatologyEndMonth < ClimatologyStartMonth ||
                    (ClimatologyEndMonth == ClimatologyStartMonth &&
                     ClimatologyEndDay < ClimatologyStartDay))
                {
                    // Wrap around the year end.
                    endYear++;
                }
                // A wrapped end falls in 2001, which is not a leap year, so an end date of 29
                // February only works without wrapping.
                _climatologyVEndDate = new DateTime(endYear, ClimatologyEndMonth, ClimatologyEndDay, 0, 0, 0, DateTimeKind.Local).AddDays(1);
            }
        }


        /// <summary>
        /// 2000 is a leap year, so 29 February exists for unwrapped month-mode dates.
        /// </summary>
        private const int VStartYear = 2000;
        /// <summary>
        /// May has 31 days, so every day number from 1 to 31 is valid in day-only mode.
        /// </summary>
        private const int VStartMonth = 5;

        #endregion

        /// <summary>
        /// Maps a date linearly onto the track by its share of the range's ticks. For example, 6
        /// January in a range from 1 to 11 January on a 500 px track gives 250. Dates before the
        /// start give negative offsets, and callers return early when the range is empty so the
        /// division never sees zero.
        /// </summary>
        internal double DateToTrackOffset(DateTime point, DateTime start, DateTime end, double trackWidth)
        {
            double totalRange = end.Subtract(start).Ticks;
            double pointRange = point.Subtract(start).Ticks;

            return trackWidth / totalRange * pointRange;
        }

        /// <summary>
        /// Renders our label and line.
        /// </summary>
        /// <param name="dc">The drawing context.</param>
        private void RenderTicks(DrawingContext dc)
        {
            // Each major tick draws its own label and minor ticks, using this track for fonts,
            // brushes and metrics.
            foreach (var majorTick in _ticks)
            {
                majorTick.Render(dc, this);
            }

            // The hint is drawn last, so it sits on top of any tick drawing near the bottom edge.
            RenderTzHintLabel(dc);
        }

        /// <summary>
        /// One pen is created per instance and shared by every render of the hint separator.
        /// </summary>
        private readonly Pen _modeLinePen = new Pen(Brushes.LightGray, 1);
        private void RenderTzHintLabel(DrawingContext dc)
        {
            if (!ShowTrackTimezoneHint) return;

            // The hint text depends only on DisplayUtc. It reads "local" unless UTC display is on.
            var hintLabel = "(All times local)";
            if (DisplayUtc)
            {
                hintLabel = "(All times UTC)";
            }

            // Display mode hint
            var hintTypeface = new Typeface(LabelTypeface.FontFamily, LabelTypeface.Style, FontWeights.Bold,
                FontStretches.Normal);
            // The hint uses the label font's family and style, forced to bold, at the label size.
            var hintText = new FormattedText(hintLabel, LabelCultureInfo,
                LabelFlowDir, hintTypeface, LabelFontSize, LabelBrush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            // The text is centred horizontally, and its bottom sits 5 px above the control's
            // bottom edge.
            var centerX = ActualWidth / 2 - hintText.Width / 2;
            var topY = ActualHeight - (hintText.Height + 5);

            var location = new Point(centerX, topY);
            dc.DrawText(hintText, location);

            // A light grey separator runs 1 px above the hint text, inset 5 px from each side.
            var horizStart = new Point(5, topY - 1);
            var horizEnd = new Point(ActualWidth - 5, topY - 1);
            dc.DrawLine(_modeLinePen, horizStart, horizEnd);
        }

        /// <summary>
        /// The flow direction used when formatting labels.
        /// </summary>
        public const FlowDirection LabelFlowDir = FlowDirection.LeftToRight;

        /// <summary>
        /// The minimum spacing added to the typical width of each label.
        /// </summary>
        public const double MinSpacing = 10;

        /// <summary>
        /// The vertical offset from the top at which the track line is drawn.
        /// </summary>
        private const double TopOffset = 2;
    }
}
