/*
 * On a click, anchors the zoom at the clicked image point and lowers Zoom by the ZoomHelper step,
 * so zoom 0.1 becomes 0.05.
 */
using System.Windows;
using System.Windows.Input;
using DALVENO.EcoConnect2.Module.Image.component;
namespace DALVENO.EcoConnect2.Module.Image.Helper
{
    public class ZoomOutMouseClickHandler : IMouseClickHandler
    {
        public Cursor Cursor
        {
            get
            {
                return CursorHelper.ZoomOut;
            }
        }

        public void OnClick(ImageControl viewer, MouseButtonEventArgs e)
        {
            viewer.ZoomCenter = viewer.GetUnscaledLocationAtMousePosition(e);

            double decrement = ZoomHelper.CalculateZoomOffset(viewer.Zoom);
            // The step is applied only when it is smaller than the current zoom, which keeps Zoom
            // positive; below about 0.044 a click changes nothing.
            if (viewer.Zoom > decrement)
                viewer.Zoom -= decrement;
        }
    }
}
