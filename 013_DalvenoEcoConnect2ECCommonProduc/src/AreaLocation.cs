/*
 * Describes an area site by two corner coordinates, bottom-left and top-right. Replacing either
 * corner raises a change notification. The class can also render the box as one line of text for
 * display.
 */
using System.Text;

namespace Dalveno.EcoConnect2.ECCommonProduct.Model
{
    public class AreaLocation : Location
    {
        #region Fields

        private LatLong _bottomLeftLatLong;

        private LatLong _topRightLatLong;

        #endregion

        #region De-/Constructors

        public AreaLocation()
        {
        }

        #endregion

        #region Properties

        public LatLong BottomLeftLatLong
        {
            get { return _bottomLeftLatLong; }
            set
            {
                _bottomLeftLatLong = value;
                OnPropertyChanged("BottomLeftLatLong");
            }
        }

        public LatLong TopRightLatLong
        {
            get { return _topRightLatLong; }
            set
            {
                _topRightLatLong = value;
                OnPropertyChanged("TopRightLatLong");
            }
        }

        #endregion

        #region Methods

        public string GetFormattedLatLon()
        {
            StringBuilder builder = new StringBuilder();
            // The top-right corner is written first. Each value is rounded to at most three
            // decimals in the current culture and keeps its sign, so Lat -33.86789, Lon 0.5 gives
            // "{TR:-33.868, 0.5}, ".
            builder.AppendFormat("{{TR:{0:0.###}, {1:0.###}}}, ", TopRightLatLong.Lat, TopRightLatLong.Lon);
            builder.AppendFormat("{{BL:{0:0.###}, {1:0.###}}}", BottomLeftLatLong.Lat, BottomLeftLatLong.Lon);
            return builder.ToString();
        }

        #endregion
    }
}
