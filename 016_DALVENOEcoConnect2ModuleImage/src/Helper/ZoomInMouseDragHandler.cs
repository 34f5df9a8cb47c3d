using System;
using System.Windows;
using System.Windows.Input;
using DALVENO.EcoConnect2.Module.Image.component;
namespace DALVENO.EcoConnect2.Module.Image.Helper
{
    class ZoomInMouseDragHandler : IMouseDragHandler
    {
        #region Private fields
        private double initialLeftOffest;
        private double initialTopOffset;
        #endregion
        public void OnDrag(ImageControl viewer, MouseButton button, Point initialLocation, Point currentLocation)
        {
            if (button != MouseButton.Left)
                return;

            Rect rect = GetClippedRect(initialLocation, currentLocation, viewer);
            viewer.MoveMarquee(rect);
        }
        /// <summary>
        /// Calculate the clipped (to image bounds) rect for specified mouse points
        /// </summary>
        /// <param name="initialLocation">initial mouse point</param>
        /// <param name="currentLocation">current mouse point</param>
        /// <returns></returns>
        private Rect GetClippedRect(Point initialLocation, Point currentLocation, ImageControl viewer)
        {
            Point img_point1 = ClipToBounds(initialLocation, viewer);
            Point img_point2 = ClipToBounds(currentLocation, viewer);
            return new Rect()
            {
                X = img_point1.X < img_point2.X ? img_point1.X : img_point2.X,
                Y = img_point1.Y < img_point2.Y ? img_point1.Y : img_point2.Y,
                Height = Math.Abs(img_point2.Y - img_point1.Y),
                Width = Math.Abs(img_point2.X - img_point1.X),
            };
        }

        private Point ClipToBounds(Point point, ImageControl viewer)
        {
            double img_left = Math.Max((viewer.ActualWidth - viewer.ImageRenderedSize.Width) / 2, 0);
            double img_top = Math.Max((viewer.ActualHeight - viewer.ImageRenderedSize.Height) / 2, 0);
            Point clipped_point = new Point(Math.Max(point.X, img_left), Math.Max(point.Y, img_top));

            double img_right = Math.Min(viewer.ActualWidth, viewer.ImageRenderedSize.Width + img_left);
            double img_bottom = Math.Min(viewer.ActualHeight, viewer.ImageRenderedSize.Height + img_top);
            return new Point(Math.Min(clipped_point.X, img_right), Math.Min(clipped_point.Y, img_bottom));
        }

        public void OnDragStart(ImageControl viewer, MouseButton button, Point initialLocation)
        {
            this.initialLeftOffest = viewer.LeftOffset;
            this.initialTopOffset = viewer.TopOffset;
            viewer.CreateMarquee();
        }
        public void OnDragRelease(ImageControl viewer, Point initialLocation, Point currentLocation)
        {
            Rect clipped_rect = GetClippedRect(initialLocation, currentLocation, viewer);

            double left = Math.Min(-(viewer.ActualWidth - viewer.ImageRenderedSize.Width) / 2, 0);
            double top = Math.Min(-(viewer.ActualHeight - viewer.ImageRenderedSize.Height) / 2, 0);
            Rect crop_rect = new Rect(clipped_rect.TopLeft, clipped_rect.BottomRight);
            crop_rect.Offset(left, top);

            double v_ratio = viewer.ViewportActualSize.Width / viewer.ViewportActualSize.Height;
            if (v_ratio > 1)
            {
                if (crop_rect.Height * v_ratio > crop_rect.Width)
                    crop_rect.Width = crop_rect.Height * v_ratio;
                else
                    crop_rect.Height = crop_rect.Width / v_ratio;
            }
            else
            {
                if (crop_rect.Width / v_ratio > crop_rect.Height)
                    crop_rect.Height = crop_rect.Width / v_ratio;
                else
                    crop_rect.Width = crop_rect.Height * v_ratio;
            }

            viewer.DestroyMarquee();

            double new_zoom = viewer.Zoom;

            // at this point crop_rect gives the area in the originally scaled image to zoom to (fit to viewer)
            // This originally scaled image by definition will accommodate a whole image at a scale between 0.1 and 1
            // crop_rect's scale wrt this image tells us how much more it needs to be zoomed to show the px's of the underlying
            // image (which, at best, match exactly with the screen's px's)

            // viewer's actual size / crop rect's size
            double fill_ratio = viewer.ViewportActualSize.Height / crop_rect.Height;
            new_zoom *= fill_ratio;

            // now overload crop_rect's size with the absolute location of the offset (in the originally scaled image)
            double left_abs = (viewer.LeftOffset + crop_rect.X) * fill_ratio;
            double top_abs = (viewer.TopOffset + crop_rect.Y) * fill_ratio;

            viewer.Zoom = new_zoom;
            viewer.LeftOffset = left_abs;
            viewer.TopOffset = top_abs;
        }
        public Cursor Cursor
        {
            get { return CursorHelper.ZoomIn; }
        }
        public Cursor ReleasedCursor
        {
            get { return CursorHelper.ZoomIn; }
        }
    }
}
