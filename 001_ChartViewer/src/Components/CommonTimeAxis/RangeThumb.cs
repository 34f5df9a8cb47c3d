/*
 * A templated control that merges three WPF Thumb parts, a lower edge, an upper edge and a body,
 * into one set of events. Each inner thumb's start, delta and completion is relayed. The edge
 * thumbs raise Extent events tagged with ThumbExtent.Lower or Upper, and the body raises
 * DragStarted, DragDelta and DragCompleted. Only HorizontalChange is forwarded, so vertical motion
 * is dropped. Those three body events use event argument types declared in this namespace that
 * share names with the WPF primitives types. RangeSelectionBar subscribes to these events to move
 * the selection or one of its edges.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ChartViewer.Components.CommonTimeAxis
{
    /// <summary>
    /// This thumb is a vertical bar with 3 thumbs. The left and right 
    /// side are single pixel movable thumbs. The whole thumb is 
    /// draggable.
    /// </summary>
    [TemplatePart(Name = "PART_RangeLowerThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_RangeUpperThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_DragThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_CueAdorner", Type = typeof(UIElement))]
    public class RangeThumb : Control
    {
        /// <summary>
        /// Inner Thumb parts taken from the template; their drag events feed the relays below.
        /// </summary>
        private Thumb _rangeLowerThumb;
        private Thumb _rangeUpperThumb;
        private Thumb _rangeDragThumb;

        static RangeThumb()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RangeThumb), new FrameworkPropertyMetadata(typeof(RangeThumb)));
        }

        /// <summary>
        /// The template must supply all three named Thumb parts, because AttachHandlers
        /// dereferences each field without a null check.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _rangeLowerThumb = GetTemplateChild("PART_RangeLowerThumb") as Thumb;
            _rangeUpperThumb = GetTemplateChild("PART_RangeUpperThumb") as Thumb;
            _rangeDragThumb = GetTemplateChild("PART_DragThumb") as Thumb;
            AttachHandlers();
        }

        private void AttachHandlers()
        {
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

        #region Extent events

        /// <summary>
        /// Subscribers receive this control as source, not the inner Thumb that moved.
        /// </summary>
        public event ExtentDeltaEventHandler? ExtentDragDelta;
        public event ExtentDragStartedEventHandler? ExtentDragStarted;
        public event ExtentDragCompletedEventHandler? ExtentDragCompleted;
        public event DragDeltaEventHandler? DragDelta;
        public event DragStartedEventHandler? DragStarted;
        public event DragCompletedEventHandler? DragCompleted;

        /// <summary>
        /// Copies the delegate to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null invocation.
        /// </summary>
        protected void InvokeExtentDragDelta(ExtentDragDeltaEventArgs e)
        {
            ExtentDeltaEventHandler? extentDragDelta = ExtentDragDelta;
            if (extentDragDelta != null)
            {
                extentDragDelta(this, e);
            }
        }

        protected void InvokeExtentDragStarted(ExtentDragStartedEventArgs e)
        {
            ExtentDragStartedEventHandler? handler = ExtentDragStarted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void InvokeExtentDragCompleted(ExtentDragCompletedEventArgs e)
        {
            ExtentDragCompletedEventHandler? handler = ExtentDragCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Unlike the extent invokers, the body-drag invokers are public, so outside code can raise
        /// these events too.
        /// </summary>
        public void InvokeDragDelta(DragDeltaEventArgs e)
        {
            DragDeltaEventHandler? handler = DragDelta;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void InvokeDragStarted(DragStartedEventArgs e)
        {
            DragStartedEventHandler? handler = DragStarted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void InvokeDragCompleted(DragCompletedEventArgs e)
        {
            DragCompletedEventHandler? handler = DragCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Lower-edge handlers tag each relayed event with ThumbExtent.Lower; the upper-edge ones
        /// below use ThumbExtent.Upper.
        /// </summary>
        private void LowerThumbDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            InvokeExtentDragStarted(new ExtentDragStartedEventArgs(
                this, ThumbExtent.Lower));
        }

        private void LowerThumbDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Only the horizontal change is passed on; RangeSelectionBar converts it to range
            // units.
            InvokeExtentDragDelta(new ExtentDragDeltaEventArgs(
                this, ThumbExtent.Lower, e.HorizontalChange));
        }

        private void LowerThumbDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            InvokeExtentDragCompleted(new ExtentDragCompletedEventArgs(
                this, ThumbExtent.Lower));
        }

        private void UpperThumbDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            InvokeExtentDragStarted(new ExtentDragStartedEventArgs(
                this, ThumbExtent.Upper));
        }

        private void UpperThumbDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            InvokeExtentDragDelta(new ExtentDragDeltaEventArgs(
                this, ThumbExtent.Upper, e.HorizontalChange));
        }

        private void UpperThumbDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            InvokeExtentDragCompleted(new ExtentDragCompletedEventArgs(
                this, ThumbExtent.Upper));
        }

        /// <summary>
        /// The body thumb relays into this namespace's own args types, built with this control as
        /// Sender.
        /// </summary>
        private void DragThumbDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            InvokeDragStarted(new DragStartedEventArgs(this));
        }

        private void DragThumbDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            InvokeDragDelta(new DragDeltaEventArgs(this, e.HorizontalChange));
        }

        private void DragThumbDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            InvokeDragCompleted(new DragCompletedEventArgs(this));
        }

        #endregion
    }

    /// <summary>
    /// Handler for edge drags; Delta is the inner thumb's horizontal change in pixels.
    /// </summary>
    public delegate void ExtentDeltaEventHandler(object source, ExtentDragDeltaEventArgs e);

    public class ExtentDragDeltaEventArgs
    {
        public RangeThumb Sender { get; set; }
        public ThumbExtent Extent { get; set; }
        public double Delta { get; set; }

        public ExtentDragDeltaEventArgs(RangeThumb sender, ThumbExtent extent, double delta)
        {
            Sender = sender;
            Extent = extent;
            Delta = delta;
        }
    }

    public delegate void ExtentDragStartedEventHandler(object source, ExtentDragStartedEventArgs e);

    public class ExtentDragStartedEventArgs
    {
        public RangeThumb Sender { get; set; }
        public ThumbExtent Extent { get; set; }

        public ExtentDragStartedEventArgs(RangeThumb sender, ThumbExtent extent)
        {
            Sender = sender;
            Extent = extent;
        }
    }

    public delegate void ExtentDragCompletedEventHandler(object source, ExtentDragCompletedEventArgs e);

    public class ExtentDragCompletedEventArgs
    {
        public RangeThumb Sender { get; set; }
        public ThumbExtent Extent { get; set; }

        public ExtentDragCompletedEventArgs(RangeThumb sender, ThumbExtent extent)
        {
            Sender = sender;
            Extent = extent;
        }
    }

    /// <summary>
    /// Declaring DragDeltaEventArgs and its siblings in this namespace hides the same-named
    /// System.Windows.Controls.Primitives types for code in the namespace. That is why the handlers
    /// above spell out the full WPF names, and why RangeSelectionBar can read e.Delta.
    /// </summary>
    public delegate void DragDeltaEventHandler(object source, DragDeltaEventArgs e);

    public class DragDeltaEventArgs
    {
        public RangeThumb Sender { get; set; }
        public double Delta { get; set; }

        public DragDeltaEventArgs(RangeThumb sender, double delta)
        {
            Sender = sender;
            Delta = delta;
        }
    }

    /// <summary>
    /// Body drag start carries only the sender.
    /// </summary>
    public delegate void DragStartedEventHandler(object source, DragStartedEventArgs e);

    public class DragStartedEventArgs
    {
        public RangeThumb Sender { get; set; }

        public DragStartedEventArgs(RangeThumb sender)
        {
            Sender = sender;
        }
    }

    /// <summary>
    /// Body drag end likewise carries only the sender.
    /// </summary>
    public delegate void DragCompletedEventHandler(object source, DragCompletedEventArgs e);

    public class DragCompletedEventArgs
    {
        public RangeThumb Sender { get; set; }

        public DragCompletedEventArgs(RangeThumb sender)
        {
            Sender = sender;
        }
    }
}
