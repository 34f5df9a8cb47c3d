namespace ChartViewer.Components.DependentAxis
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Return the closes multiple of 'interval' equal to or below the 'number', 
        /// </summary>
        /// <param name="number">TO be rounded down</param>
        /// <param name="interval">Defines how to round down</param>
        /// <returns></returns>
        public static double RoundDown(double number, double interval)
        {
            var diff = ((number % interval) + interval) % interval;
            var result = number - diff;
            return result;
        }

        /// <summary>
        /// Return the closest multiple of 'interval' equal to or greater than the 'number'
        /// </summary>
        /// <param name="number">To be rounded up</param>
        /// <param name="interval">Defines how to round up</param>
        /// <returns></returns>
        public static double RoundUp(double number, double interval)
        {
            var remainder = ((number % interval) + interval) % interval;
            if (remainder == 0)
            {
                return number;
            }
            else
            {
                return number + (interval - remainder);
            }
        }

        public static int RoundOff(int number, int interval)
        {
            var remainder = number % interval;
            number += remainder < interval/2 ? -remainder : interval - remainder;
            return number;
        }
    }
}
