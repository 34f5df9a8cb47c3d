/*
 * Drag handle that moves a report element on a canvas. Each drag delta shifts the enclosing
 * ContentPresenter's Canvas.Left and Canvas.Top by the pointer change. It then clamps the position
 * so the element stays inside the ReportTemplateContent's MaxWidth and MaxHeight, less its
 * MarginOffset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect3.ECModReportManager.View;

namespace Dalveno.EcoConnect3.ECModReportManager.Components
{
    public class MoveThumb : Thumb
    {
        public MoveThumb()
        {
            DragDelta += MoveThumb_DragDelta;
        }

        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = sender as FrameworkElement;
            if(thumb == null)
                return;

            var control = thumb.FindParent<ContentPresenter>(2);
            var container = thumb.FindParent<ReportTemplateContent>();
            var marginOffset = container.MarginOffset;

            //set left and top based on changevalue
            var left = Canvas.GetLeft(control) + e.HorizontalChange;
            var top = Canvas.GetTop(control) + e.VerticalChange;

            // Left and top are held at the margins. Then the far edges are checked against the
            // size limits.
            if(left < marginOffset.Left)
                left = marginOffset.Left;
            if (top < marginOffset.Top)
                top = marginOffset.Top;

            // A right edge past the limit snaps back with a further 3-unit gap. For example, with
            // MaxWidth 800, right margin 20, width 100 and left 750, the new left is 780 - 100 - 3
            // = 677.
            if((left + control.Width) > (container.MaxWidth - marginOffset.Right))
                left = (container.MaxWidth - marginOffset.Right) - control.Width - 3;

            if ((top + control.Height) > (container.MaxHeight - marginOffset.Bottom))
                top = (container.MaxHeight - marginOffset.Bottom) - control.Height - 3;

            Canvas.SetLeft(control, left);
            Canvas.SetTop(control, top);
        }
    }
}
