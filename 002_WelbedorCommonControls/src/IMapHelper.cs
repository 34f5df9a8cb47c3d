/*
 * A map projection (MercatorHelper): latitude/longitude to image point and back, and the size
 * of one pixel in kilometres.
 */
using System.Windows;

namespace Welbedor.CommonControls
{
    public interface IMapHelper
    {
        Point LatLongToMapPoint(LatLong pointLatLong);
        LatLong LatLongFromMapPoint(Point point);
        Size GetMapResKilometres(Size mapSize);
    }
}
