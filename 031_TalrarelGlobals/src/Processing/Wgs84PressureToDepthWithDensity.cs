/*
 * Turns per-sample conductivity, temperature and pressure into depths. The public method first
 * computes practical salinity for each sample. The internal method then evaluates the specific
 * volume anomaly at each pressure and integrates it over pressure with the trapezoid rule. It adds
 * that integral to a pressure polynomial and divides by gravity from Gravity.CalculateGravity.
 * Inputs are read in parallel, so the temperature and pressure arrays must be at least as long as
 * the conductivity array.
 */
using System;
using Talrarel.Globals.Math;

namespace Talrarel.Globals.Processing
{
    public static class Wgs84PressureToDepthWithDensity
    {
        public static double[] PerformCalculation(double[] conductivityArray, double[] temperatureArray, double[] pressureArray, double Latitude, double GpsAltitude)
        {
            var salinityArray = new MatlabArray<double>(conductivityArray.Length);
            for (var i = 0; i < conductivityArray.Length; i++)
            {
                // MatlabArray indexing is 1-based, so 0-based index i goes into slot i + 1.
                salinityArray[i + 1] = ConductivityToSalinity.GetSal78(conductivityArray[i], temperatureArray[i], pressureArray[i]);
            }

            var rawTemperature = new MatlabArray<double>(temperatureArray);
            var rawPressure = new MatlabArray<double>(pressureArray);

            return PerformCalculationInternal(salinityArray, rawTemperature, rawPressure, Latitude, GpsAltitude);
        }

        private static double[] PerformCalculationInternal(MatlabArray<double> Salinity, MatlabArray<double> Temperature, MatlabArray<double> Pressure, double Latitude, double GpsAltitude)
        {
            //Density must be measured in kg/m^3
            var SamplesPerScan = Salinity.Length;

            // Every series starts as a zero-filled array of the same size; an empty input throws
            // when sample 1 is read below.
            var Depth = new MatlabArray<double>(SamplesPerScan);
            var SpecificMeanDensity = Depth.Clone();
            var Depth2 = Depth.Clone();
            var DepthNormalGravity = Depth.Clone();
            var MeanDensity = Depth.Clone();
            //In this function SpecificVolumeAnamoly uses Pressure in Bars
            MeanDensity[1] = SpecificVolumeAnomaly.CalculateSpecificVolumeAnomaly(Salinity[1], Temperature[1], Pressure[1])*1E-08;

            // This is gravity at the surface altitude, and only the first sample uses it; later
            // samples compute their own value in the loop.
            var totalDepth = Gravity.CalculateGravity(Latitude,GpsAltitude);

            double P = Pressure[1];
            var X3 = ((((-1.82E-15*P + 2.279E-10)*P) - 2.2512E-05)*P + 9.72659)*P;

            // Dividing decibars by 0.0001 converts them to pascals. The first integral term is the
            // anomaly times that pressure, treating the anomaly as constant from zero pressure
            // down to the first sample.
            SpecificMeanDensity[1] = Pressure[1]/0.0001*MeanDensity[1];
            Depth[1] = X3/(totalDepth + P*2.184E-06) + SpecificMeanDensity[1]/totalDepth;
            Depth2[1] = Depth[1];
            DepthNormalGravity[1] = Depth[1];
            var XSIN2 = System.Math.Pow(System.Math.Sin((Latitude*System.Math.PI)/180), 2);

            for (var i = 2; i <= SamplesPerScan; i ++)
            {
                double specificVolumeAnomaly;
                double sigma;
                SpecificVolumeAnomaly.CalculateSpecificVolumeAnomalyAndSigma(Salinity[i], Temperature[i], Pressure[i], out specificVolumeAnomaly, out sigma);
                MeanDensity[i] = specificVolumeAnomaly;
                MeanDensity[i] = MeanDensity[i] * 1E-08;
                
                var Depth1 = Pressure[i - 1]/0.0001;
                var Depth2a = Pressure[i]/0.0001;

                // Trapezoid step: the pressure difference in pascals times the average anomaly of
                // this sample and the previous one, added to the running total. Pressures 10 and
                // 20 dbar with anomalies 2e-6 and 4e-6 add 100000 * 3e-6 = 0.3.
                SpecificMeanDensity[i] = SpecificMeanDensity[i - 1] + ((Depth2a - Depth1)*((MeanDensity[i - 1] + MeanDensity[i])/2.0));
                
                // A negative running total is replaced by the previous one, so no total after the
                // first is negative unless the first already is.
                if (SpecificMeanDensity[i] < 0)
                {
                    SpecificMeanDensity[i] = SpecificMeanDensity[i- 1];
                }

                var Density = 1000.0 + sigma;

                var totalDepth2 = Gravity.CalculateGravity(Latitude, (Pressure[i] - GpsAltitude));

                Depth2[i] = Depth2[i - 1] + ((Depth2a - Depth1)/(Density*totalDepth2));

                double P2 = Pressure[i];

                X3 = ((((-1.82E-15 * P2 + 2.279E-10) * P2) - 2.2512E-05) * P2 + 9.72659) * P2;

                // Depth is the pressure polynomial plus the integrated anomaly, both divided by
                // the gravity found for this sample.
                Depth[i] = (X3 / totalDepth2) + (SpecificMeanDensity[i] / totalDepth2);
                var GP1 = 9.780318*(1.0 + (0.0052788 + 0.0000236*XSIN2)*XSIN2) + 0.000001092*P2;

                DepthNormalGravity[i] = X3/GP1 + SpecificMeanDensity[i]/9.8;
            }

            return Depth.ToArray();
        }
    }
}
