/*
 * Handles a click on the viewer's thumbnail by asking the viewer for the click point and the
 * matching viewport offset, then scrolling the main view to that offset.
 */
namespace DALVENO.EcoConnect2.Module.Image.Helper
{
  using component;
  using System.Windows.Input;

  public class ThumbClickHandler : IMouseClickHandler
  {
    public void OnClick(ImageControl viewer, MouseButtonEventArgs e)
    {
      var point = viewer.GetThumbClickPoint(e);
      var offset = viewer.GetViewportOffsetFromThumbCentre(point);
      viewer.LeftOffset = offset.X;
      viewer.TopOffset = offset.Y;
    }

    public System.Windows.Input.Cursor Cursor
    {
      get { return System.Windows.Input.Cursors.Arrow; }
    }
  }
}
