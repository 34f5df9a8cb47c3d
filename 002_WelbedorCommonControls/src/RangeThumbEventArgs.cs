/*
 * Argument objects for range-thumb drags. Each one records the RangeThumb that raised it. The
 * extent variants add which ThumbExtent is being dragged, and the delta variants carry the drag
 * amount. Values are stored exactly as passed to the constructor, and the properties stay settable
 * afterwards.
 */
namespace Welbedor.CommonControls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;

	public class DragCompletedEventArgs
	{
		public RangeThumb Sender { get; set; }

		public DragCompletedEventArgs(RangeThumb sender)
		{
			Sender = sender;
		}
	}

	public class DragStartedEventArgs
	{
		public RangeThumb Sender { get; set; }

		public DragStartedEventArgs(RangeThumb sender)
		{
			Sender = sender;
		}
	}

	public class DragDeltaEventArgs
	{
		public RangeThumb Sender { get; set; }
		/// <summary>
		/// The delta is kept as received; no range or sign is checked here.
		/// </summary>
		public double Delta { get; set; }

		public DragDeltaEventArgs(RangeThumb sender, double delta)
		{
			Sender = sender;
			Delta = delta;
		}
	}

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

	public class ExtentDragDeltaEventArgs
	{
		public RangeThumb Sender { get; set; }
		public ThumbExtent Extent { get; set; }
		public double Delta { get; set; }


		/// <summary>
		/// Same as DragDeltaEventArgs with the extent added, so a handler can tell which
		/// ThumbExtent of the thumb the delta applies to.
		/// </summary>
		public ExtentDragDeltaEventArgs(RangeThumb sender, ThumbExtent extent, double delta)
		{
			Sender = sender;
			Extent = extent;
			Delta = delta;
		}
	}
}
