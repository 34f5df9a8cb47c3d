/*
 * A marker that a map background (NZMapIndicator) places over its image: the map attaches
 * itself, asks the marker to position itself through a map helper, and adds its control.
 */
using System.Windows;

namespace Welbedor.CommonControls
{
    public interface IMapMarker
    {
        void UpdateMarkerXY(IMapHelper mapHelper, Point mapOffset, Size mapSize);
        void SetMapBackground(IMapBackground background);
        UIElement GetControl();
    }
}
