/*
 * Converts between latitude/longitude and pixel positions on a map image whose corners are
 * TopLeftLatLong and BottomRightLatLong and whose size is CurrentMapSize. X is linear in longitude
 * in both directions. Forward Y uses the Mercator formula anchored at the bottom edge, and the
 * inverse undoes that same formula from the bottom edge. The static
 * helpers build a temporary instance or work on explicit corners.
 */
using System;
using System.Windows;

namespace Welbedor.CommonControls
{
  public class MercatorHelper : IMapHelper
  {
    public Size CurrentMapSize { get; set; }
    public LatLong TopLeftLatLong { get; set; }
    public LatLong BottomRightLatLong { get; set; }

    public MercatorHelper()
    {
    }

    public MercatorHelper(LatLong mapBRLatLong, LatLong mapTLLatLong, Size mapSize)
    {
      BottomRightLatLong = mapBRLatLong;
      TopLeftLatLong = mapTLLatLong;
      CurrentMapSize = mapSize;
    }

    /// <summary>
    /// Longitude inverts the linear X mapping. Latitude inverts the Mercator Y mapping used by
    /// GetPointFromLatLon, measured up from the bottom edge.
    /// </summary>
    private LatLong GetLatLongFromMapPoint(Point point)
    {
      double lat, lon;

      var originalLeft = TopLeftLatLong.Lon;
      var originalRight = BottomRightLatLong.Lon;
      var lonDifference = originalRight - originalLeft;

      lon = point.X / ((CurrentMapSize.Width) / lonDifference) + originalLeft;

      var mapOrigin = new Point(0, CurrentMapSize.Height);

      double scaling = CurrentMapSize.Width / lonDifference * 360.0 / (6.283185307179586); // Mercator radius in pixels.
      var heroLatitudeRad = BottomRightLatLong.Lat * Math.PI / 180.0;
      double yOffset = (point.Y - mapOrigin.Y) / -scaling
                       + 0.5 * Math.Log((1.0 + Math.Sin(heroLatitudeRad)) / (1.0 - Math.Sin(heroLatitudeRad)));
      var mercatorLat = (2.0 * System.Math.Atan(Math.Exp(yOffset)) - Math.PI / 2.0) * 180.0 / Math.PI;

      // Mercator latitude measured up from the bottom edge.
      lat = mercatorLat;

      return new LatLong(lat, lon);
    }

    private Point GetPointFromLatLon(double lat, double lon)
    {
      var originalLeft = TopLeftLatLong.Lon;
      var originalRight = BottomRightLatLong.Lon;
      var lonDifference = originalRight - originalLeft;

      // For the moment we'll limit the hero point to teh 0-degrees longitude
      // as being the leftmost edge. It doesn't have to be that way, the 
      // x axis is not a fixed reference point, so the 0 point here is just
      // a control device.
      var heroLatitude = BottomRightLatLong.Lat;
      var heroLatitudeRad = heroLatitude * Math.PI / 180.0;

      // Pixels per degree of longitude times the degrees from the left edge. A 360-pixel map
      // spanning 360 degrees gives 1 pixel per degree.
      var heroX = (lon - originalLeft) * ((CurrentMapSize.Width) / lonDifference);

      var phaseLatitudeRad = lat * Math.PI / 180.0;

      // Pixels per radian of longitude (about 57.3 in that example), which serves as the Mercator
      // radius.
      double longDeg = CurrentMapSize.Width / lonDifference * 360.0 / (6.283185307179586);

      // R/2·ln((1+sinφ)/(1−sinφ)) is the Mercator Y for the bottom latitude. Subtracting it makes
      // the bottom edge's offset zero, so a point at the bottom latitude lands at Y = Height and
      // higher latitudes move up.
      double heroY = longDeg / 2.0
                     * Math.Log((1.0 + Math.Sin(heroLatitudeRad)) / (1.0 - Math.Sin(heroLatitudeRad)));
      double offsetY = longDeg / 2.0 * System.Math.Log((1.0 + System.Math.Sin(phaseLatitudeRad)) /
                                                       (1.0 - System.Math.Sin(phaseLatitudeRad)))
                       - heroY;
      var phaseY = CurrentMapSize.Height - offsetY;
      var dataPoint = new Point(heroX, phaseY);

      return dataPoint;
    }


    public Point LatLongToMapPoint(LatLong pointLatLong)
    {
      // A null coordinate maps to (0, 0) rather than throwing.
      if (pointLatLong == null) return new Point();
      return GetPointFromLatLon(pointLatLong.Lat, pointLatLong.Lon);
    }

    public LatLong LatLongFromMapPoint(Point point)
    {
      return GetLatLongFromMapPoint(point);
    }

    /// <summary>
    /// Distances along the top edge and down the left edge, divided by the pixel size, give
    /// per-pixel resolution in the units DistanceFromNauticalMiles returns. A zero dimension yields
    /// infinity, because double division does not throw.
    /// </summary>
    public Size GetMapResKilometres(Size mapSize)
    {
      var mapWidth = TopLeftLatLong.DistanceFromNauticalMiles(
        new LatLong(TopLeftLatLong.Lat, BottomRightLatLong.Lon));
      var mapHeight = TopLeftLatLong.DistanceFromNauticalMiles(
        new LatLong(BottomRightLatLong.Lat, TopLeftLatLong.Lon));

      var unitSize = new Size(mapWidth / mapSize.Width, mapHeight / mapSize.Height);

      return unitSize;
    }

    /// <summary>
    /// Builds a one-off helper so callers can convert without keeping an instance; note that the
    /// bottom-right corner comes first.
    /// </summary>
    public static Point MapConvertLatLon(LatLong mapBRLatLong, LatLong mapTLLatLong, LatLong pointLatLong,
                                         Size mapSize)
    {
      var helper = new MercatorHelper(mapBRLatLong, mapTLLatLong, mapSize);
      return helper.GetPointFromLatLon(pointLatLong.Lat, pointLatLong.Lon);
    }

    /// <summary>
    /// Same calculation as the instance method, but with explicit corners, and here the top-left
    /// corner comes first.
    /// </summary>
    public static Size GetMapResKilometres(LatLong mapTLLatLong, LatLong mapBRLatLong, Size mapSize)
    {
      var mapWidth = mapTLLatLong.DistanceFromNauticalMiles(
        new LatLong(mapTLLatLong.Lat, mapBRLatLong.Lon));
      var mapHeight = mapTLLatLong.DistanceFromNauticalMiles(
        new LatLong(mapBRLatLong.Lat, mapTLLatLong.Lon));

      var unitSize = new Size(mapWidth / mapSize.Width, mapHeight / mapSize.Height);

      return unitSize;
    }
  }
}
