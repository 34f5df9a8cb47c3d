/*
 * Pans the image viewer by moving its scroll offsets opposite to the mouse drag, so the content
 * follows the pointer. OnDragStart records the offsets at the start of a drag. Each OnDrag call
 * then measures movement from the drag's start point, not from the previous move, and clamps the
 * result to the scrollable range.
 */
namespace DALVENO.EcoConnect2.Module.Image.Helper
{
  using System.Windows;
  using System.Windows.Input;
  using component;

  public class PanMouseDragHandler : IMouseDragHandler
  {
    public void OnDrag(ImageControl viewer, MouseButton button, Point initialLocation, Point currentLocation)
    {
      // A drag with any other button leaves the view unchanged.
      if (button != MouseButton.Left)
      {
        return;
      }

      // Example: a starting offset of 100 and a pointer move from x 50 to x 80 gives 100 minus 30,
      // so 70.
      var leftOffset = initialLeftOffest - (currentLocation.X - initialLocation.X);

      // Offsets are clamped to the range 0 to ScrollableWidth, so the view cannot scroll past
      // either edge.
      if (leftOffset < 0)
      {
        leftOffset = 0;
      }

      if (leftOffset > viewer.ScrollableWidth)
      {
        leftOffset = viewer.ScrollableWidth;
      }

      viewer.LeftOffset = leftOffset;

      var topOffset = initialTopOffset - (currentLocation.Y - initialLocation.Y);

      if (topOffset < 0)
      {
        topOffset = 0;
      }

      if (topOffset > viewer.ScrollableHeight)
      {
        topOffset = viewer.ScrollableHeight;
      }

      viewer.TopOffset = topOffset;
    }

    /// <summary>
    /// Set only in OnDragStart, which must run before OnDrag for the offsets to be relative to the
    /// current drag.
    /// </summary>
    private double initialLeftOffest;
    private double initialTopOffset;
    
    public void OnDragStart(ImageControl viewer, MouseButton button, Point initialLocation)
    {
      initialLeftOffest = viewer.LeftOffset;
      initialTopOffset = viewer.TopOffset;
    }
    
    public void OnDragRelease(ImageControl viewer, Point initialLocation, Point currentLocation)
    {

    }

    public System.Windows.Input.Cursor Cursor
    {
      // ScrollAll is shown during a drag and Arrow once the drag is released.
      get { return System.Windows.Input.Cursors.ScrollAll; }
    }

    public System.Windows.Input.Cursor ReleasedCursor
    {
      get { return System.Windows.Input.Cursors.Arrow; }
    }
  }
}
