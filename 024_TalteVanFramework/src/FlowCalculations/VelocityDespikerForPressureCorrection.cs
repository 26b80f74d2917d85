/*
 * Keeps a rolling window of the six most recent samples and recomputes a despiked water speed each
 * time a sample is added. The computation keeps samples whose two beam SNRs are both at least 1.75
 * and needs at least three of them. It takes the median X and median Y velocity separately and
 * returns the magnitude of that pair. The static overloads work on any sample list without the
 * rolling state. ClearSamples empties the window but leaves DespikedWaterSpeed at its last value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data.Probe;

namespace TalteVan.Framework.FlowCalculations
{
    public class VelocityDespikerForPressureCorrection
    {
        /// <summary>
        /// The initial capacity equals the window size, so the list never needs to grow. Referring
        /// to a const declared further down the class is valid in C#.
        /// </summary>
        private readonly List<ISampleBase> _samples = new List<ISampleBase>(RunningAveragingWindowSize);
        private const int RunningAveragingWindowSize = 6;
        private const int MinGoodSamples = 3;

        public double DespikedWaterSpeed { get; private set; }

        public void AddSample(ISampleBase sample)
        {
            // Dropping the oldest sample keeps the window at six or fewer. For example, adding a
            // seventh sample first removes the one added first.
            if (_samples.Count >= RunningAveragingWindowSize)
                _samples.RemoveAt(0);

            _samples.Add(sample);
            
            // This is NaN whenever fewer than three samples in the window pass the SNR filter.
            DespikedWaterSpeed = ComputeFilteredWaterSpeedFromSamples(_samples);
        }
        
        public void ClearSamples()
        {
            if (_samples.Count > 0)
                _samples.Clear();
        }

        /// <summary>
        /// This overload converts a list of Sample to an ISampleBase array and delegates to the
        /// overload below.
        /// </summary>
        public static double ComputeFilteredWaterSpeedFromSamples(IList<Sample> samples)
        {
            return ComputeFilteredWaterSpeedFromSamples(samples.Cast<ISampleBase>().ToArray());
        }

        /// <summary>
        /// Keeps samples where both beam SNRs are at least 1.75, then takes the median X and Y
        /// velocity on their own and returns their magnitude. The array is not sorted here; each
        /// axis is sorted below.
        /// </summary>
        public static double ComputeFilteredWaterSpeedFromSamples(IList<ISampleBase> samples)
        {
            ISampleBase[] goodSamples = samples.Where(s => s.Adv.Snr.Beam0 >= 1.75 && s.Adv.Snr.Beam1 >= 1.75)
                .ToArray();

            // With fewer than three good samples there is too little data for a median, so NaN is
            // returned.
            if (goodSamples.Length < MinGoodSamples)
                return Double.NaN;
            
            // For an even count the two middle values are averaged. For 4 good samples the window
            // is 2, Skip(4/2 - 1 = 1) and Take(2) average the 2nd and 3rd sorted values. For 5
            // good samples the window is 1, and Skip(2), Take(1) give the 3rd, middle value.
            int sampleAveragingWindowSize = (goodSamples.Length % 2 == 0) ? 2 : 1;

            double sortedXMedian = goodSamples
                        .Select(s => s.Adv.Velocity.X)
                        .OrderBy(v => v)
                        .Skip(((goodSamples.Length / 2)) - (sampleAveragingWindowSize - 1))
                        .Take(sampleAveragingWindowSize)
                        .Average();

            double sortedYMedian = goodSamples
                        .Select(s => s.Adv.Velocity.Y)
                        .OrderBy(v => v)
                        .Skip(((goodSamples.Length / 2)) - (sampleAveragingWindowSize - 1))
                        .Take(sampleAveragingWindowSize)
                        .Average();

            // This is the magnitude of the median components, not the median of each sample's
            // speed. For example, medians of 3 and 4 give 5.
            return Math.Sqrt(sortedXMedian * sortedXMedian + sortedYMedian * sortedYMedian);
        }
    }
}
