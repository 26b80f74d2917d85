/*
 * Normalizes a conductivity reading to 25 °C with a linear 2 percent per degree correction. For
 * example, 1000 at 35 °C gives 1000 / 1.2 = 833.3. At -25 °C the divisor is zero.
 */
using System;

namespace Talrarel.Globals.Math
{
    public static class SpecificConductance
    {
        public static double GetSpecificConductance(double conductivityInMicroSiementsPerCentimeter, double temperatureInCelsius)
        {
            return Specific_Conductance(conductivityInMicroSiementsPerCentimeter, temperatureInCelsius);
        }

        private static double Specific_Conductance(double C, double T)
        {
            return C/(1 + (0.02*(T - 25.0)));
        }
    }
}
