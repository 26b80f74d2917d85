/*
 * Estimates discharge uncertainty from how far each station's depth and mean speed depart from the
 * average of its two neighbours. It keeps the stations with UseStation set and derives each mean
 * speed as discharge over width times depth. The neighbour scatter becomes one absolute depth
 * figure and one absolute speed figure for the section, and dividing these by each station's own
 * depth and speed gives relative terms. The terms are weighted by discharge squared and normalised
 * by total discharge squared.
 */
using System;
using System.Linq;
using TalteVan.AppLogic.Screens.Stationary.DataSession;

namespace TalteVan.AppLogic.Screens.Stationary.Reporting
{
    /// <summary>
    /// This is the uncertainty calculator for the updated Statistical method of uncertainty calculations.
    /// </summary>
    public static class StatisticalUncertaintyCalculations
    {
        /// <summary>
        /// Calculates the uncertainty for the given session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns>The uncertainty calculation results.</returns>
        public static UncertaintyCalculationResults Calculate(StationaryDataSessionModel session)
        {
            // Remove inactive stations
            StationModel[] stations = session.Stations.Where(s => s.UseStation).ToArray();

            double Vn = 0;
            double depthSrcX = 0;
            double speedSrcX = 0;
            double depthSrcY = 0;
            double speedSrcY = 0;
            double speedUncertainty = 0;
            double velocityUncertainty = 0.0025;
            double depthUncertainty = 0.005;
            double interiorStationSumDepthSrcY = 0;
            double interiorStationSumSpeedSrcY = 0;

            double[] depths = new double[stations.Length];
            double[] speeds = new double[stations.Length];
            double[] areas = new double[stations.Length];

            double[] qk = new double[stations.Length];

            for (int i = 0; i < stations.Length; i++)
            {
                StationModel station = stations[i];
                depths[i] = station.CalculationsResultsData.StationMeasurementResults.StationDepth;
                areas[i] = station.CalculationsResultsData.StationMeasurementResults.StationWidth * station.CalculationsResultsData.StationMeasurementResults.StationDepth;
                qk[i] = station.CalculationsResultsData.StationMeasurementResults.StationDischarge;
                // A zero or negative area gives a speed of 0, which later also zeroes that
                // station's speed term.
                if (areas[i] > 0)
                {
                    speeds[i] = qk[i] / areas[i];
                }
                else
                {
                    speeds[i] = 0;
                }
            }

            // Calculate equation 55 & 56
            for (int i = 1; i < stations.Length - 1; i++)
            {
                // For example, depths 1.0, 1.4 and 1.2 give a neighbour mean of 1.1 and a squared
                // deviation of 0.09 for the middle station.
                interiorStationSumDepthSrcY += Math.Pow((depths[i - 1] + depths[i + 1]) / 2 - depths[i], 2);
                interiorStationSumSpeedSrcY += Math.Pow((speeds[i - 1] + speeds[i + 1]) / 2 - speeds[i], 2);
            }

            double tempDepthSrcX;
            double tempSpeedSrcX;
            // With n − 2 = 1, sqrt(2/3 × 0.09) is about 0.245. With two or fewer stations there
            // are no interior stations, so both figures stay 0.
            if (stations.Length > 2)
            {
                tempDepthSrcX = Math.Sqrt(2.0 / 3 * (1.0 / (stations.Length - 2)) * interiorStationSumDepthSrcY);
                tempSpeedSrcX = Math.Sqrt(2.0 / 3 * (1.0 / (stations.Length - 2)) * interiorStationSumSpeedSrcY);
            }
            else
            {
                tempDepthSrcX = 0;
                tempSpeedSrcX = 0;
            }

            for (int i = 0; i < stations.Length; i++)
            {
                if (depths[i] > 0)
                {
                    // Dividing makes the term relative, so the depth-1.4 station gets 0.245/1.4 =
                    // 0.175.
                    depthSrcX = tempDepthSrcX / (depths[i]);
                }
                else
                {
                    depthSrcX = 0;
                }

                if (speeds[i] > 0)
                {
                    speedSrcX = tempSpeedSrcX / speeds[i];
                }
                else
                {
                    speedSrcX = 0;
                }

                // speedSrcY collects the constant depthUncertainty, depthSrcY the depth scatter,
                // and speedUncertainty the speed scatter.
                Vn += Math.Pow(qk[i], 2) * (Math.Pow(depthUncertainty, 2) + Math.Pow(depthSrcX, 2) + Math.Pow(speedSrcX, 2));
                speedSrcY += Math.Pow(qk[i], 2) * Math.Pow(depthUncertainty, 2);
                depthSrcY += Math.Pow(qk[i], 2) * Math.Pow(depthSrcX, 2);
                speedUncertainty += Math.Pow(qk[i], 2) * Math.Pow(speedSrcX, 2);
            }

            // Overall² equals 0.0025² plus the squares of the three components computed below.
            Vn = Math.Sqrt(Math.Pow(velocityUncertainty, 2) + Vn / Math.Pow(qk.Sum(), 2));

            speedSrcY = Math.Sqrt(speedSrcY / Math.Pow(qk.Sum(), 2));
            depthSrcY = Math.Sqrt(depthSrcY / Math.Pow(qk.Sum(), 2));
            speedUncertainty = Math.Sqrt(speedUncertainty / Math.Pow(qk.Sum(), 2));

            // NumberOfCells and NumberOfStations are 0, Width carries the constant 0.005 share,
            // and Instrument carries 0.0025.
            return new UncertaintyCalculationResults(depthSrcY, speedUncertainty, speedSrcY, 0, 0, velocityUncertainty, Vn);
        }
    }
}
