/*
 * Builds one beam check ping from the instrument's beam check structure or from a property bag,
 * writes it back to a property bag, and averages several pings. A beam the ping lacks is kept as a
 * null entry in Beams with NaN noise. Serialize writes that entry as an empty bag, and the bag
 * constructor turns a bag without CellAmplitudes back into null, so a save and reload keeps the
 * gap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Components3;
using Talrarel.Globals.Persistence;

namespace Talrarel.UI.Views.BeamCheck
{
    /// <summary>
    /// One beam check ping: the profile of each beam and the noise level of the four slanted
    /// beams and the vertical beam. Read from the instrument's beam check structure, or from a
    /// recorded .bng file.
    /// </summary>
    public sealed class BeamCheckSample
    {
        public const int BeamCount = 5;

        public BeamCheckSample(BeamCheckBeamData[] beams, double[] noise)
        {
            Beams = beams;
            Noise = noise;
        }

        /// <summary>
        /// Reads the sample the instrument's beam check returns.
        /// </summary>
        public BeamCheckSample(PeldetroFixedValue sample)
        {
            Beams = new BeamCheckBeamData[BeamCount];
            Noise = new double[BeamCount];
            for (int beam = 0; beam < BeamCount; beam++)
            {
                // For beam 2 the prefix is "beam[2].", so its fields are read as
                // "beam[2].amplitude", "beam[2].noise" and so on.
                string path = "beam[" + beam.ToString(CultureInfo.InvariantCulture) + "].";
                if (!sample.Has(path + "amplitude"))
                {
                    // A beam with no amplitude field leaves its Beams entry null.
                    Noise[beam] = double.NaN;
                    continue;
                }

                // The amplitude field arrives as an untyped array, so each element is converted to
                // double on its own.
                Beams[beam] = new BeamCheckBeamData(
                    ((Array)sample.Get(path + "amplitude", "", eYdfFieldFormat.YDF_REAL64)).Cast<object>().Select(Convert.ToDouble).ToArray(),
                    Convert.ToDouble(sample.Get(path + "angle", "rad", eYdfFieldFormat.YDF_REAL64)),
                    Convert.ToDouble(sample.Get(path + "rangeOffset", "m", eYdfFieldFormat.YDF_REAL64)),
                    Convert.ToDouble(sample.Get(path + "rangeScale", "m", eYdfFieldFormat.YDF_REAL64)),
                    Convert.ToDouble(sample.Get(path + "countsToDbScale", "", eYdfFieldFormat.YDF_REAL64)),
                    Convert.ToDouble(sample.Get(path + "countsToDbOffset", "", eYdfFieldFormat.YDF_REAL64)));
                Noise[beam] = Convert.ToDouble(sample.Get(path + "noise", "", eYdfFieldFormat.YDF_REAL64));
            }
        }

        public BeamCheckSample(PropertyBag serializationInfo)
        {
            Beams = serializationInfo.GetPropertyBagList("Beams").Select(b => b.Exists("CellAmplitudes") ? new BeamCheckBeamData(b) : null).ToArray();
            Noise = serializationInfo.GetDoubleArray("Noise");
        }

        public BeamCheckBeamData[] Beams { get; private set; }

        public double[] Noise { get; private set; }

        public PropertyBag Serialize()
        {
            var serializationInfo = new PropertyBag();
            // An empty bag holds the place of a missing beam, so beam indexes stay aligned on
            // reload.
            serializationInfo.AddValue("Beams", Beams.Select(b => b == null ? new PropertyBag() : b.Serialize()).ToList());
            serializationInfo.AddValue("Noise", Noise);
            return serializationInfo;
        }

        /// <summary>
        /// The mean of several samples: beam by beam and cell by cell, and the mean noise.
        /// </summary>
        public static BeamCheckSample Average(IList<BeamCheckSample> samples)
        {
            var beams = new BeamCheckBeamData[BeamCount];
            var noise = new double[BeamCount];
            for (int beam = 0; beam < BeamCount; beam++)
            {
                // Pings that lack this beam are skipped, so its profile is averaged only over the
                // pings that have it.
                var profiles = samples.Select(s => s.Beams[beam]).Where(b => b != null).ToArray();
                beams[beam] = profiles.Length == 0 ? null : BeamCheckBeamData.Average(profiles);
                // Noise includes every ping, so one NaN noise makes the mean NaN. An empty list
                // makes Average throw InvalidOperationException.
                noise[beam] = samples.Average(s => s.Noise[beam]);
            }

            return new BeamCheckSample(beams, noise);
        }
    }
}
