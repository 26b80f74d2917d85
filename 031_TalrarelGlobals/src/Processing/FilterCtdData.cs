/*
 * Removes spikes from a 1-based conductivity series and fills in unusable samples, returning a new
 * array and leaving the input untouched. A sliding window finds values far from the mean of their
 * neighbours and replaces them with that mean. Samples shallower than MinimumDepth, or with NaN
 * conductivity, are then filled from neighbouring samples, working outward from MaximumDepthSample
 * in both directions.
 */
using System;

namespace Talrarel.Globals.Processing
{
    static class FilterCtdData
    {
        public static MatlabArray<double> PerformCalculation(MatlabArray<double> Conductivity, MatlabArray<double> CorrectedPressure, double MinimumDepth, int MaximumDepthSample)
        {
            var SamplesPerScan = CorrectedPressure.Length;

            var FilteredConductivity = Conductivity.Clone();

            var Window = 5;
            const int SpikeLimit = 3;

            // Window bounds come from rounding half-widths away from zero, so interior windows
            // span six samples. With 10 samples, i=1 covers 1..4, i=5 covers 3..8, and every i
            // above 7 ends at 10.
            for (var i = 1; i <= SamplesPerScan; i++)
            {
                int FilterMin;
                if (i < System.Math.Round(Window / 2.0, MidpointRounding.AwayFromZero) + 1)
                {
                    FilterMin = 1;
                }
                else
                {
                    FilterMin = (int) System.Math.Round(i - Window/2.0, MidpointRounding.AwayFromZero);
                }

                int FilterMax;
                if (i > System.Math.Round(SamplesPerScan - Window/2.0, MidpointRounding.AwayFromZero) - 1)
                {
                    FilterMax = SamplesPerScan;
                }
                else
                {
                    FilterMax = (int) System.Math.Round(i + Window/2.0, MidpointRounding.AwayFromZero);
                }

                var Mean = 0.0;

                int j;
                for (j = FilterMin; j <= FilterMax; j++)
                {
                    Mean += Conductivity[j];
                }

                Mean = Mean/(FilterMax - FilterMin + 1);

                var Std = 0.0;

                for (var k = FilterMin; k <= FilterMax; k++)
                {
                    Std += System.Math.Pow(Conductivity[k] - Mean, 2);
                }

                Std = System.Math.Sqrt(Std/(FilterMax - FilterMin + 1));

                // Each window sample is compared with the mean and population deviation of the
                // other samples in the window. If it lies more than three deviations away, it is
                // replaced by that leave-one-out mean. Tests read the raw Conductivity, so earlier
                // replacements never affect later windows, and a sample tested in several windows
                // keeps the last replacement.
                for (var l = FilterMin; l <= FilterMax; l++)
                {
                    var Count = FilterMax - FilterMin + 1;
                    var OtherMean = (Mean*Count - Conductivity[l])/(Count - 1);
                    var OtherStd = 0.0;
                    for (var m = FilterMin; m <= FilterMax; m++)
                    {
                        if (m != l)
                        {
                            OtherStd += System.Math.Pow(Conductivity[m] - OtherMean, 2);
                        }
                    }
                    OtherStd = System.Math.Sqrt(OtherStd/(Count - 1));
                    if (System.Math.Abs(Conductivity[l] - OtherMean) > (OtherStd*SpikeLimit))
                    {
                        FilteredConductivity[l] = OtherMean;
                    }
                }
            }

            // Walks from one past the deepest sample back to index 1, so each shallow or NaN
            // sample copies the already-filled value at the next index and replacements chain back
            // to the start. A replaced sample at MaximumDepthSample + 1 reads the index after it,
            // which must exist.
            for (var i = MaximumDepthSample + 1; i >= 1; i--)
            {
                if (CorrectedPressure[i] < MinimumDepth || double.IsNaN(Conductivity[i]))
                {
                    FilteredConductivity[i] = FilteredConductivity[i + 1];
                }
            }

            // Mirror pass over the samples from the deepest point onward, copying the previous
            // index forward; a replaced sample at index 1 would read index 0 and throw.
            for (var i = MaximumDepthSample; i <= SamplesPerScan; i++)
            {
                if (CorrectedPressure[i] < MinimumDepth || double.IsNaN(Conductivity[i]))
                {
                    FilteredConductivity[i] = FilteredConductivity[i - 1];
                }
            }

            return FilteredConductivity;
        }
    }
}
