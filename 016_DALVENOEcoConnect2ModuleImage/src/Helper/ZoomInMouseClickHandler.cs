/*
 * On a click, anchors the zoom at the clicked image point and raises Zoom by the ZoomHelper step,
 * so zoom 1.0 becomes 1.15 and 0.1 becomes 0.15.
 */
using System.Windows;
using System.Windows.Input;
using DALVENO.EcoConnect2.Module.Image.component;
namespace DALVENO.EcoConnect2.Module.Image.Helper
{
    public class ZoomInMouseClickHandler : IMouseClickHandler
    {
        public Cursor Cursor
        {
            get
            {
                return CursorHelper.ZoomIn;
            }
        }
        public void OnClick(ImageControl viewer, MouseButtonEventArgs e)
        {
            viewer.ZoomCenter = viewer.GetUnscaledLocationAtMousePosition(e);

            viewer.Zoom += ZoomHelper.CalculateZoomOffset(viewer.Zoom);
        }
    }
}
