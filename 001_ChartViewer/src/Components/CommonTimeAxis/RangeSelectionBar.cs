/*
 * A WPF control that keeps a selected subrange, SelectionMinimum to SelectionMaximum, inside the
 * range Minimum to Maximum, and shows it as a thumb on a canvas track. Each change to one of the
 * four range values, plus Loaded and SizeChanged, calls UpdateThumb. UpdateThumb turns the
 * selection into a pixel offset and width using Track.ActualWidth / (Maximum - Minimum), and
 * publishes them as ThumbOffset and ThumbWidth. Input flows the other way: OnApplyTemplate hooks
 * the RangeThumb drag events, and their pixel deltas are scaled back to range units before moving
 * the whole selection or one edge. Class command bindings map the ScrollBar line commands to
 * shifting the selection by LineIncrement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ChartViewer.Components.CommonTimeAxis
{
    /// <summary>
    /// This control has a horizontal bar containing a dragable 
    /// "thumb" with overall range indication, and a selectable 
    /// subrange within that range. You pass in a an overview of 
    /// the thumbs range. Normally you also bind the RangeOverview's 
    /// DataContext to the SelectionRange.
    /// </summary>
    [TemplatePart(Name = "PART_Thumb", Type = typeof(RangeThumb))]
    [TemplatePart(Name = "PART_LineUpButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_LineDownButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_Track", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_RangeOverviewContainer", Type = typeof(ContentControl))]
    public class RangeSelectionBar : Control
    {
        #region Dependency properties

        public static readonly DependencyProperty LineButtonWidthProperty =
            DependencyProperty.Register("LineButtonWidth", typeof(double), typeof(RangeSelectionBar), new PropertyMetadata(16.0));
        
        public double LineButtonWidth
        {
            get { return (double) GetValue(LineButtonWidthProperty); }
            set { SetValue(LineButtonWidthProperty, value); }
        }

        /// <summary>
        /// Step size in range units, not pixels, that LineUp adds and LineDown subtracts through
        /// MoveSelectionPreservingSize; defaults to 1.
        /// </summary>
        public static readonly DependencyProperty LineIncrementProperty =
            DependencyProperty.Register("LineIncrement", typeof(double), typeof(RangeSelectionBar), new PropertyMetadata(1.0));

        public double LineIncrement
        {
            get { return (double)GetValue(LineIncrementProperty); }
            set { SetValue(LineIncrementProperty, value); }
        }

        /// <summary>
        /// Smallest allowed gap between SelectionMinimum and SelectionMaximum, in range units. Only
        /// the CLR setters of those two properties enforce it; bindings and direct SetValue calls
        /// bypass those setters, as MoveSelectionPreservingSize does.
        /// </summary>
        public static readonly DependencyProperty MinimumSelectionSizeProperty =
            DependencyProperty.Register("MinimumSelectionSize", typeof(double), typeof(RangeSelectionBar), new PropertyMetadata(10.0));

        public double MinimumSelectionSize
        {
            get { return (double)GetValue(MinimumSelectionSizeProperty); }
            set { SetValue(MinimumSelectionSizeProperty, value); }
        }

        /// <summary>
        /// Largest allowed gap between the selection edges, in range units, enforced in the same
        /// CLR setters as MinimumSelectionSize.
        /// </summary>
        public static readonly DependencyProperty MaximumSelectionSizeProperty =
            DependencyProperty.Register("MaximumSelectionSize", typeof(double), typeof(RangeSelectionBar), new PropertyMetadata(40.0));

        public double MaximumSelectionSize
        {
            get { return (double)GetValue(MaximumSelectionSizeProperty); }
            set { SetValue(MaximumSelectionSizeProperty, value); }
        }

        /// <summary>
        /// Lower bound of the whole range; a change only redraws the thumb and does not re-clamp an
        /// existing selection.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(RangeSelectionBar), new PropertyMetadata(0.0, OnMinimumChanged));

        public double Minimum 
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public static readonly DependencyProperty MaximumProperty = 
            DependencyProperty.Register("Maximum", typeof(double), typeof(RangeSelectionBar), new PropertyMetadata(100.0, OnMaximumChanged));

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Lower selection edge, default 0; with SelectionMaximum defaulting to 20 the initial
        /// selection is 0 to 20 of 0 to 100.
        /// </summary>
        public static readonly DependencyProperty SelectionMinimumProperty =
            DependencyProperty.Register("SelectionMinimum", typeof(double), typeof(RangeSelectionBar), new PropertyMetadata(0.0, OnSelectionMinimumChanged));

        public double SelectionMinimum
        {
            get { return (double)GetValue(SelectionMinimumProperty); }
            set
            {
                // Clamps first against the other edge using the size limits, then against Minimum
                // and Maximum, so the bounds win. With Minimum 0, SelectionMaximum 20,
                // MinimumSelectionSize 10 and MaximumSelectionSize 40, setting 15 gives 10, and
                // setting -30 gives -20 and then 0.
                double val = value;

                // Forcibly respect MinimumSelectionSize.
                if (val >= SelectionMaximum - MinimumSelectionSize)
                {
                    val = SelectionMaximum - MinimumSelectionSize;
                }
                // Forcibly respect MaximumSelectionSize.
                else if (val <= SelectionMaximum - MaximumSelectionSize)
                {
                    val = SelectionMaximum - MaximumSelectionSize;
                }

                // Forcibly respect Minimum and Maximum.
                if (val <= Minimum)
                {
                    val = Minimum;
                }
                else if (val >= Maximum)
                {
                    val = Maximum;
                }

                // Because the bound check runs last it can undo the size rule: with
                // SelectionMaximum 5 and MinimumSelectionSize 10 the size step yields -5, the
                // bound lifts it to 0, and the gap ends up 5.
                SetValue(SelectionMinimumProperty, val);
            }
        }

        public static readonly DependencyProperty SelectionMaximumProperty =
            DependencyProperty.Register("SelectionMaximum", typeof(double), typeof(RangeSelectionBar), new PropertyMetadata(20.0, OnSelectionMaximumChanged));

        public double SelectionMaximum
        {
            get { return (double)GetValue(SelectionMaximumProperty); }
            set
            {
                // Mirror of the SelectionMinimum setter. With SelectionMinimum 0 and
                // MaximumSelectionSize 40, setting 70 gives 40; setting 5 with
                // MinimumSelectionSize 10 gives 10.
                double val = value;
                
                // Forcibly respect MinimumSelectionSize.
                if (val <= SelectionMinimum + MinimumSelectionSize)
                {
                    val = SelectionMinimum + MinimumSelectionSize;
                }
                // Forcibly respect MaximumSelectionSize.
                else if (val >= SelectionMinimum + MaximumSelectionSize)
                {
                    val = SelectionMinimum + MaximumSelectionSize;
                }

                // Forcibly respect Minimum and Maximum.
                if (val <= Minimum)
                {
                    val = Minimum;
                }
                else if (val >= Maximum)
                {
                    val = Maximum;
                }

                SetValue(SelectionMaximumProperty, val);
            }
        }

        /// <summary>
        /// Element supplied by the user; this class only stores it.
        /// </summary>
        public static readonly DependencyProperty RangeOverviewProperty =
            DependencyProperty.Register("RangeOverview", typeof(UIElement), typeof(RangeSelectionBar), new PropertyMetadata(null));

        public UIElement RangeOverview
        {
            get { return (UIElement)GetValue(RangeOverviewProperty); }
            set { SetValue(RangeOverviewProperty, value); }
        }

        /// <summary>
        /// Left pixel offset of the thumb from the track start; UpdateThumb overwrites it, so the
        /// default of 10 only holds until the first update.
        /// </summary>
        public static readonly DependencyProperty ThumbOffsetProperty =
            DependencyProperty.Register("ThumbOffset", typeof(double), typeof(RangeSelectionBar), new PropertyMetadata(10.0));

        public double ThumbOffset
        {
            get { return (double) GetValue(ThumbOffsetProperty); }
            set { SetValue(ThumbOffsetProperty, value); }
        }

        /// <summary>
        /// Thumb width in pixels, likewise recomputed by UpdateThumb from the selection span.
        /// </summary>
        public static readonly DependencyProperty ThumbWidthProperty =
            DependencyProperty.Register("ThumbWidth", typeof(double), typeof(RangeSelectionBar), new PropertyMetadata(30.0));

        public double ThumbWidth
        {
            get { return (double) GetValue(ThumbWidthProperty); }
            set { SetValue(ThumbWidthProperty, value); }
        }

        #endregion

        /// <summary>
        /// Class-level command bindings make every instance handle ScrollBar.LineUpCommand and
        /// LineDownCommand routed to it, without per-instance setup.
        /// </summary>
        static RangeSelectionBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RangeSelectionBar), new FrameworkPropertyMetadata(typeof(RangeSelectionBar)));

            // Register the "line up" and "line down" command implementations.
            
            var lineUpCommand = new CommandBinding()
                { Command = ScrollBar.LineUpCommand };

            lineUpCommand.Executed += new ExecutedRoutedEventHandler(RangeLineUpHandler);
            CommandManager.RegisterClassCommandBinding(typeof(RangeSelectionBar), lineUpCommand);

            var lineDownCommand = new CommandBinding()
                { Command = ScrollBar.LineDownCommand };

            lineDownCommand.Executed += new ExecutedRoutedEventHandler(RangeLineDownHandler);
            CommandManager.RegisterClassCommandBinding(typeof(RangeSelectionBar), lineDownCommand);
        }

        /// <summary>
        /// These four callbacks only redraw; none of them corrects an out-of-range selection.
        /// </summary>
        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RangeSelectionBar rsb)
            {
                rsb.UpdateThumb();
            }
        }

        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RangeSelectionBar rsb)
            {
                rsb.UpdateThumb();
            }
        }

        private static void OnSelectionMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RangeSelectionBar rsb)
            {
                rsb.UpdateThumb();
            }
        }

        private static void OnSelectionMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RangeSelectionBar rsb)
            {
                rsb.UpdateThumb();
            }
        }

        /// <summary>
        /// Filled from the template in OnApplyTemplate; they stay null until then, which makes the
        /// scale factors zero.
        /// </summary>
        protected Canvas Track { get; set; }
        protected RangeThumb Thumb { get; set; }

        public RangeSelectionBar()
        {
            Track = null;
            Thumb = null;
            IsUpperRangeExtentDragCaptured = false;
            IsLowerRangeExtentDragCaptured = false;
            // Loaded and SizeChanged recompute the thumb because Track.ActualWidth is only
            // meaningful after layout.
            Loaded += OnLoaded;
            this.SizeChanged += OnSizeChanged;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateThumb();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateThumb(); 
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Track = GetTemplateChild("PART_Track") as Canvas;
            Thumb = GetTemplateChild("PART_Thumb") as RangeThumb;
            // If either part is missing, no drag handlers are attached and the thumb cannot be
            // dragged.
            if (Track is null || Thumb is null) return;
            Thumb.DragDelta += ThumbDragDelta;
            Thumb.ExtentDragStarted += ThumbExtentDragStarted;
            Thumb.ExtentDragDelta += ThumbExtentDragDelta;
            Thumb.ExtentDragCompleted += ThumbExtentDragCompleted;
        }

        /// <summary>
        /// Moves the selection and preserves the selection size. This 
        /// is used by LineUp and LineDown, and a command you could 
        /// use in conjunction with a Slider.
        /// </summary>
        /// <param name="delta"></param>
        public void MoveSelectionPreservingSize(double delta)
        {
            // A zero delta leaves both edges and the thumb untouched.
            if (delta.Equals(0)) return;

            var oldMinimum = SelectionMinimum;
            var oldMaximum = SelectionMaximum;

            var deltaClip = delta;
            
            // Only the edge moving toward a bound is clipped. Example: Minimum 0, selection 3 to
            // 23, delta -5: 3 - 5 = -2 is at or below 0, so deltaClip becomes -3 and the selection
            // becomes 0 to 20.
            if (delta < 0)
            {
                if ((oldMinimum + delta) <= Minimum)
                {
                    deltaClip = -(oldMinimum - Minimum);
                }
                
                // The leading edge is written first, so between the two SetValue calls, each of
                // which triggers UpdateThumb, the selection is briefly wider, never inverted.
                // SetValue skips the setter clamps, so the width is kept exactly.
                SetValue(SelectionMinimumProperty, oldMinimum + deltaClip);
                SetValue(SelectionMaximumProperty, oldMaximum + deltaClip);
            }
            else
            {
                // Example: Maximum 100, selection 90 to 98, delta 5: 98 + 5 = 103 reaches the
                // bound, so deltaClip becomes 2 and the selection becomes 92 to 100.
                if ((oldMaximum + delta) >= Maximum)
                {
                    deltaClip = Maximum - oldMaximum;
                }
                
                SetValue(SelectionMaximumProperty, oldMaximum + deltaClip);
                SetValue(SelectionMinimumProperty, oldMinimum + deltaClip);
            }
        }

        /// <summary>
        /// Pixels per range unit. With a 400 px track over 0 to 100 this is 4.
        /// </summary>
        protected double ScreenUnitsPerViewportUnits
        {
            get 
            {
                if (Track is null) return 0;
                return Track.ActualWidth / (Maximum - Minimum);
            }
        }

        /// <summary>
        /// Range units per pixel, the inverse: 0.25 for a 400 px track over 0 to 100. It returns 0
        /// without a track, so drags then move nothing.
        /// </summary>
        protected double ViewportUnitsPerScreenUnit
        {
            get
            {
                if (Track is null) return 0;
                return (Maximum - Minimum) / Track.ActualWidth;
            }
        }

        /// <summary>
        /// Example: range 0 to 100, 400 px track, selection 10 to 30: offset 4 * 10 = 40 px, width
        /// 4 * 20 = 80 px.
        /// </summary>
        protected void UpdateThumb()
        {
            double thumbMinOffset = this.ScreenUnitsPerViewportUnits * (this.SelectionMinimum - this.Minimum);
            double thumbWidth = this.ScreenUnitsPerViewportUnits * (this.SelectionMaximum - this.SelectionMinimum);

            this.ThumbOffset = thumbMinOffset;
            this.ThumbWidth = thumbWidth;
        }

        /// <summary>
        /// Implementator of the Line Up command.
        /// </summary>
        private static void RangeLineUpHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The class binding passes the control as sender. Line up moves the selection toward
            // Maximum.
            var selectionBar = sender as RangeSelectionBar;
            selectionBar?.MoveSelectionPreservingSize(selectionBar.LineIncrement);
        }

        /// <summary>
        /// Implementator of the Line Down command.
        /// </summary>
        private static void RangeLineDownHandler(object sender, ExecutedRoutedEventArgs e)
        {
            var selectionBar = sender as RangeSelectionBar;
            // Line down negates the increment, moving the selection toward Minimum.
            selectionBar?.MoveSelectionPreservingSize(-selectionBar.LineIncrement);
        }

        /// <summary>
        /// Set between the start and the end of an edge drag by the extent handlers below;
        /// protected, so derived classes can read them.
        /// </summary>
        protected bool IsLowerRangeExtentDragCaptured { get; set; }
        protected bool IsUpperRangeExtentDragCaptured { get; set; }

        protected void ThumbDragDelta(object source, DragDeltaEventArgs e)
        {
            if (Track is null || Thumb is null) return;
            // Whole-thumb drag. A 20 px move at 0.25 units per pixel shifts both edges by 5,
            // keeping the width.
            MoveSelectionPreservingSize(e.Delta * ViewportUnitsPerScreenUnit);
        }

        private void ThumbExtentDragDelta(object source, ExtentDragDeltaEventArgs e)
        {
            // Edge drags go through the CLR setters, so size limits and bounds apply, unlike the
            // whole-thumb drag.
            if (e.Extent.Equals(ThumbExtent.Lower))
            {
                SelectionMinimum = SelectionMinimum + e.Delta * ViewportUnitsPerScreenUnit;
            }
            else if (e.Extent.Equals(ThumbExtent.Upper))
            {
                SelectionMaximum = SelectionMaximum + e.Delta * ViewportUnitsPerScreenUnit;
            }
        }

        /// <summary>
        /// Records which edge drag began; the matching completion handler clears the same flag.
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
    }
}
