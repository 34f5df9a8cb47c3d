/*
 * Holds a latitude/longitude pair in degrees. It parses "lat,lon" text and renders the pair two
 * ways: the raw comma form and a form with hemisphere letters.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    public class LatLong
    {
        public double Lat { get; set; }

        public double Lon { get; set; }

        public LatLong(double lat, double lon)
        {
            Lat = lat;
            Lon = lon;
        }

        public LatLong()
        {
        }

        /// <summary>
        /// Parses the specified string for lat-lon. 
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>LatLong with values</returns>
        public static LatLong Parse(string data)
        {
            // Null or empty input yields 0,0 instead of an error.
            if (string.IsNullOrEmpty(data))
            {
                return new LatLong();
            }

            string[] split = data.Split(',');
            // Exactly one comma is required, so both "1,2,3" and "12.5" throw.
            if (split.Count() != 2)
            {
                throw new FormatException("LatLong should have both latitude and longitude");
            }

            double lat;
            double lon;
            try
            {
                lat = Convert.ToDouble(split[0], CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new FormatException("Latitude value cannot be converted", ex);
            }

            try
            {
                lon = Convert.ToDouble(split[1], CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new FormatException("Longitude value cannot be converted", ex);
            }

            return new LatLong(lat, lon);
        }

        public override string ToString()
        {
            // Writes the same comma-separated shape that Parse reads, using the invariant culture's
            // number format.
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Lat, Lon);
        }

        public string Format()
        {
            var buffer = new StringBuilder();
            buffer.Append(Math.Abs(Lat).ToString(CultureInfo.InvariantCulture));
            // The sign becomes a hemisphere letter, with zero counting as north or east: Lat
            // -33.5, Lon 151.2 gives "33.5°S, 151.2°E".
            buffer.Append(Lat < 0 ? "°S, " : "°N, ");
            buffer.Append(Math.Abs(Lon).ToString(CultureInfo.InvariantCulture));
            buffer.Append(Lon < 0 ? "°W" : "°E");
            return buffer.ToString();
        }

        public string Formatted => Format();
    }
}
