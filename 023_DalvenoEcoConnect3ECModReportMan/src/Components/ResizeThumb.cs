/*
 * Drag handle that resizes a report element on a canvas. Its own VerticalAlignment and
 * HorizontalAlignment decide which edges it drags, and a handle aligned on both axes resizes both
 * ways. Each drag delta becomes a shrink amount, where positive shrinks and negative grows. The
 * moved edge is clamped to the container's MarginOffset. SetHeight and SetWidth then apply the
 * change while respecting MinHeight, MinWidth and the far margin limits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Dalveno.EcoConnect.EcoConnectFoundation;
using Dalveno.EcoConnect3.ECModReportManager.View;

namespace Dalveno.EcoConnect3.ECModReportManager.Components
{
    public class ResizeThumb : Thumb
    {

        public ResizeThumb()
        {
            DragDelta += ResizeThumb_DragDelta;
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var resizeThumb = sender as FrameworkElement;
            if(resizeThumb == null)
                return;

            var control = resizeThumb.FindParent<ContentPresenter>(2);
            var container = resizeThumb.FindParent<ReportTemplateContent>();
            var marginOffset = container.MarginOffset;

            var deltaVertical = 0.0;
            var deltaHorizontal = 0.0;
            var consideringOffsetTop = marginOffset.Top;
            switch (VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    // Take an element 100 high with MinHeight 20 and top 50, and drag its top down
                    // 30. The delta is 30, so top moves to 80 and height drops to 70. The Min caps
                    // the shrink at 80.
                    deltaVertical = Math.Min(e.VerticalChange, control.Height - control.MinHeight);

                    consideringOffsetTop = Canvas.GetTop(control) + deltaVertical;
                    // If the new top would cross the top margin, the delta is cut so the top lands
                    // exactly on the margin. The element can grow upward only that far.
                    if (consideringOffsetTop < marginOffset.Top)
                    {
                        deltaVertical = marginOffset.Top - Canvas.GetTop(control);
                        consideringOffsetTop = marginOffset.Top;
                    }

                    SetHeight(control, deltaVertical, container, marginOffset);
                    Canvas.SetTop(control, consideringOffsetTop);
                    break;
                case VerticalAlignment.Bottom:
                    consideringOffsetTop = Canvas.GetTop(control);
                    // The bottom edge keeps its top, and the pointer change is negated. Dragging
                    // down 15 gives a delta of -15, so the height grows by 15.
                    deltaVertical = Math.Min(-e.VerticalChange, control.Height - control.MinHeight);

                    SetHeight(control, deltaVertical, container, marginOffset);
                    Canvas.SetTop(control, consideringOffsetTop);
                    break;
            }

            switch (HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    deltaHorizontal = Math.Min(e.HorizontalChange, control.ActualWidth - control.MinWidth);
                    var left = Canvas.GetLeft(control) + deltaHorizontal;
                    // Same margin clamp as the top edge, applied to the left edge.
                    if (left < marginOffset.Left)
                    {
                        deltaHorizontal = marginOffset.Left - Canvas.GetLeft(control);
                        left = marginOffset.Left;
                    }

                    // Left is set before SetWidth because SetWidth reads Canvas.Left for its
                    // right-margin cap.
                    Canvas.SetLeft(control, left);
                    SetWidth(control, deltaHorizontal, container, marginOffset);
                    break;
                case HorizontalAlignment.Right:
                    
                    // Dragging left shrinks the element, down to MinWidth at most. Dragging right
                    // gives a negated delta, limited to the space left before the right margin.
                    // For example, with MaxWidth 800, margin 20, left 600 and width 100, the
                    // growth is at most 80.
                    if (e.HorizontalChange < 0)
                    {
                        deltaHorizontal = Math.Min(-e.HorizontalChange, control.ActualWidth - control.MinWidth);
                    }
                    else
                    {
                        deltaHorizontal = Math.Min(e.HorizontalChange, container.MaxWidth - marginOffset.Right - (Canvas.GetLeft(control) + control.ActualWidth)) * (-1.0);
                    }

                    SetWidth(control, deltaHorizontal, container, marginOffset);
                    break;
            }

            // Marks the routed drag event handled so it goes no further.
            e.Handled = true;
        }

        /// <summary>
        /// Subtracts the shrink amount only if the height stays strictly above MinHeight; otherwise
        /// the height is left as is. It then caps the height so the bottom edge stays within
        /// MaxHeight minus the bottom margin, but never below MinHeight.
        /// </summary>
        private static void SetHeight(ContentPresenter control, double deltaVertical, ReportTemplateContent container, Thickness marginOffset)
        {
            if (control.Height - deltaVertical > control.MinHeight)
            {
                control.Height -= deltaVertical;
            }

            if (Canvas.GetTop(control) + control.Height > (container.MaxHeight - marginOffset.Bottom))
            {
                control.Height = Math.Max(control.MinHeight, (container.MaxHeight - marginOffset.Bottom - Canvas.GetTop(control)));
            }
        }

        /// <summary>
        /// Width counterpart of SetHeight, using Canvas.Left and the right margin.
        /// </summary>
        private static void SetWidth(ContentPresenter control, double deltaHorizontal, ReportTemplateContent container, Thickness marginOffset)
        {
            if (control.Width - deltaHorizontal > control.MinWidth)
            {
                control.Width -= deltaHorizontal;
            }
            if ( Canvas.GetLeft(control) + control.Width > (container.MaxWidth - marginOffset.Right))
            {
                control.Width = Math.Max( control.MinWidth, (container.MaxWidth - marginOffset.Right - Canvas.GetLeft(control)));
            }
        }
    }
}
