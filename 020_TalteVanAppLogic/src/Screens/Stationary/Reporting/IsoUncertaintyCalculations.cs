/*
 * Computes the discharge uncertainty components for a session of stations in two ways and returns
 * them in an UncertaintyCalculationResults. Both public methods keep only the stations with
 * UseStation set. They read each station's discharge, depth, valid cell count and the per-sample
 * profile velocities used for profile averaging. Each per-station term is added as discharge
 * squared times the term squared, and each component is the square root of that sum over the
 * squared total discharge. CalculateFT2Method works in percent and divides by 100 at the end,
 * while Calculate works in fractions and skips the first and last station; the private helpers
 * keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Globals;

namespace TalteVan.AppLogic.Screens.Stationary.Reporting
{
    /// <summary>
    /// This is the uncertainty calculator for the updated ISO method of uncertainty calculations.
    /// </summary>
    public static class IsoUncertaintyCalculations
    {
        /// <summary>
        /// Calculate reads this table at valid cell count minus one, capped at the last entry, and
        /// uses the value unscaled: 3 cells give 0.0317, and 10 or more cells give 0.005.
        /// </summary>
        private static readonly double[] NumberOfCellsUncertaintyTable = { 0.075, 0.035, 0.0317, 0.0284, 0.025, 0.021, 0.017, 0.013, 0.009, 0.005 };

        /// <summary>
        /// Read at sample count minus one and clamped to 0..10, so 0 or 1 samples both give 7.5. It
        /// has one more entry than the other table. Values are in percent, which matches
        /// CalculateFT2Method's later division by 100.
        /// </summary>
        private static readonly double[] MethodUncertaintyTable = { 7.5, 7.5, 3.5, 3.17, 2.83, 2.5, 2.1, 1.7, 1.3, 0.9, 0.5 };

        /// <summary>
        /// Falls as the station count grows: Um(10) is about 0.042 and Um(20) about 0.023.
        /// CalculateFT2Method multiplies it by 100, while Calculate repeats the formula inline
        /// without scaling.
        /// </summary>
        private static double Um(double m)
        {
            return 0.32 * Math.Pow(m, -0.88);
        }

        /// <summary>
        /// The test is strict, so exactly 30 gives 1.5. CalculateFT2Method passes depth times 100,
        /// so a depth of 0.25 maps to 25 and gives 1.5, the same 0.3 cut that Calculate uses for
        /// u30.
        /// </summary>
        private static double Udj(double depthInCm)
        {
            return depthInCm > 30 ? 0.5 : 1.5;
        }

        /// <summary>
        /// This function will calculate the velocity component of the ISO uncertainty.
        /// </summary>
        /// <param name="xVelocity">A list of velocities.</param>
        /// <param name="count">The number of measurements collected at a particular station.</param>
        /// <param name="isNoneOrManualInput">Whether this station had no data or was a manually
        /// entered station.</param>
        /// <returns>The Uvj value.</returns>
        private static double Uvj(System.Collections.Generic.IList<double> xVelocity, int count, bool isNoneOrManualInput)
        {
            // Clamping keeps the table read in range for any count, including zero or a negative
            // count.
            int numCellsIndex = count - 1;
            if (numCellsIndex > MethodUncertaintyTable.Length - 1)
            {
                numCellsIndex = MethodUncertaintyTable.Length - 1;
            }
            if (numCellsIndex < 0)
            {
                numCellsIndex = 0;
            }

            double averageVelocity = 0;

            // Despite its name, averageVelocity holds the standard error as a percent of the mean
            // magnitude. Only the first count entries are read, so leftover values past count in a
            // reused array have no effect. For example, 1.0, 1.2 and 1.4 give a standard error of
            // 0.1155 on a mean of 1.2, about 9.62.
            if(xVelocity.Count > 0 && count > 0)
            {
                averageVelocity = StandardError(xVelocity, count) / Math.Abs(xVelocity.Take(count).Average()) * 100;
            }
            if (isNoneOrManualInput)
            {
                averageVelocity = 20;
            }

            // The table value and the per-sample error are combined in quadrature: for the three
            // values above, index 2 gives 3.5, and sqrt(3.5² + 9.62²/3) is about 6.56.
            // CalculateFT2Method only calls this with a count of at least 1.
            return Math.Sqrt(MethodUncertaintyTable[numCellsIndex] * MethodUncertaintyTable[numCellsIndex] + (averageVelocity * averageVelocity) / count);
        }

        /// <summary>
        /// Calculates the FT2 uncertainty for the given session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns>The uncertainty calculation results.</returns>
        public static UncertaintyCalculationResults CalculateFT2Method(StationaryDataSessionModel session)
        {
            // Remove inactive stations
            StationModel[] stations = session.Stations.Where(s => s.UseStation).ToArray();

            // These hold per-station sums of discharge squared times a squared term; each one
            // becomes a component once divided by the squared total discharge.
            double Ubq = 0;
            double Uvp = 0;
            double Udp = 0;
            double Udv = 0;
            double Uvp2 = 0;
            double Uj = 0;
            const double smm = 0.25; // This is currently hard coded to align with the reference spreadsheet.
            double sf = 0;
            double aa = 0;
            double ab = 0;
            double u27 = Um(sf);
            const double u28 = 1;
            // u29 enters both the per-cell sum and the Udv component, while u28 enters only the
            // overall value.
            const double u29 = 0.5;

            // Determine Udj Term 
            // U36 or U37
            double u36Or37 = Udj(0);

            double verticalUvj = 0;
            double[] uqk = new double[stations.Length];

            // U27 = 0.32*POWER(D27,-0.88)
            u27 = Um(stations.Length) * 100;
            // Uj keeps the percent station-count term, which later becomes the NumberOfStations
            // result.
            Uj = u27;
            // staQSum and sumUqUqSum feed only the overall value; the separate components are
            // normalised by uqk instead.
            double staQSum = 0;
            double sumUqUqSum = 0;
            for (int i = 0; i < stations.Length; i++)
            {
                double validCellsInAveragedVerticalUQUvSum = 0;
                double vvSum = 0;
                double verticalUvjSquaredSum = 0;
                StationModel station = stations[i];
                double stationWidth = station.CalculationsResultsData.StationMeasurementResults.StationWidth;
                double stationDepth = station.CalculationsResultsData.StationMeasurementResults.StationDepth;
                double stationMeanSpeed = station.CalculationsResultsData.StationMeasurementResults.StationMeanSpeed;
                int validCells = station.CalculationsResultsData.StationRiverMoving.PResult.Extrapolation.ValidCellCount;
                aa = stationDepth;
                ab = stationMeanSpeed;

                // U36 = UDJ
                u36Or37 = Udj(stationDepth * 100);

                // Discharge is rebuilt from width, depth and mean speed here and used as the
                // weight inside the overall term, whereas the components weight by the stored
                // StationDischarge.
                double qkSum = stationWidth * aa * ab;
                double qk2 = qkSum * qkSum;

                // A station with no valid cells adds nothing to any sum but still counts in the
                // total discharge through uqk.
                if (validCells > 0)
                {
                    var tempSamples = station.CalculationsHelperData.SamplesUsedForProfileAveraging;
                    var tempSamplesLength = tempSamples.Count;
                    // These arrays are sized for all samples and reused for every cell; only the
                    // first tempSamplesLength entries belong to the current cell.
                    var vtfArr = new double[tempSamplesLength];
                    var vvArr = new double[tempSamplesLength];

                    // For each vertical
                    for (int v = 0; v < validCells; v++)
                    {
                        tempSamplesLength = 0;
                        for (int j = 0; j < tempSamples.Count; j++)
                        {
                            var tempSample = tempSamples[j];
                            // The first index is 2 when the compass is enabled and 1 otherwise;
                            // the second index selects component 0 or 1.
                            int compassOrLiquid = station.Station.EnableCompass ? 2 : 1;
                            if (double.IsNaN(tempSample.Value.ProfileVelocity[compassOrLiquid, 0, v]))
                            {
                                // Samples with a NaN x component are skipped for this cell only.
                                continue;
                            }
                            vtfArr[tempSamplesLength] = tempSample.Value.ProfileVelocity[compassOrLiquid, 0, v];
                            vvArr[tempSamplesLength] = tempSample.Value.ProfileVelocity[compassOrLiquid, 1, v];
                            tempSamplesLength++;
                        }

                        // A cell whose samples are all NaN adds nothing to the Uvj sums or to
                        // vvSum.
                        if (tempSamplesLength == 0)
                        {
                            continue;
                        }

                        // The x components gathered above are passed to the velocity term.
                        verticalUvj = Uvj(vtfArr, tempSamplesLength, false);
                        verticalUvjSquaredSum += TalteVan.Globals.GlobalUtilities.Pow2(verticalUvj);

                        // Uqk
                        validCellsInAveragedVerticalUQUvSum += qk2 * (TalteVan.Globals.GlobalUtilities.Pow2(u29) + TalteVan.Globals.GlobalUtilities.Pow2(u36Or37) + TalteVan.Globals.GlobalUtilities.Pow2(verticalUvj));
                        // vvSum grows by the rebuilt discharge once per processed cell, so the
                        // overall normaliser scales with the number of processed cells.
                        vvSum += qkSum;
                    }

                    // Uses the last cell's sample count, clamped in the same way as in Uvj.
                    int qkUvIndex = tempSamplesLength - 1;
                    if (qkUvIndex >= MethodUncertaintyTable.Length)
                    {
                        qkUvIndex = MethodUncertaintyTable.Length - 1;
                    }
                    if (qkUvIndex < 0)
                    {
                        qkUvIndex = 0;
                    }
                    // For example, a last cell with 5 samples reads index 4, which gives 2.83.
                    Uvp2 = MethodUncertaintyTable[qkUvIndex];

                    double stationDischarge = station.CalculationsResultsData.StationMeasurementResults.StationDischarge;
                    // Width, depth and number-of-cells terms are each weighted by the stored
                    // discharge squared and summed over all stations that have valid cells.
                    Udv += TalteVan.Globals.GlobalUtilities.Pow2(stationDischarge) * TalteVan.Globals.GlobalUtilities.Pow2(u29);
                    Udp += TalteVan.Globals.GlobalUtilities.Pow2(stationDischarge) * TalteVan.Globals.GlobalUtilities.Pow2(u36Or37);
                    Ubq += TalteVan.Globals.GlobalUtilities.Pow2(stationDischarge) * TalteVan.Globals.GlobalUtilities.Pow2(Uvp2);
                    // The velocity term is the mean square of the cells' Uvj.
                    Uvp += TalteVan.Globals.GlobalUtilities.Pow2(stationDischarge) * verticalUvjSquaredSum / validCells;
                }

                sumUqUqSum += validCellsInAveragedVerticalUQUvSum;
                staQSum += vvSum;
                // The stored discharge of every used station, including cell-less ones, forms the
                // total discharge.
                uqk[i] = station.CalculationsResultsData.StationMeasurementResults.StationDischarge;
             
            }

            var q2 = TalteVan.Globals.GlobalUtilities.Pow2(uqk.Sum());
            var sumuqq = TalteVan.Globals.GlobalUtilities.Pow2(staQSum);

            // The station-count, constant and per-cell terms are combined in percent. Unlike the
            // components, this value is normalised by staQSum squared rather than by q2.
            double tot1 = System.Math.Sqrt(TalteVan.Globals.GlobalUtilities.Pow2(u27) + TalteVan.Globals.GlobalUtilities.Pow2(u28) + sumUqUqSum / sumuqq);

            // Each component is sqrt(ΣQ²u²)/ΣQ. With one station of discharge 2 and u29 of 0.5,
            // Udv is 1 and q2 is 4, so totUdv is 0.5/100 = 0.005.
            double totUvp = System.Math.Sqrt(Uvp / q2) / 100;
            double totUdv = System.Math.Sqrt(Udv / q2) / 100;
            double totUdp = System.Math.Sqrt(Udp / q2) / 100;
            double totUbq = System.Math.Sqrt(Ubq / q2) / 100;

            double instrumentUncertaintyValue = smm;
            double numStationsUncertaintyValue = Uj;

            instrumentUncertaintyValue /= 100;
            numStationsUncertaintyValue /= 100;
            tot1 /= 100;

            // The arguments fill, in order, Depth, Velocity, Width, NumberOfCells,
            // NumberOfStations, Instrument and Overall.
            return new UncertaintyCalculationResults(totUdp, totUvp, totUdv, totUbq, numStationsUncertaintyValue, instrumentUncertaintyValue, tot1);
        }

        /// <summary>
        /// Calculates the uncertainty for the given session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns>The uncertainty calculation results.</returns>
        public static UncertaintyCalculationResults Calculate(StationaryDataSessionModel session)
        {
            // Remove inactive stations
            StationModel[] stations = session.Stations.Where(s => s.UseStation).ToArray();

            double Ubq = 0;
            double Uvp = 0;
            double Udp = 0;
            double Udv = 0;
            double Uvp2 = 0;
            // This is the same formula as Um, left as a fraction.
            double Uj = 0.32 * Math.Pow(stations.Length, -0.88);
            double Uq = 0.0025;

            double[] uqk = new double[stations.Length];

            // The loop skips the first and last station, so their uqk stays 0 and they add to
            // neither the weighted sums nor q2.
            for (int i = 1; i < stations.Length - 1; i++)
            {
                StationModel station = stations[i];

                double u30 = 0.005;
                // Written as a negation so that a NaN depth also takes the 0.015 branch.
                if (!(station.CalculationsResultsData.StationMeasurementResults.StationDepth > 0.3))
                {
                    u30 = 0.015;
                }

                int validCells = station.CalculationsResultsData.StationRiverMoving.PResult.Extrapolation.ValidCellCount;

                if (validCells <= 0)
                {
                    uqk[i] = station.CalculationsResultsData.StationMeasurementResults.StationDischarge;
                    continue;
                }

                // For example, 3 valid cells read index 2, which gives 0.0317; 15 cells are capped
                // at index 9, which gives 0.005.
                double Uvp4 = NumberOfCellsUncertaintyTable[Math.Min(validCells - 1, NumberOfCellsUncertaintyTable.Length - 1)];

                List<double> boatVelocityArrayX = new List<double>();
                List<double> boatVelocityArrayY = new List<double>();

                List<double> stdvtf = new List<double>();
                List<double> stdvx = new List<double>();
                List<double> stdvy = new List<double>();

                List<KeyValuePair<RiverSample, RiverMovingDischarge>> validSamples = station.CalculationsHelperData.SamplesUsedForProfileAveraging;
                int validSamplesLength = validSamples.Count;

                // Vertical
                for (int v = 0; v < validCells; v++)
                {
                    boatVelocityArrayX.Clear();
                    boatVelocityArrayY.Clear();
                    // Unlike CalculateFT2Method, a sample is dropped if either component is NaN,
                    // so the x and y lists stay the same length.
                    for (int k = 0; k < validSamplesLength; k++)
                    {
                        var tempSample = validSamples[k];
                        int compassOrLiquid = station.Station.EnableCompass ? 2 : 1;
                        var tempx = tempSample.Value.ProfileVelocity[compassOrLiquid, 0, v];
                        var tempy = tempSample.Value.ProfileVelocity[compassOrLiquid, 1, v];
                        
                        if (double.IsNaN(tempx) || double.IsNaN(tempy))
                        {
                            continue;
                        }

                        boatVelocityArrayX.Add(tempx);
                        boatVelocityArrayY.Add(tempy);
                    }

                    // StandardDeviation returns 0 for fewer than two values, so an empty cell
                    // lowers the averages instead of failing.
                    stdvtf.Add(StandardDeviation(boatVelocityArrayX, boatVelocityArrayX.Count));
                    stdvx.Add(StandardDeviation(boatVelocityArrayY, boatVelocityArrayY.Count));

                    // This is the magnitude of the cell's averaged velocity, taken from the two
                    // VelocityInMs rows.
                    stdvy.Add(Math.Sqrt(TalteVan.Globals.GlobalUtilities.Pow2(station.CalculationsHelperData.StationTableItem.StationRiverMoving.PResult.VelocityInMs[0][v]) + TalteVan.Globals.GlobalUtilities.Pow2(station.CalculationsHelperData.StationTableItem.StationRiverMoving.PResult.VelocityInMs[1][v])));
                }

                // For example, mean deviations of 0.04 and 0.03 give 0.0025, which over 25 samples
                // becomes 0.0001; its root, 0.01, over a mean magnitude of 0.5 gives a vyvt of
                // 0.02. The divisor is Samples.Count, not the per-cell count.
                var sumstd2 = (TalteVan.Globals.GlobalUtilities.Pow2(stdvtf.Average())) + (TalteVan.Globals.GlobalUtilities.Pow2(stdvx.Average()));
                sumstd2 /= station.CalculationsHelperData.Samples.Count;

                var sumstd22 = Math.Sqrt(sumstd2);

                var avg = stdvy.Average();
                var vyvt = 0.0d;
                // A non-positive or NaN average leaves vyvt at 0.
                if (avg > 0)
                {
                    vyvt = sumstd22 / avg;
                }

                var stationDischarge = station.CalculationsResultsData.StationMeasurementResults.StationDischarge;
                const double U = 0.005;

                // Udv collects all four per-station terms together while the next four lines keep
                // them apart, so the ΣQ² sum in Udv equals the sum of the four separate sums.
                Udv += TalteVan.Globals.GlobalUtilities.Pow2(stationDischarge) * (TalteVan.Globals.GlobalUtilities.Pow2(U) + TalteVan.Globals.GlobalUtilities.Pow2(u30) + TalteVan.Globals.GlobalUtilities.Pow2(Uvp4) + (TalteVan.Globals.GlobalUtilities.Pow2(vyvt) / validCells));
                Udp += TalteVan.Globals.GlobalUtilities.Pow2(stationDischarge) * TalteVan.Globals.GlobalUtilities.Pow2(U);
                Ubq += TalteVan.Globals.GlobalUtilities.Pow2(stationDischarge) * TalteVan.Globals.GlobalUtilities.Pow2(u30);
                Uvp2 += TalteVan.Globals.GlobalUtilities.Pow2(stationDischarge) * TalteVan.Globals.GlobalUtilities.Pow2(Uvp4);
                Uvp += TalteVan.Globals.GlobalUtilities.Pow2(stationDischarge) * (TalteVan.Globals.GlobalUtilities.Pow2(vyvt) / validCells);

                stdvtf.Clear();
                stdvx.Clear();
                stdvy.Clear();

                boatVelocityArrayX.Clear();
                boatVelocityArrayY.Clear();

                uqk[i] = station.CalculationsResultsData.StationMeasurementResults.StationDischarge;
            }

            var q2 = TalteVan.Globals.GlobalUtilities.Pow2(uqk.Sum());

            // Overall² is therefore Uj² + Uq² plus the squares of totUdp, totUbq, totUvpFinal and
            // totUvp.
            Udv = Math.Sqrt(TalteVan.Globals.GlobalUtilities.Pow2(Uj) + TalteVan.Globals.GlobalUtilities.Pow2(Uq) + Udv / q2);

            var totUvp = Math.Sqrt(Uvp / q2);
            var totUdp = Math.Sqrt(Udp / q2);
            var totUvpFinal = Math.Sqrt(Uvp2 / q2);
            var totUbq = Math.Sqrt(Ubq / q2);

            // Depth receives the depth-based u30 share, Width the constant U share, and
            // NumberOfCells the table share.
            return new UncertaintyCalculationResults(totUbq, totUvp, totUdp, totUvpFinal, Uj, Uq, Udv);
        }

        /// <summary>
        /// Returns the sample standard deviation (dividing by count − 1) of the first count
        /// entries, or 0 when count is 1 or less; for example, 1.0, 1.2 and 1.4 give 0.2.
        /// </summary>
        private static double StandardDeviation(System.Collections.Generic.IList<double> velocity, int count)
        {
            if (count <= 1)
            {
                return 0;
            }

            double xSum = 0;
            for (int i = 0; i < count; i++)
            {
                xSum += velocity[i];
            }

            double xAvg = xSum / count;

            double xStd = 0;
            for (int i = 0; i < count; i++)
            {
                xStd += TalteVan.Globals.GlobalUtilities.Pow2(velocity[i] - xAvg);
            }

            return Math.Sqrt(xStd / (count - 1));
        }

        private static double StandardError(System.Collections.Generic.IList<double> velocity, int count)
        {
            if (count <= 1)
            {
                return 0;
            }

            // For example, 0.2/√3 is about 0.1155.
            return StandardDeviation(velocity, count) / Math.Sqrt(count);
        }
    }
}
