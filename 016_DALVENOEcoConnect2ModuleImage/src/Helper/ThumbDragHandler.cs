/*
 * Pans the viewer while the left button drags on the thumbnail. Each move centres the viewport on
 * the pointer through GetViewportOffsetFromThumbCentre and takes that absolute result, not a
 * change measured from the drag start. The scroll cursor shows during the drag and the arrow after
 * release.
 */
using System.Windows;
using System.Windows.Input;
using DALVENO.EcoConnect2.Module.Image.component;
namespace DALVENO.EcoConnect2.Module.Image.Helper
{
    public class ThumbDragHandler : IMouseDragHandler
    {
        #region Private fields
        private double initialLeftOffest;
        private double initialTopOffset;
        #endregion
        public void OnDrag(ImageControl viewer, MouseButton button, Point initialLocation, Point currentLocation)
        {
            // Dragging with any other button leaves the viewport where it is.
            if (button != MouseButton.Left)
                return;
            Point change = viewer.GetViewportOffsetFromThumbCentre(currentLocation);
            viewer.LeftOffset = change.X;
            viewer.TopOffset = change.Y;
        }
        public void OnDragStart(ImageControl viewer, MouseButton button, Point initialLocation)
        {
            this.initialLeftOffest = viewer.LeftOffset;
            this.initialTopOffset = viewer.TopOffset;
        }
        public void OnDragRelease(ImageControl viewer, Point initialLocation, Point currentLocation)
        {
        }
        public Cursor Cursor
        {
            get { return Cursors.ScrollAll; }
        }
        public Cursor ReleasedCursor
        {
            get { return Cursors.Arrow; }
        }
    }
}
