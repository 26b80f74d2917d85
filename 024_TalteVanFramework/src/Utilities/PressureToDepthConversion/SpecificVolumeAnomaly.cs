/*
 * Computes the specific volume anomaly and density of water from salinity, temperature and
 * pressure with one polynomial routine. The three public methods call that routine and pick its
 * outputs. The routine finds both values at atmospheric pressure and, unless pressure is exactly
 * zero, corrects them for compression. Density is the returned density anomaly plus 1000, and the
 * anomaly is returned scaled by 1e8.
 */
using System;
using TalteVan.Globals;

namespace Taltevan.Framework.Utilities.PressureToDepthConversion
{
    public static class SpecificVolumeAnomaly
    {
        /// <summary>
        /// Returns only the anomaly, still scaled by 1e8.
        /// </summary>
        public static double CalculateSpecificVolumeAnomaly(double salinity, double temperature, double pressure)
        {
            double dummy1, dummy2;
            CalculateSpecificVolumeAnomalyAndSigma(salinity, temperature, pressure, out dummy1, out dummy2);
            return dummy1;
        }


        /// <summary>
        /// For salinity 0, temperature 0 and pressure 0 the density anomaly is -0.157406, so this
        /// returns 999.842594.
        /// </summary>
        public static double CalculateWaterDensity(double salinity, double temperature, double pressure)
        {
            double dummy1, dummy2;
            CalculateSpecificVolumeAnomalyAndSigma(salinity, temperature, pressure, out dummy1, out dummy2);
            return dummy2 + 1000.0;
        }


        /// <summary>
        /// One pass yields both outputs; the depth conversion uses this overload.
        /// </summary>
        public static void CalculateSpecificVolumeAnomalyAndWaterDensity(double salinity, double temperature,
            double pressure, out double specificVolumeAnomaly, out double waterDensity)
        {
            double dummy1, dummy2;
            CalculateSpecificVolumeAnomalyAndSigma(salinity, temperature, pressure, out dummy1, out dummy2);
            specificVolumeAnomaly = dummy1;
            waterDensity = dummy2 + 1000.0;
        }

        private static void CalculateSpecificVolumeAnomalyAndSigma(double salinityParams, double temperatureParam,
            double pressureParam, out double specificVolumeAnomaly, out double sigma)
        {
            /*
             S = salinity    (psu)
             Units:
             Pressure        P0       DECIBARS
             Temperature     T        DEG CELSIUS (IPTS-68)
             Salinity        S        (IPSS-78)
             Specific volume anomaly  svan     M**3/KG*1.0E-8
             Density anomaly          sigma      KG/M**3
            */

            double p = pressureParam / 10.0; //10db == atmPressure
            // Abs keeps the square root real for negative salinity, while the other salinity terms
            // keep their sign.
            double sqrtSal = Math.Sqrt(Math.Abs(salinityParams));
            //SPECIFIC VOLUME (ATMOSPHERIC PRESSURE)
            double v350P = (((((6.536332e-9 * temperatureParam - 1.120083e-6) * temperatureParam + 1.001685e-4) *
                              temperatureParam)
                             - 9.095290e-3) * temperatureParam + 6.793952e-2) * temperatureParam - 28.263737;

            //SVAN AT ATMOS PRESSURE
            double sva = (((5.3875e-9 * temperatureParam - 8.2467e-7) * temperatureParam + 7.6438e-5) * temperatureParam
                          - 4.0899e-3) * temperatureParam + 8.24493e-1;

            double s3Half = (((-1.6546e-6 * temperatureParam + 1.0227e-4) * temperatureParam) - 5.72466e-3);
            double sval = s3Half * sqrtSal * salinityParams + sva * salinityParams +
                          4.8314e-4 * salinityParams * salinityParams;
            // Atmospheric-pressure sum of the temperature and salinity polynomials; at salinity 0
            // and temperature 0 it is -28.263737.
            double sigma35 = v350P + sval;
            double refConst = 0.0009726620681149411;
            // For that same input this is about 2.75e-5, stored scaled as about 2750.
            double svanRaw = -sigma35 * refConst / (1.02810630000000000000e3 + sigma35);
            // The offset makes the example's density anomaly -0.157406.
            sigma = sigma35 + 28.106331;
            specificVolumeAnomaly = svanRaw * 1.0E+08;
            // Only an exact zero skips the compression terms; any other pressure, even a tiny one,
            // runs the full path.
            if (p == 0)
            {
                return;
            }

            double a = (9.1697e-10 * temperatureParam + 2.0816e-8) * temperatureParam - 9.9348e-7;
            double b = (5.2787e-8 * temperatureParam - 6.12293e-6) * temperatureParam + 3.47718e-5;
            double aw = b + a * salinityParams;
            double f = 1.91075e-4;
            double c = (-1.6078e-6 * temperatureParam - 1.0981e-5) * temperatureParam + 2.2838e-3;
            double v350Pw = ((-5.77905e-7 * temperatureParam + 1.16092e-4) * temperatureParam + 1.43713e-3) *
                            temperatureParam - 1.194975e-1;
            double bw = (f * sqrtSal + c) * salinityParams + v350Pw;
            double e = (-5.3009e-4 * temperatureParam + 1.6483e-2) * temperatureParam + 7.944e-2;
            double v35Pw = ((-6.167e-5 * temperatureParam + 1.09987e-2) * temperatureParam - 6.03459e-1) *
                           temperatureParam + 54.6746;
            double v35P0 = (((-5.155288e-5 * temperatureParam + 1.360477e-2) * temperatureParam - 2.327105) *
                            temperatureParam + 148.4206) * temperatureParam - 1930.06;
            double vw = (e * sqrtSal + v35Pw) * salinityParams + v35P0;
            // Both are quadratics in p; at p of zero, k0 is 21582.27 and vinv is zero.
            double kw = (aw * p + bw) * p + vw;
            double k0 = (5.03217e-5 * p + 3.359406) * p + 21582.27;
            double vinv = p / k0;
            double sigma0 = 1.0 - vinv;
            // The atmospheric anomaly is scaled by the compression factor and raised by a pressure
            // term, then rescaled for output.
            svanRaw = svanRaw * sigma0 +
                      (refConst + svanRaw) * p * kw / (k0 * (k0 + kw));
            specificVolumeAnomaly = svanRaw * 1.0E+08;
            // The reference is compressed too, so the recomputed density anomaly replaces the
            // atmospheric one set above.
            refConst *= sigma0;
            double bigA = vinv / refConst;
            double bigB = svanRaw / (refConst * (refConst + svanRaw));
            sigma = 28.106331 + bigA - bigB;
            return;
        }
    }
}
