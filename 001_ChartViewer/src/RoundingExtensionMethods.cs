using System;

namespace ChartViewer
{
    /// <summary>
    /// Rounding helpers that shift a value by a half before rounding it to an integer.
    /// </summary>
    public static class RoundingExtensionMethods
    {
        /// <summary>
        /// Round up
        /// </summary>
        /// <returns>0 for 0, otherwise d + 0.5 rounded to the nearest integer</returns>
        public static double RoundUp(this double d)
        {
            if (d == 0)
                return 0;

            return Math.Round(d + 0.5);
        }

        /// <summary>
        /// Round down
        /// </summary>
        /// <returns>0 for 0, otherwise d - 0.5 rounded to the nearest integer</returns>
        public static double RoundDown(this double d)
        {
            if (d == 0)
                return 0;

            return Math.Round(d - 0.5);
        }
    }
}
