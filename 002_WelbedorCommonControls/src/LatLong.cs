/*
 * A latitude/longitude pair in decimal degrees (south and west negative) used to place markers
 * on the map indicator. DistanceFromNauticalMiles gives the great-circle distance to another
 * point; its callers (MercatorHelper, MapRadiusMarker) take the result as kilometres.
 */
using System;

namespace Welbedor.CommonControls
{
    public class LatLong
    {
        private const double EarthRadiusKm = 6371.0;

        public double Lat { get; set; }
        public double Lon { get; set; }

        public LatLong()
        {
        }

        public LatLong(double lat, double lon)
        {
            Lat = lat;
            Lon = lon;
        }

        /// <summary>
        /// Haversine distance in kilometres between this point and <paramref name="other"/>.
        /// </summary>
        public double DistanceFromNauticalMiles(LatLong other)
        {
            var lat1 = Lat * Math.PI / 180.0;
            var lat2 = other.Lat * Math.PI / 180.0;
            var dLat = lat2 - lat1;
            var dLon = (other.Lon - Lon) * Math.PI / 180.0;

            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                    + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
