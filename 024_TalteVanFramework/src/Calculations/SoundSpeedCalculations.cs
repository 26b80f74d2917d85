/*
 * Computes sound speed in water from salinity, temperature and pressure with a fixed polynomial.
 * Each coefficient is a Horner-form polynomial in temperature, combined in Horner form in
 * pressure, and the salinity part adds A*S + B*S^1.5 + D*S^2 to the pure-water part.
 */
using System;

namespace TalteVan.Framework.Calculations
{
    public static class SoundSpeedCalculations
    {
        /// <summary>
        /// Computes the speed of sound in water (m/s) from salinity, temperature and pressure.
        /// </summary>
        /// <param name="salPpt">Salinity in ppt.</param>
        /// <param name="tempDeg">Temperature in degrees C.</param>
        /// <param name="P0">Pressure; it is divided by 10 before use.</param>
        /// <returns>The speed of sound.</returns>
        public static double GetSoundSpeedPressure(double salPpt, double tempDeg, double P0 = 10.0)
        {
            // The given pressure is divided by ten before every term, so the default 10.0 becomes
            // 1.0.
            double P = P0 / 10.0;
            // The absolute value keeps the square root defined for negative salinity, while the
            // other salinity terms use salPpt as given.
            double sqrtSalinity = Math.Sqrt(Math.Abs(salPpt));

            // Salinity terms
            double salinityCoefD = 0.001727 - 7.9836E-06 * P;
            double salinityCoefB1 = 7.3637E-05 + 1.7945E-07 * tempDeg;
            double salinityCoefB = -0.01922 - 4.42E-05 * tempDeg + salinityCoefB1 * P;

            double salinityCoefA3 = (-3.389E-13 * tempDeg + 6.649E-12) * tempDeg + 1.1E-10;
            double salinityCoefA2 = ((7.988E-12 * tempDeg - 1.6002E-10) * tempDeg + 9.1041E-09) * tempDeg - 3.9064E-07;
            double salinityCoefA1 = (((-2.0122E-10 * tempDeg + 1.0507E-08) * tempDeg - 6.4885E-08) * tempDeg - 1.258E-05) * tempDeg + 9.4742E-05;
            double salinityCoefA0 = (((-3.21E-08 * tempDeg + 2.006E-06) * tempDeg + 7.164E-05) * tempDeg - 0.01262) * tempDeg + 1.389;
            double salinityCoefA = ((salinityCoefA3 * P + salinityCoefA2) * P + salinityCoefA1) * P + salinityCoefA0;

            // Pure water terms
            double waterCoef3 = (-2.3643E-12 * tempDeg + 3.8504E-10) * tempDeg - 9.7729E-09;
            double waterCoef2 = (((1.0405E-12 * tempDeg - 2.5335E-10) * tempDeg + 2.5974E-08) * tempDeg - 1.7107E-06) * tempDeg + 3.126E-05;
            double waterCoef1 = (((-6.1185E-10 * tempDeg + 1.3621E-07) * tempDeg - 8.1788E-06) * tempDeg + 0.00068982) * tempDeg + 0.153563;
            double waterCoef0 = ((((3.1464E-09 * tempDeg - 1.478E-06) * tempDeg + 0.0003342) * tempDeg - 0.0580852) * tempDeg + 5.03711) * tempDeg + 1402.388;

            // With salinity 0 the salinity bracket is multiplied by 0, leaving only the pure-water
            // polynomial.
            return ((waterCoef3 * P + waterCoef2) * P + waterCoef1) * P + waterCoef0
                + (salinityCoefA + salinityCoefB * sqrtSalinity + salinityCoefD * salPpt) * salPpt;
        }
    }
}
