/*
 * Stores three figures for one beam (noise level, peak position and peak level) and converts them
 * to and from a PropertyBag. Each value is tagged with its measurement kind: counts, distance and
 * SNR respectively.
 */
using TalteVan.Framework.Common;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Data.Probe
{
    public class BeamStatistics : IPropertyBagSerializable
    {
        public BeamStatistics(double noiseLevel, double peakPosition, double peakLevel)
        {
            NoiseLevel = noiseLevel;
            PeakPosition = peakPosition;
            PeakLevel = peakLevel;
        }

        /// <summary>
        /// Each key must be read with the same measurement kind that Serialize uses, or the stored
        /// value would be interpreted in the wrong unit.
        /// </summary>
        public BeamStatistics(PropertyBag propertyBag)
        {
            NoiseLevel = propertyBag.GetValueWithUnits("NoiseLevel", Measurements.Counts);
            PeakPosition = propertyBag.GetValueWithUnits("PeakPosition", Measurements.Distance);
            PeakLevel = propertyBag.GetValueWithUnits("PeakLevel", Measurements.Snr);
        }

        public double NoiseLevel { get; private set; }
        public double PeakPosition { get; private set; }
        public double PeakLevel { get; private set; }



        /// <summary>
        /// Writes the three values under the keys and kinds that the PropertyBag constructor
        /// expects.
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetValueWithUnits("NoiseLevel", Measurements.Counts, NoiseLevel);
            propertyBag.SetValueWithUnits("PeakPosition", Measurements.Distance, PeakPosition);
            propertyBag.SetValueWithUnits("PeakLevel", Measurements.Snr, PeakLevel);
            return propertyBag;
        }

        /// <summary>
        /// Static factory passed to bag lookups, such as the "Statistics" read in
        /// DiagnosticsBeamData and the "Beams" list read in DiagnosticsSummary.
        /// </summary>
        public static BeamStatistics Deserialize(PropertyBag propertyBag)
        {
            return new BeamStatistics(propertyBag);
        }
    }
}
