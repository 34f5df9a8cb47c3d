/*
 * Turns the drag gestures of three template thumbs into events that a range selector can act on.
 * When a template is applied, the control looks up the lower, upper and center thumbs by part name
 * and subscribes to the start, move and stop drag events of each. The lower and upper thumb
 * handlers tag their events with ThumbExtent.Lower or ThumbExtent.Upper and raise the Extent
 * events. The center thumb raises the plain DragStarted, DragDelta and DragCompleted events. Every
 * raised event names this control as its source and passes only the horizontal part of a movement,
 * so a listener deals with one object and one axis whichever thumb moved.
 */
namespace Welbedor.CommonControls
{
    #region Using Directives

    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    #endregion

    /// <summary>
    /// Displays two <see cref="RangeSlider"/> thumbs at the low and high ends of the range slider, along with 
    /// a central dragger between the thumbs, and raises drag events for all three.
    /// </summary>
    [TemplatePart(Name = "PART_CueAdorner", Type = typeof (UIElement))]
    [TemplatePart(Name = "PART_DragThumb", Type = typeof (Thumb))]
    [TemplatePart(Name = "PART_RangeUpperThumb", Type = typeof (Thumb))]
    [TemplatePart(Name = "PART_RangeLowerThumb", Type = typeof (Thumb))]
    public class RangeThumb : Control
    {
        /// <summary>
        /// The lower thumb of the range slider.
        /// </summary>
        private Thumb _rangeLowerThumb;

        /// <summary>
        /// The upper thumb of the range slider.
        /// </summary>
        private Thumb _rangeUpperThumb;

        /// <summary>
        /// The dragging thumb between the <see cref="_rangeUpperThumb"/> and <see cref="_rangeLowerThumb"/>.
        /// </summary>
        private Thumb _rangeDragThumb;

        // Events

        /// <summary>
        /// Occurs when the high or low end of an extent thumb is dragged. Equivalent to
        /// the <see cref="System.Windows.Controls.Primitives.Thumb.DragDelta"/> event.
        /// </summary>
        public event ExtentDeltaEventHandler ExtentDragDelta;

        /// <summary>
        /// Occurs when the user drags the high or low end of a range thumb. Equivalent
        /// to the <see cref="System.Windows.Controls.Primitives.Thumb.DragStarted"/> event.
        /// </summary>
        public event ExtentDragStartedEventHandler ExtentDragStarted;

        /// <summary>
        /// Occurs when the user releases the range thumb after dragging the high
        /// and low end ends of the range thumb. Equivalent to the <see cref="System.Windows.Controls.Primitives.Thumb.DragCompleted"/>
        /// event.
        /// </summary>
        public event ExtentDragCompletedEventHandler ExtentDragCompleted;

        /// <summary>
        /// Occurs when the user drags the center dragger on the <see cref="RangeSlider"/>.
        /// </summary>
        public event DragDeltaEventHandler DragDelta;

        /// <summary>
        /// Occurs when the user starts to drag the center dragger on the <see cref="RangeSlider"/>.
        /// </summary>
        public event DragStartedEventHandler DragStarted;

        /// <summary>
        /// Occurs when the user stops dragging the center dragger on the <see cref="RangeSlider"/>.
        /// </summary>
        public event DragCompletedEventHandler DragCompleted;


        static RangeThumb()
        {
            // Points the default style key at RangeThumb itself, so WPF looks up the theme style
            // for this type, and with it the template that supplies the PART_ thumbs, instead of
            // using the plain Control style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RangeThumb), new FrameworkPropertyMetadata(typeof(RangeThumb)));
        }

        /// <summary>
        /// Builds a visual tree for the <see cref="RangeThumb"/> when a new
        /// template is applied.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Welbedor.CommonControls.RangeThumb", Justification = "The result of the conversion is irrelevant.")]
        public override void OnApplyTemplate()
        {
            // The base call comes first so the template's visual tree is in place before
            // GetTemplateChild searches it for the named parts.
            base.OnApplyTemplate();

            // Each as cast gives null for a part that is missing or is not a Thumb. The template
            // must supply all three parts as Thumb instances, because AttachHandlers subscribes to
            // each field directly.
            _rangeLowerThumb = GetTemplateChild("PART_RangeLowerThumb") as Thumb;
            _rangeUpperThumb = GetTemplateChild("PART_RangeUpperThumb") as Thumb;
            _rangeDragThumb = GetTemplateChild("PART_DragThumb") as Thumb;

            // Runs on every template application and subscribes to whichever Thumb instances the
            // latest template produced.
            AttachHandlers();
        }

        private void AttachHandlers()
        {
            // Each thumb gets its own three handlers. The handler that runs, not the sender
            // argument, decides which extent tag or which drag event is raised.
            _rangeLowerThumb.DragStarted += LowerThumbDragStarted;
            _rangeLowerThumb.DragDelta += LowerThumbDragDelta;
            _rangeLowerThumb.DragCompleted += LowerThumbDragCompleted;

            _rangeUpperThumb.DragStarted += UpperThumbDragStarted;
            _rangeUpperThumb.DragDelta += UpperThumbDragDelta;
            _rangeUpperThumb.DragCompleted += UpperThumbDragCompleted;

            _rangeDragThumb.DragStarted += DragThumbDragStarted;
            _rangeDragThumb.DragDelta += DragThumbDragDelta;
            _rangeDragThumb.DragCompleted += DragThumbDragCompleted;
        }

