/*
 * Averages filtered CTD temperature and conductivity into depth bins, separately for the
 * descending and ascending parts of a cast, then merges the two into one profile.
 * PerformCalculation runs the whole sequence: it builds bin edges and centres from MaximumDepth
 * and BinStep, assigns each sample to a bin and a cast direction, and forms speed-weighted means.
 * It then fills empty bins and blends down and up values with depth-dependent weights. MatlabArray
 * values are indexed here from 1 to their length, and -999 marks missing data in both inputs and
 * outputs.
 */
using System;

namespace Talrarel.Globals.Processing
{
    public static class BinCtdData
    {
        /// <summary>
        /// Sentinel for missing data: samples whose pressure equals it are skipped, and bins that
        /// receive no samples are set to it until gap filling replaces them.
        /// </summary>
        private const double InvalidValue = -999d;

        #region PerformCalculation

        /// <summary>
        /// Per-sample arrays are read at indices 1..FilteredPressure.Length, so they must be at
        /// least that long. MaximumDepthSample splits the down cast (samples at or before it) from
        /// the up cast (samples after it) and is also used to read FilteredPressure, so it must be
        /// a valid index. Bin receives bin centres; Tbin and Cbin receive the blended profile.
        /// </summary>
        public static void PerformCalculation(MatlabArray<double> FilteredPressure, MatlabArray<double> FilteredTemperature, MatlabArray<double> FilteredConductivity, MatlabArray<double> Diag_HousingTemp, double MaximumDepth, int MaximumDepthSample,
            double BinStep, double MinimumVelocity, MatlabArray<double> dpdt, out MatlabArray<double> Bin, out MatlabArray<double> Tbin, out MatlabArray<double> Cbin,
            out MatlabArray<double> DownTemperature, out MatlabArray<double> DownConductivity, out MatlabArray<double> UpTemperature, out MatlabArray<double> UpConductivity)
        {
            int m = FilteredPressure.Length;

            // Example: MaximumDepth 10.3 and BinStep 1 give floor(10.3) + 1 = 11 bins.
            int numberOfBins = (int)System.Math.Floor(MaximumDepth / BinStep) + 1;

            // With the example above, difference is 1 * 11 - 0.5 = 10.5, which is at least 10.3 -
            // 0.5, so the first branch is taken and the count stays at 11.
            double difference = (BinStep * (numberOfBins)) - (BinStep / 2);
            double maxBin = difference;

            if (difference >= (MaximumDepth - (BinStep / 2)))
            {
                maxBin = MaximumDepth;
            }
            else
            {
                numberOfBins = numberOfBins + 1;
                maxBin = MaximumDepth;
            }

            MatlabArray<double> HalfBin = new MatlabArray<double>(numberOfBins);
            Bin = new MatlabArray<double>(numberOfBins);

            // HalfBin[i] is the upper edge of bin i and Bin[i] its centre, so BinStep 1 gives
            // edges 1, 2, 3 and centres 0.5, 1.5, 2.5.
            for (int i = 1; i <= numberOfBins - 1; i++)
            {
                HalfBin[i] = i * BinStep;
                Bin[i] = HalfBin[i] - (BinStep / 2);
            }

            HalfBin[numberOfBins] = numberOfBins * BinStep;
            // The last bin's centre is pinned to MaximumDepth (10.3 in the example) rather than a
            // half step, so the deepest value sits at the true bottom.
            Bin[numberOfBins] = maxBin;

            // Weight sums for the down cast: each accepted sample adds its absolute dpdt, so
            // faster samples count more in the bin mean.
            MatlabArray<double> TimeInDownBin = new MatlabArray<double>(numberOfBins);

            DownConductivity = new MatlabArray<double>(numberOfBins);
            DownTemperature = new MatlabArray<double>(numberOfBins);

            MatlabArray<double> DiagTempDown = new MatlabArray<double>(numberOfBins);
            MatlabArray<double> SampleCountDown = new MatlabArray<double>(numberOfBins);

            int EmptyDownTimeCount = 0;

            MatlabArray<double> TimeInUpBin = new MatlabArray<double>(numberOfBins);

            UpConductivity = new MatlabArray<double>(numberOfBins);
            UpTemperature = new MatlabArray<double>(numberOfBins);

            MatlabArray<double> DiagTempUp = new MatlabArray<double>(numberOfBins);
            MatlabArray<double> SampleCountUp = new MatlabArray<double>(numberOfBins);

            int EmptyUpTimeCount = 0;

            int b = 0;

            for (int s = 1; s <= m; s++)
            {
                if (FilteredPressure[s] != InvalidValue)
                {
                    int i = 1;
                    int k = 0;

                    // Stops at the first bin whose upper edge is at least the pressure, or at the
                    // last bin. Example with BinStep 1: pressure 2.3 passes edges 1 and 2 and
                    // stops at i = 3, the bin covering (2, 3].
                    while (i < numberOfBins && HalfBin[i] < FilteredPressure[s] && k == 0)
                    {
                        if (i < numberOfBins) { i = i + 1; } else { k = 1; }
                    }

                    if (i >= 1)
                    {
                        // Together with the next line this leaves b equal to the bin found by the
                        // search; deeper pressures are capped into the last bin.
                        i = i - 1;
                        b = i + 1;

                        if (b >= numberOfBins) { b = numberOfBins; }

                        double absdpdt = System.Math.Abs(dpdt[s]);
                        double absdpdth = System.Math.Abs(dpdt[s]);

                        // Down-cast samples must come at or before the deepest sample, move faster
                        // than MinimumVelocity and lie at least 0.05 down.
                        if (s <= MaximumDepthSample && absdpdt > MinimumVelocity && FilteredPressure[s] >= 0.05)
                        {
                            TimeInDownBin[b] = TimeInDownBin[b] + absdpdt;

                            DownConductivity[b] = DownConductivity[b] + FilteredConductivity[s] * absdpdt;
                            DownTemperature[b] = DownTemperature[b] + FilteredTemperature[s] * absdpdt;

                            DiagTempDown[b] = DiagTempDown[b] + Diag_HousingTemp[s];

                            SampleCountDown[b] = SampleCountDown[b] + 1;
                        }
                        else if (s > MaximumDepthSample && absdpdth > MinimumVelocity && FilteredPressure[s] - FilteredPressure[MaximumDepthSample] < 0.50 && FilteredPressure[s] >= 0.05)
                        {
                            // Up-cast samples must come after the deepest sample, move fast
                            // enough, lie at least 0.05 down and be less than 0.50 deeper than the
                            // pressure at MaximumDepthSample.
                            TimeInUpBin[b] = TimeInUpBin[b] + absdpdth;

                            UpConductivity[b] = UpConductivity[b] + FilteredConductivity[s] * absdpdth;
                            UpTemperature[b] = UpTemperature[b] + FilteredTemperature[s] * absdpdth;

                            DiagTempUp[b] = DiagTempUp[b] + Diag_HousingTemp[s];

                            SampleCountUp[b] = SampleCountUp[b] + 1;
                        }
                    }
                }
            }

            int bin;
            // Converts sums to speed-weighted means. Example: T 10 at weight 0.2 and T 12 at
            // weight 0.6 give (2 + 7.2) / 0.8 = 11.5.
            for (bin = 1; bin <= numberOfBins; bin++)
            {
                if (SampleCountDown[bin] == 0)
                {
                    EmptyDownTimeCount = EmptyDownTimeCount + 1;

                    DownConductivity[bin] = InvalidValue;
                    DownTemperature[bin] = InvalidValue;

                    DiagTempDown[bin] = DiagTempDown[bin] / SampleCountDown[bin];
                }
                else
                {
                    DownConductivity[bin] = DownConductivity[bin] / TimeInDownBin[bin];
                    DownTemperature[bin] = DownTemperature[bin] / TimeInDownBin[bin];

                    DiagTempDown[bin] = DiagTempDown[bin] / SampleCountDown[bin];
                }

                if (SampleCountUp[bin] == 0)
                {
                    EmptyUpTimeCount = EmptyUpTimeCount + 1;

                    UpConductivity[bin] = InvalidValue;
                    UpTemperature[bin] = InvalidValue;

                    DiagTempUp[bin] = DiagTempUp[bin] / SampleCountUp[bin];
                }
                else
                {
                    UpConductivity[bin] = UpConductivity[bin] / TimeInUpBin[bin];
                    UpTemperature[bin] = UpTemperature[bin] / TimeInUpBin[bin];

                    DiagTempUp[bin] = DiagTempUp[bin] / SampleCountUp[bin];
                }
            }

            int index;

            // Fill in beginning and end gaps in down cast
            if (DownTemperature[1] == InvalidValue)
            {
                // A missing top bin copies the first valid bin below it; if no bin is valid the
                // scan stops at the last bin and -999 is copied.
                index = 1;
                int e = 0;

                while (DownTemperature[index] == InvalidValue && e == 0)
                {
                    if (index < numberOfBins)
                        index = index + 1;
                    else e = 1;
                }

                DownTemperature[1] = DownTemperature[index];
                DownConductivity[1] = DownConductivity[index];
            }
            if (DownTemperature[numberOfBins] == InvalidValue)
            {
                // A missing bottom bin copies the nearest valid bin above it.
                index = numberOfBins;
                int e = 0;

                while (DownTemperature[index] == InvalidValue && e == 0)
                {
                    if (index > 1) index = index - 1; else e = 1;
                }

                DownTemperature[numberOfBins] = DownTemperature[index];
                DownConductivity[numberOfBins] = DownConductivity[index];
            }

            // Fill in rest of gaps with average below and above gap - except the first and last bins.
            int tempIndex;

            // Interior gaps average the previous bin, already filled because bins are processed in
            // order, with the next valid bin. Example: bin 3 = 10, bins 4 and 5 missing, bin 6 =
            // 13 gives bin 4 = 11.5 and bin 5 = 12.25.
            for (int i = 2; i <= numberOfBins - 1; i++)
            {
                if (DownTemperature[i] == InvalidValue)
                {
                    tempIndex = i;
                    int e = 0;

                    while (DownTemperature[tempIndex] == InvalidValue && e == 0)
                    {
                        if (tempIndex < numberOfBins)
                            tempIndex = tempIndex + 1;
                        else e = 1;
                    }

                    DownTemperature[i] = (DownTemperature[i - 1] + DownTemperature[tempIndex]) / 2;

                    DownConductivity[i] = (DownConductivity[i - 1] + DownConductivity[tempIndex]) / 2;
                }
            }

            // Fill in beginning and end gaps in up cast
            if (UpTemperature[1] == InvalidValue)
            {
                // Top-bin fill for the up cast follows the same rule as for the down cast.
                index = 1;
                int e = 0;

                while (UpTemperature[index] == InvalidValue && e == 0)
                {
                    if (index < numberOfBins)
                        index = index + 1;
                    else e = 1;
                }

                UpTemperature[1] = UpTemperature[index];
                UpConductivity[1] = UpConductivity[index];
            }

            // The bottom up-cast bin is replaced by the nearest valid down-cast value when it is
            // missing or warmer than the down cast there.
            if (UpTemperature[numberOfBins] > DownTemperature[numberOfBins] || UpTemperature[numberOfBins] == InvalidValue)
            {
                index = numberOfBins;
                int e = 0;

                while (DownTemperature[index] == InvalidValue && e == 0)
                {
                    if (index > 1) index = index - 1; else e = 1;
                }

                UpTemperature[numberOfBins] = DownTemperature[index];

                UpConductivity[numberOfBins] = DownConductivity[index];
            }

            // The same replacement applies to the second-deepest bin, using its own down-cast
            // value or the nearest valid one above it.
            if (UpTemperature[numberOfBins - 1] > DownTemperature[numberOfBins - 1] || UpTemperature[numberOfBins - 1] == InvalidValue)
            {
                index = numberOfBins - 1;
                int e = 0;

                while (DownTemperature[index] == InvalidValue && e == 0)
                {
                    if (index > 1) index = index - 1; else e = 1;
                }

                UpTemperature[numberOfBins - 1] = DownTemperature[index];

                UpConductivity[numberOfBins - 1] = DownConductivity[index];
            }

            for (int i = 2; i <= numberOfBins - 1; i++)
            {
                if (UpTemperature[i] == InvalidValue)
                {
                    tempIndex = i;
                    int e = 0;

                    while (UpTemperature[tempIndex] == InvalidValue && e == 0)
                    {
                        if (tempIndex < numberOfBins)
                            tempIndex = tempIndex + 1;
                        else e = 1;
                    }

                    UpTemperature[i] = (UpTemperature[i - 1] + UpTemperature[tempIndex]) / 2;

                    UpConductivity[i] = (UpConductivity[i - 1] + UpConductivity[tempIndex]) / 2;
                }
            }

            // Blend weights: ff3 weights the down cast and ff5 the up cast in the final average.
            MatlabArray<double> ff3 = new MatlabArray<double>(numberOfBins);
            MatlabArray<double> ff4 = new MatlabArray<double>(numberOfBins);
            MatlabArray<double> ff5 = new MatlabArray<double>(numberOfBins, 1);
            MatlabArray<double> ff6 = new MatlabArray<double>(numberOfBins);
            MatlabArray<double> ff7 = new MatlabArray<double>(numberOfBins);
            MatlabArray<double> ff10 = new MatlabArray<double>(numberOfBins);
            MatlabArray<double> ff11 = new MatlabArray<double>(numberOfBins);

            for (int bin2 = 1; bin2 <= numberOfBins; bin2++)
            {
                if (bin2 < numberOfBins)
                {
                    // Absolute temperature gradient per unit depth, a forward difference for each
                    // bin except the last, which uses a backward difference.
                    ff10[bin2] = System.Math.Abs(DownTemperature[bin2 + 1] - DownTemperature[bin2]) / (Bin[bin2 + 1] - Bin[bin2]);
                    ff11[bin2] = System.Math.Abs(UpTemperature[bin2 + 1] - UpTemperature[bin2]) / (Bin[bin2 + 1] - Bin[bin2]);
                }
                if (bin2 == numberOfBins)
                {
                    ff10[bin2] = System.Math.Abs(DownTemperature[bin2 - 1] - DownTemperature[bin2]) / (Bin[bin2] - Bin[bin2 - 1]);
                    ff11[bin2] = System.Math.Abs(UpTemperature[bin2 - 1] - UpTemperature[bin2]) / (Bin[bin2] - Bin[bin2 - 1]);
                }
            }

            // End bins average only two gradients because they have a single neighbour.
            ff6[1] = (ff10[1] + ff10[2]) / 2;
            ff7[1] = (ff11[1] + ff11[2]) / 2;

            ff6[numberOfBins] = (ff10[numberOfBins] + ff10[numberOfBins - 1]) / 2;
            ff7[numberOfBins] = (ff11[numberOfBins] + ff11[numberOfBins - 1]) / 2;

            // Depth below which the down-cast weight ramps in rather than being 1.
            double nansize = 2;

            // Runs from deep to shallow so ff4[bin2 + 1] is already set when a shallow bin with a
            // weak up-cast gradient takes half of it.
            for (int bin2 = numberOfBins - 1; bin2 >= 2; bin2--)
            {
                ff6[bin2] = (ff10[bin2 - 1] + ff10[bin2] + ff10[bin2 + 1]) / 3;
                ff7[bin2] = (ff11[bin2 - 1] + ff11[bin2] + ff11[bin2 + 1]) / 3;

                if (Bin[bin2] <= nansize)
                {
                    // Example: a centre of 1 gives (1 / 2)^2 = 0.25, so shallower bins lean more
                    // on the up cast.
                    ff4[bin2] = System.Math.Pow(Bin[bin2] / nansize, 2);

                    if (ff7[bin2] < 0.25)
                    {
                        ff4[bin2] = ff4[bin2 + 1] * 0.5;
                    }
                }
                else
                {
                    ff4[bin2] = 1;
                }

                // Bins below 90% of MaximumDepth get no up-cast weight before smoothing.
                if (Bin[bin2] > 0.9 * MaximumDepth)
                {
                    ff5[bin2] = 0;
                    ff3[bin2] = 1;
                }
                else
                {
                    ff5[bin2] = 1;
                }
            }

            ff4[1] = 0;

            // Runs shallow to deep and reuses the already smoothed previous value, so both weights
            // change gradually across the ramp zones.
            for (int bin2 = 2; bin2 <= numberOfBins - 1; bin2++)
            {
                ff3[bin2] = (ff3[bin2 - 1] + ff4[bin2] + ff4[bin2 + 1]) / 3;
                ff5[bin2] = (ff5[bin2 - 1] + ff5[bin2] + ff5[bin2 + 1]) / 3;
            }

            // End values are fixed after smoothing: the surface bin uses only the up cast, and
            // when MaximumDepth exceeds nansize the bottom bin uses only the down cast.
            ff3[numberOfBins] = 1;

            ff3[1] = 0;
            ff5[1] = 1;

            if (MaximumDepth > nansize)
            {
                ff5[numberOfBins] = 0;
            }

            Tbin = new MatlabArray<double>(numberOfBins);
            Cbin = new MatlabArray<double>(numberOfBins);

            for (int i = 1; i <= numberOfBins; i++)
            {
                // Weighted mean of the two casts. Example: down 10, up 12, ff3 0.5 and ff5 1 give
                // (5 + 12) / 1.5 = 11.33.
                Tbin[i] = ((DownTemperature[i] * ff3[i]) + (UpTemperature[i] * ff5[i])) / (ff3[i] + ff5[i]);
                Cbin[i] = ((DownConductivity[i] * ff3[i]) + (UpConductivity[i] * ff5[i])) / (ff3[i] + ff5[i]);
            }
        }
        #endregion
    }
}
