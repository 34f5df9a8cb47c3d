/*
 * Describes a single-point site with one coordinate pair. Replacing the pair raises a change
 * notification, and the pair can be rendered as short text.
 */
using System.Text;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    public class PointLocation : Location
    {
        private LatLong _latLong;

        public LatLong LatLong
        {
            get { return _latLong; }
            set
            {
                _latLong = value;
                OnPropertyChanged("LatLong");
            }
        }

        public string GetFormattedLatLon()
        {
            StringBuilder builder = new StringBuilder();
            // Reads the field directly and rounds each value to at most three decimals, for
            // example "Lat: -33.868, Lon: 151.2".
            builder.AppendFormat("Lat: {0:0.###}, Lon: {1:0.###}", _latLong.Lat, _latLong.Lon);
            return builder.ToString();
        }
    }
}
