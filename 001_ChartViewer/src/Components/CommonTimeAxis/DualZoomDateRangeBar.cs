/*
 * Templated WPF control that picks a sub-range: a thumb on a canvas track stands for the window
 * from SelectionMinimum to SelectionMaximum inside the numeric extent from Minimum to Maximum.
 * Dragging the thumb body shifts the whole window, dragging either edge resizes it within
 * MinimumSelectionSize and MaximumSelectionSize, and the scroll bar line commands step it by
 * LineIncrement. Each change to the extent or selection, and each load or resize, runs
 * UpdateThumb, which turns the selection into ThumbOffset and ThumbWidth in track pixels. The date
 * properties are used by the calendar command, which opens a modal dialog seeded from them and
 * writes the chosen start and end back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using FirstFloor.ModernUI.Windows.Controls;
using Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels;

namespace ChartViewer.Components.CommonTimeAxis
{
    [TemplatePart(Name = "PART_Thumb", Type = typeof(RangeThumb))]
    [TemplatePart(Name = "PART_LineUpButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_LineDownButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_Track", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_RangeOverviewContainer", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_ZoomInBtn", Type = typeof(ModernButton))]
    [TemplatePart(Name = "PART_ZoomOutBtn", Type = typeof(ModernButton))]
    [TemplatePart(Name = "PART_CalendarBtn", Type = typeof(ModernButton))]
    public class DualZoomDateRangeBar : Control
    {
        /// <summary>
        /// Registered in the static constructor rather than inline. Minimum, Maximum,
        /// SelectionMinimum and SelectionMaximum get the OnSelectionChanged callback; the size,
        /// increment and thumb properties get none.
        /// </summary>
        public static readonly DependencyProperty LineButtonWidthProperty;
        public static readonly DependencyProperty LineIncrementProperty;
        public static readonly DependencyProperty MinimumSelectionSizeProperty;
        public static readonly DependencyProperty MaximumSelectionSizeProperty;
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty SelectionMinimumProperty;
        public static readonly DependencyProperty SelectionMaximumProperty;
        public static readonly DependencyProperty ThumbOffsetProperty;
        public static readonly DependencyProperty ThumbWidthProperty;

        /// <summary>
        /// A single static command shared by all instances. Each instance binds it in its
        /// constructor to open the date dialog, and it is always enabled.
        /// </summary>
        public static RoutedUICommand OpenCalendarsCommand { get; set; }= new RoutedUICommand("OpenCalendarsCommand", "OpenCalendarsCommand", typeof(DualZoomDateRangeBar));

        public static readonly DependencyProperty RangeOverviewProperty =
            DependencyProperty.Register("RangeOverview", typeof(UIElement), typeof(DualZoomDateRangeBar),
                new PropertyMetadata(null));

        /// <summary>
        /// Within this class these are read only by DoOpenCalendars, which passes them to the
        /// dialog view model as MinDate and MaxDate.
        /// </summary>
        public static readonly DependencyProperty MinDateLocalProperty =
            DependencyProperty.Register(nameof(MinDateLocal), typeof(DateTime), typeof(DualZoomDateRangeBar),
                new FrameworkPropertyMetadata(new DateTime(1985, 1, 1),
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The DateTime.Now default is evaluated once, when the class is initialized, so every
        /// instance shares that moment rather than the time it was created.
        /// </summary>
        public static readonly DependencyProperty MaxDateLocalProperty =
            DependencyProperty.Register(nameof(MaxDateLocal), typeof(DateTime), typeof(DualZoomDateRangeBar),
                new FrameworkPropertyMetadata(DateTime.Now,
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// Both defaults are read from DateTime.Now once at class initialization, so for every
        /// instance the default start sits about three days before the default end.
        /// </summary>
        public static readonly DependencyProperty SelectedStartTimeProperty =
            DependencyProperty.Register(nameof(SelectedStartTime), typeof(DateTime), typeof(DualZoomDateRangeBar),
                new UIPropertyMetadata(DateTime.Now.AddDays(-3)));

        public static readonly DependencyProperty SelectedEndTimeProperty =
            DependencyProperty.Register(nameof(SelectedEndTime), typeof(DateTime), typeof(DualZoomDateRangeBar),
                new UIPropertyMetadata(DateTime.Now));



        public DateTime MinDateLocal
        {
            get => (DateTime)GetValue(MinDateLocalProperty);
            set => SetValue(MinDateLocalProperty, value);

        }

        public DateTime MaxDateLocal
        {
            get => (DateTime)GetValue(MaxDateLocalProperty);
            set => SetValue(MaxDateLocalProperty, value);
        }
        public DateTime SelectedStartTime
        {
            get => (DateTime)GetValue(SelectedStartTimeProperty);
            set => SetValue(SelectedStartTimeProperty, value);
        }
        public DateTime SelectedEndTime
        {
            get => (DateTime)GetValue(SelectedEndTimeProperty);
            set => SetValue(SelectedEndTimeProperty, value);
        }

        /// <summary>
        /// CanExecute handler for OpenCalendarsCommand. The command is always available, and
        /// marking the event handled stops the query from routing further.
        /// </summary>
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
        /// Copies the four date properties into a fresh view model and shows the dialog modally.
        /// Start and end are written back only when ShowDialog returns true, which happens when the
        /// OK handler sets DialogResult; closing the dialog any other way leaves the selection
        /// untouched.
        /// </summary>
        private void DoOpenCalendars()
        {
            var viewModel = new DateRangeSelectorViewModel
            {
                MinDate = MinDateLocal,
                MaxDate = MaxDateLocal,
                StartDate = SelectedStartTime,
                EndDate = SelectedEndTime
            };
            var dlg = new DateSelectDlg(viewModel);
            if (dlg.ShowDialog() == true)
            {
                // GetValueOrDefault turns a cleared date into default(DateTime), which is
                // DateTime.MinValue, rather than keeping the previous selection.
                SelectedStartTime = viewModel.StartDate.GetValueOrDefault();
                SelectedEndTime = viewModel.EndDate.GetValueOrDefault();
            }


        }

        static DualZoomDateRangeBar()
        {
            LineButtonWidthProperty = DependencyProperty.Register("LineButtonWidth",
                typeof(double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((double)16.0));

            LineIncrementProperty = DependencyProperty.Register("LineIncrement",
                typeof(double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((double)1.0));

            MinimumSelectionSizeProperty = DependencyProperty.Register("MinimumSelectionSize",
                typeof(double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((double)10.0));

            MaximumSelectionSizeProperty = DependencyProperty.Register("MaximumSelectionSize",
                typeof(double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((double)40.0));

            // Changing the extent or the selection repositions the thumb through
            // OnSelectionChanged. The defaults give an extent of 0 to 100 with a selection of 0 to
            // 20, which is within the 10 to 40 size limits.
            MinimumProperty = DependencyProperty.Register("Minimum",
                typeof(double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((double)0,
                    new PropertyChangedCallback(OnSelectionChanged)));

            MaximumProperty = DependencyProperty.Register("Maximum",
                typeof(double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata((double)100,
                    new PropertyChangedCallback(OnSelectionChanged)));


            SelectionMinimumProperty = DependencyProperty.Register("SelectionMinimum",
                typeof(double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata(0d,
                    new PropertyChangedCallback(OnSelectionChanged)));

            SelectionMaximumProperty = DependencyProperty.Register("SelectionMaximum",
                typeof(double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata(20d,
                    new PropertyChangedCallback(OnSelectionChanged)));

            //
            // Set the default inner thumb offset
            ThumbOffsetProperty = DependencyProperty.Register("ThumbOffset",
                typeof(double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata(10d));

            //
            // Set the inner thumb "handle" width. 
            ThumbWidthProperty = DependencyProperty.Register("ThumbWidth",
                typeof(double),
                typeof(DualZoomDateRangeBar),
                new PropertyMetadata(30d));

            //
            // Atttach the slider style/template to this control
            //
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DualZoomDateRangeBar), 
                new FrameworkPropertyMetadata(typeof(DualZoomDateRangeBar)));

            // Class-level bindings make every instance handle the scroll bar line commands raised
            // within it. LineUp moves the selection forward by LineIncrement, and LineDown moves
            // it back.
            var lineUpCmdBinding = new CommandBinding
            {
                Command = ScrollBar.LineUpCommand
            };
            lineUpCmdBinding.Executed += RangeLineUpHandler;

            CommandManager.RegisterClassCommandBinding(typeof(DualZoomDateRangeBar), lineUpCmdBinding);

            var lineDownCmdBinding = new CommandBinding
            {
                Command = ScrollBar.LineDownCommand
            };
            lineDownCmdBinding.Executed += RangeLineDownHandler;

            CommandManager.RegisterClassCommandBinding(typeof(DualZoomDateRangeBar), lineDownCmdBinding);
        }

        /// <summary>
        /// Recomputes the thumb geometry whenever the extent or either selection bound changes.
        /// This includes changes made through SetValue, which skip the clamping setters.
        /// </summary>
        private static void OnSelectionChanged(DependencyObject d,
                                               DependencyPropertyChangedEventArgs e)
        {
            (d as DualZoomDateRangeBar)?.UpdateThumb();
        }

        public double LineButtonWidth
        {
            get => (double)GetValue(LineButtonWidthProperty);
            set => SetValue(LineButtonWidthProperty, value);
        }

        public double LineIncrement
        {
            get => (double)GetValue(LineIncrementProperty);
            set => SetValue(LineIncrementProperty, value);
        }

        public double MinimumSelectionSize
        {
            get => (double)GetValue(MinimumSelectionSizeProperty);
            set => SetValue(MinimumSelectionSizeProperty, value);
        }

        public double MaximumSelectionSize
        {
            get => (double)GetValue(MaximumSelectionSizeProperty);
            set => SetValue(MaximumSelectionSizeProperty, value);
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
        /// The CLR setter clamps the value, but bindings, styles and direct SetValue calls bypass
        /// it. Only code that assigns this property gets the clamping.
        /// </summary>
        public double SelectionMinimum
        {
            get => (double)GetValue(SelectionMinimumProperty);
            set
            {
                // First keeps the width within the size limits against the current
                // SelectionMaximum, then forces the result into the extent, so the extent step
                // wins. With SelectionMaximum 20 and sizes 10 and 40, 15 becomes 10, and -30
                // becomes -20 and then 0 at Minimum 0. With SelectionMaximum 5, 2 becomes -5 and
                // then 0, leaving a width of 5, below the minimum size.
                double minimumValidValue = value;
                if (value >= (SelectionMaximum - MinimumSelectionSize))
                {
                    minimumValidValue = SelectionMaximum - MinimumSelectionSize;
                }
                else if (value <= (SelectionMaximum - MaximumSelectionSize))
                {
                    minimumValidValue = SelectionMaximum - MaximumSelectionSize;
                }

                if (minimumValidValue <= Minimum)
                {
                    minimumValidValue = Minimum;
                }
                else if (minimumValidValue >= Maximum)
                {
                    minimumValidValue = Maximum;
                }                
                SetValue(SelectionMinimumProperty, minimumValidValue);
            }
        }

        public double SelectionMaximum
        {
            get => (double)GetValue(SelectionMaximumProperty);
            set
            {
                // Mirror of the SelectionMinimum setter, measured from the current
                // SelectionMinimum. With SelectionMinimum 70, Maximum 100 and sizes 10 and 40, 120
                // is cut to 110 by the maximum size and then to 100 by the extent; 75 is raised to
                // 80.
                double maximumValidValue = value;
                if (value <= (SelectionMinimum + MinimumSelectionSize))
                {
                    maximumValidValue = SelectionMinimum + MinimumSelectionSize;
                }
                else if (value >= (SelectionMinimum + MaximumSelectionSize))
                {
                    maximumValidValue = SelectionMinimum + MaximumSelectionSize;
                }

                if (maximumValidValue <= Minimum)
                {
                    maximumValidValue = Minimum;
                }
                else if (maximumValidValue >= Maximum)
                {
                    maximumValidValue = Maximum;
                }

                SetValue(SelectionMaximumProperty, maximumValidValue);
            }
        }

        public UIElement RangeOverview
        {
            get => (UIElement)GetValue(RangeOverviewProperty);
            set => SetValue(RangeOverviewProperty, value);
        }

        /// <summary>
        /// Defines the offset from the extent minimum that the
        /// range thumb (the slider) should begin at.
        /// </summary>
        public double ThumbOffset
        {
            get => (double)GetValue(ThumbOffsetProperty);
            set => SetValue(ThumbOffsetProperty, value);
        }

        /// <summary>
        /// This property indicates how wide the range thumb
        /// should be.
        /// </summary>
        public double ThumbWidth
        {
            get => (double)GetValue(ThumbWidthProperty);
            set => SetValue(ThumbWidthProperty, value);
        }

        /// <summary>
        /// Both stay null until OnApplyTemplate finds PART_Track and PART_Thumb. Until then the
        /// scale properties return 0 and the drag handlers are not attached.
        /// </summary>
        protected Canvas Track { get; set; }
        protected RangeThumb Thumb { get; set; }

        public DualZoomDateRangeBar()
            : base()
        {
            Track = null;
            Thumb = null;
            IsUpperRangeExtentDragCaptured = false;
            IsLowerRangeExtentDragCaptured = false;

            // Loaded and SizeChanged both recompute the thumb, because the pixel mapping depends
            // on the track's ActualWidth, which is 0 before layout and changes with every resize.
            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;
            // Per-instance binding for the static OpenCalendarsCommand, so the command is handled
            // when it routes through this control's element tree.
            CommandBindings.Add(new CommandBinding(OpenCalendarsCommand, ExecOpenCalendarsCommand, EnableOpenCalendars));
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateThumb();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateThumb();
        }

        protected ModernButton _zoomInBtn;
        protected ModernButton _zoomOutBtn;
        protected ModernButton _calDlgBtn;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both parts are required. If either is missing, the method returns before hooking
            // drag events or looking up the zoom and calendar buttons, so dragging then does
            // nothing.
            Track = GetTemplateChild("PART_Track") as Canvas;
            Thumb = GetTemplateChild("PART_Thumb") as RangeThumb;

            if (Track == null || Thumb == null)
            {
                return;
            }

            // Body drags move the whole selection. Edge drags resize it, and the start and
            // completion of each edge drag are tracked in the capture flags.
            Thumb.DragDelta += ThumbDragDelta;
            Thumb.ExtentDragStarted += ThumbExtentDragStarted;
            Thumb.ExtentDragDelta += ThumbExtentDragDelta;
            Thumb.ExtentDragCompleted += ThumbExtentDragCompleted;
            _zoomInBtn = GetTemplateChild("PART_ZoomInBtn") as ModernButton;
            _zoomOutBtn = GetTemplateChild("PART_ZoomOutBtn") as ModernButton;
            _calDlgBtn = GetTemplateChild("PART_CalendarBtn") as ModernButton;
        }

        /// <summary>
        /// Shifts the selection by delta and preserves the distance
        /// between Minimum and Maximum.
        /// </summary>
        /// <param name="delta">The amount to move the selection.</param>
        public void MoveSelectionPreservingSize(double delta)
        {
            // Only an exact zero is a no-op; any other value, however small, goes through the
            // clamping below.
            if (delta.Equals(0d))
            {
                return;
            }

            double lowerBound = SelectionMinimum;
            double upperBound = SelectionMaximum;
            double moveDistance = delta;

            //
            // Move the lower some place between
            // the inner and outer bound
            if (delta < 0)
            {
                // Clamps the move so the lower bound stops at Minimum. With Minimum 0 and a
                // selection of 3 to 23, a delta of -5 becomes -3, giving 0 to 20.
                if ((lowerBound + delta) <= Minimum)
                {
                    moveDistance = -(lowerBound - Minimum);
                }

                // When moving the lower bound to the left it seemed
                // best to move upper bound by the same amount (thus
                // preserving the selection size).
                SetValue(SelectionMinimumProperty, lowerBound + moveDistance);
                // Both bounds move by the same amount. Each SetValue fires OnSelectionChanged, so
                // the thumb is repositioned after each of the two writes.
                SetValue(SelectionMaximumProperty, upperBound + moveDistance);
            }
            //
            // Move the upper bound by moveDistance
            else
            {
                // Symmetric clamp at the top: with Maximum 100 and a selection of 70 to 90, a
                // delta of 15 becomes 10, giving 80 to 100.
                if ((upperBound + delta) >= Maximum)
                {
                    moveDistance = Maximum - upperBound;
                }

                // SetValue is used instead of the property setters because each setter clamps
                // against the other bound's old value. Moving 10 to 40 forward by 30 through the
                // SelectionMaximum setter first would cut 70 down to 50, the old minimum plus the
                // maximum size.
                SetValue(SelectionMaximumProperty, upperBound + moveDistance);
                SetValue(SelectionMinimumProperty, lowerBound + moveDistance);
            }
        }

        /// <summary>
        /// This helper property is used to calculate where on the
        /// track the thumb should be placed.
        /// </summary>
        protected double ScreenUnitsPerViewportUnits
        {
            // Pixels per selection unit: a 500-pixel track over an extent of 0 to 100 gives 5. If
            // Maximum equals Minimum, the double division yields infinity, or NaN when the width
            // is also 0, instead of throwing.
            get
            {
                if (Track == null)
                {
                    return 0;
                }

                return Track.ActualWidth / (Maximum - Minimum);
            }
        }

        /// <summary>
        /// This helper property is used to calculate where on the
        /// track the thumb should be placed.
        /// </summary>
        protected double ViewportUnitsPerScreenUnit
        {
            // Inverse of the above, used to turn pixel drag distances into selection units. The
            // same 500-pixel track gives 0.2 units per pixel.
            get
            {
                if (Track == null)
                {
                    return 0;
                }

                return (Maximum - Minimum) / Track.ActualWidth;
            }
        }

        /// <summary>
        /// This method is used to position the inner selection slider.
        /// </summary>
        protected void UpdateThumb()
        {
            // The offset is measured from Minimum, not from zero: on a 500-pixel track over 0 to
            // 100, a selection of 10 to 30 gives an offset of 50 and a width of 100 pixels. Before
            // the template is applied, both come out as 0.
            double newThumbOffset = ScreenUnitsPerViewportUnits * (SelectionMinimum - Minimum);
            double thumbWidth = ScreenUnitsPerViewportUnits * (SelectionMaximum - SelectionMinimum);

            ThumbOffset = newThumbOffset;
            ThumbWidth = thumbWidth;
        }

        /// <summary>
        /// Moves the selection forward by LineIncrement
        /// </summary>
        private static void RangeLineUpHandler(object sender, ExecutedRoutedEventArgs e)
        {
            DualZoomDateRangeBar drb = sender as DualZoomDateRangeBar;
            drb?.MoveSelectionPreservingSize(drb.LineIncrement);
        }

        /// <summary>
        /// Moves the selection back by one LineIncrement
        /// </summary>
        private static void RangeLineDownHandler(object sender, ExecutedRoutedEventArgs e)
        {
            DualZoomDateRangeBar drb = sender as DualZoomDateRangeBar;
            // LineDown negates the increment, so it takes the lower-bound clamp in
            // MoveSelectionPreservingSize.
            drb?.MoveSelectionPreservingSize(-drb.LineIncrement);
        }

        /// <summary>
        /// Set by ThumbExtentDragStarted and cleared by ThumbExtentDragCompleted for the matching
        /// edge.
        /// </summary>
        protected bool IsLowerRangeExtentDragCaptured { get; set; }
        protected bool IsUpperRangeExtentDragCaptured { get; set; }

        protected void ThumbDragDelta(object source, DragDeltaEventArgs e)
        {
            if (Track == null || Thumb == null)
            {
                return;
            }

            // Converts the drag distance from pixels to selection units and moves the whole
            // window. Dragging 25 pixels on a 500-pixel track over 0 to 100 shifts the selection
            // by 5.
            MoveSelectionPreservingSize(e.Delta * ViewportUnitsPerScreenUnit);
        }

        private void ThumbExtentDragDelta(object source, ExtentDragDeltaEventArgs e)
        {
            if (e.Extent.Equals(ThumbExtent.Lower))
            {
                // Edge drags go through the clamping setters, so this read-modify-write keeps the
                // width between the size limits and inside the extent. Dragging past a limit
                // leaves the edge pinned there.
                SelectionMinimum += e.Delta * ViewportUnitsPerScreenUnit;
            }
            else if (e.Extent.Equals(ThumbExtent.Upper))
            {
                SelectionMaximum += e.Delta * ViewportUnitsPerScreenUnit;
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
            // Clears the flag for whichever edge finished; an extent other than Lower or Upper
            // changes nothing.
            if (e.Extent.Equals(ThumbExtent.Lower))
            {
                IsLowerRangeExtentDragCaptured = false;
            }
            else if (e.Extent.Equals(ThumbExtent.Upper))
            {
                IsUpperRangeExtentDragCaptured = false;
            }
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            return base.MeasureOverride(constraint);
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            return base.ArrangeOverride(arrangeBounds);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            
            // Define the text format:
            var NormalTypeface = new Typeface(
                new FontFamily("Arial"), 
                FontStyles.Normal, 
                FontWeights.Normal, 
                FontStretches.Normal);
            
            FormattedText formattedText = new FormattedText(
                "Testing 1234",
                System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                NormalTypeface,
                10, 
                Brushes.Black,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);


            Point pt = new Point(20, 20);

            drawingContext.DrawText(formattedText, pt);

        }
    }
}