        /// <summary>
        /// Raises the <see cref="ExtentDragDelta"/> event. 
        /// </summary>
        /// <param name="e">The arguments for the event.</param>
        protected void InvokeExtentDragDelta(ExtentDragDeltaEventArgs e)
        {
            // Copying the delegate to a local before the null check means the call uses the list
            // that was checked, even if a handler unsubscribes between the two lines.
            ExtentDeltaEventHandler extentDragDelta = ExtentDragDelta;
            if (extentDragDelta != null)
                extentDragDelta(this, e);
        }

        /// <summary>
        /// Raises the <see cref="ExtentDragStarted"/> event. 
        /// </summary>
        /// <param name="e">The arguments for the event.</param>
        protected void InvokeExtentDragStarted(ExtentDragStartedEventArgs e)
        {
            ExtentDragStartedEventHandler extentDragStarted = ExtentDragStarted;
            if (extentDragStarted != null)
                extentDragStarted(this, e);
        }

        /// <summary>
        /// Raises the <see cref="ExtentDragCompleted"/> event. 
        /// </summary>
        /// <param name="e">The arguments for the event.</param>
        protected void InvokeExtentDragCompleted(ExtentDragCompletedEventArgs e)
        {
            ExtentDragCompletedEventHandler extentDragCompleted = ExtentDragCompleted;
            if (extentDragCompleted != null)
                extentDragCompleted(this, e);
        }

        /// <summary>
        /// Raises the <see cref="DragDelta"/> event. 
        /// </summary>
        /// <param name="e">The arguments for the event.</param>
        public void InvokeDragDelta(DragDeltaEventArgs e)
        {
            // These three raisers are public, so code outside the control can raise the center
            // drag events with arguments it builds itself, just as the center thumb handlers do.
            DragDeltaEventHandler dragDelta = DragDelta;
            if (dragDelta != null)
                dragDelta(this, e);
        }

        /// <summary>
        /// Raises the <see cref="DragStarted"/> event. 
        /// </summary>
        /// <param name="e">The arguments for the event.</param>
        public void InvokeDragStarted(DragStartedEventArgs e)
        {
            DragStartedEventHandler dragStarted = DragStarted;
            if (dragStarted != null)
                dragStarted(this, e);
        }

        /// <summary>
        /// Raises the <see cref="DragCompleted"/> event. 
        /// </summary>
        /// <param name="e">The arguments for the event.</param>
        public void InvokeDragCompleted(DragCompletedEventArgs e)
        {
            DragCompletedEventHandler dragCompleted = DragCompleted;
            if (dragCompleted != null)
                dragCompleted(this, e);
        }

        private void LowerThumbDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Only the extent tag differs between the lower and upper handlers. The inner Thumb's
            // arguments are dropped, so listeners get this control as the source and
            // ThumbExtent.Lower as the end being moved.
            InvokeExtentDragStarted(new ExtentDragStartedEventArgs(this, ThumbExtent.Lower));
        }

        private void LowerThumbDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Only HorizontalChange is forwarded, and VerticalChange is discarded. For example,
            // dragging the lower thumb 12 pixels left gives a HorizontalChange of -12, which is
            // raised as an extent delta of -12 for ThumbExtent.Lower.
            InvokeExtentDragDelta(new ExtentDragDeltaEventArgs(this, ThumbExtent.Lower, e.HorizontalChange));
        }

        private void LowerThumbDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // The inner arguments' total change and Canceled flag are not passed on. The
            // completion reports only that the lower end was released.
            InvokeExtentDragCompleted(new ExtentDragCompletedEventArgs(this, ThumbExtent.Lower));
        }

        private void UpperThumbDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            InvokeExtentDragStarted(new ExtentDragStartedEventArgs(this, ThumbExtent.Upper));
        }

        private void UpperThumbDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Same mapping as the lower thumb, tagged ThumbExtent.Upper: a 30 pixel drag to the
            // right arrives as an upper extent delta of 30.
            InvokeExtentDragDelta(new ExtentDragDeltaEventArgs(this, ThumbExtent.Upper, e.HorizontalChange));
        }

        private void UpperThumbDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            InvokeExtentDragCompleted(new ExtentDragCompletedEventArgs(this, ThumbExtent.Upper));
        }

        private void DragThumbDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // The center thumb raises the untagged drag events, which signal that the whole range
            // moves rather than one end.
            InvokeDragStarted(new DragStartedEventArgs(this));
        }

        private void DragThumbDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Forwards the horizontal change only, so a 5 pixel move to the left becomes a
            // DragDelta of -5 with this control as its source.
            InvokeDragDelta(new DragDeltaEventArgs(this, e.HorizontalChange));
        }

        private void DragThumbDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // As with the extent thumbs, the completion drops the inner Thumb's arguments and
            // reports only this control as the source.
            InvokeDragCompleted(new DragCompletedEventArgs(this));
        }
    }
}
