using Welbedor.CommonControls;
using Xunit;

namespace EcoConnect.Tests.CommonControls
{
    public class LatLongTests
    {
        [Fact]
        public void DistanceIsGreatCircleKilometres()
        {
            var wellington = new LatLong(-41.2865, 174.7762);
            var auckland = new LatLong(-36.8485, 174.7633);

            // about 493 km (266 nautical miles): the map code takes the result as kilometres
            Assert.InRange(wellington.DistanceFromNauticalMiles(auckland), 492.0, 495.0);
        }
    }
}
