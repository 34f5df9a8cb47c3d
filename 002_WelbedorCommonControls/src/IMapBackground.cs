/*
 * The map a marker sits on (NZMapIndicator): repositions a marker, and gives the map's corners,
 * its resolution in kilometres per pixel and the latitude/longitude under a control point.
 */
using System.Windows;

namespace Welbedor.CommonControls
{
    public interface IMapBackground
    {
        void UpdateMarker(IMapMarker marker);
        LatLong GetTopRightLatLong();
        LatLong GetBottomLeftLatLong();
        Size GetMapResolution();
        LatLong GetLatLongFromPoint(Point point);
    }
}
