/*
 * Gives the zoom step used by the click zoom handlers, as a straight line through (0.1, 0.05) and
 * (1.0, 0.15).
 */
namespace DALVENO.EcoConnect2.Module.Image.Helper
{
    public class ZoomHelper
    {
        public const double ZoomHigh = 1.0;

        public const double ZoomLow = 0.1;

        public const double OffsetHigh = 0.15;

        public const double OffsetLow = 0.05;

        // double linear gradient
        public const double A = ((OffsetHigh - OffsetLow) / (ZoomHigh - ZoomLow)); // slope

        public const double B = (OffsetLow - ((OffsetHigh - OffsetLow) * ZoomLow / (ZoomHigh - ZoomLow))); // intercept

        /// <summary>
        /// A is about 0.111 and B about 0.0389, so zoom 2.0 gives a step of about 0.261; values
        /// outside 0.1 to 1 are extended along the line, not clamped.
        /// </summary>
        public static double CalculateZoomOffset(double zoom)
        {
            return (A * zoom + B);
        }
    }
}
