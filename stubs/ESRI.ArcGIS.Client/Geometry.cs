// Stand-in for the ESRI ArcGIS client geometry types (ESRI.ArcGIS.Client.Geometry) the map views use.
using System;

namespace ESRI.ArcGIS.Client.Geometry
{
    public abstract class Geometry
    {
        public SpatialReference SpatialReference { get; set; }
    }

    public class SpatialReference
    {
        public SpatialReference(int wkid)
        {
            Wkid = wkid;
        }

        internal int Wkid { get; }
    }

    public class MapPoint : Geometry
    {
        public MapPoint()
        {
        }

        public MapPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public MapPoint(double x, double y, SpatialReference spatialReference) : this(x, y)
        {
            SpatialReference = spatialReference;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public class Envelope : Geometry
    {
        public Envelope(MapPoint corner1, MapPoint corner2) : this(corner1.X, corner1.Y, corner2.X, corner2.Y)
        {
        }

        /// <summary>The corners may come in any order.</summary>
        public Envelope(double x1, double y1, double x2, double y2)
        {
            XMin = Math.Min(x1, x2);
            XMax = Math.Max(x1, x2);
            YMin = Math.Min(y1, y2);
            YMax = Math.Max(y1, y2);
        }

        /// <summary>
        /// These bounds are internal and read-only in this stub, unlike the ArcGIS client, whose
        /// XMin, YMin, XMax and YMax are public and settable.
        /// </summary>
        internal double XMin { get; }
        internal double YMin { get; }
        internal double XMax { get; }
        internal double YMax { get; }

        public MapPoint GetCenter()
        {
            return new MapPoint((XMin + XMax) / 2, (YMin + YMax) / 2, SpatialReference);
        }
    }
}
