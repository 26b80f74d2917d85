/*
 * Holds the radians-to-degrees factor and a helper that wraps a heading back into range.
 */
namespace G4CompassMath.Globals
{
    public static class GlobalConstants
    {
        public const double Rad2Deg = 57.29577951;
        /// <summary>
        /// Applies at most one 360° shift each way. With minVal 0 and maxVal 360, -30 becomes 330
        /// and 360 becomes 0, but -400 becomes only -40.
        /// </summary>
        public static double FixHeading(double deg, double minVal, double maxVal)
        {
            if (deg < minVal)
            {
                deg += 360.0;
            }
            if (deg >= maxVal)
            {
                deg -= 360.0;
            }
            return deg;
        }
    }
}
