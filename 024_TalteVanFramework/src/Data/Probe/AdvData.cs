/*
 * Holds one sample's velocity, signal-to-noise and correlation-score readings and converts them to
 * and from a PropertyBag with units. The bag constructor reads the keys that Serialize writes, but
 * also accepts bags without a correlation score.
 */
using TalteVan.Framework.Common;
using TalteVan.Framework.Data.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Data.Probe
{
    public class AdvData : IPropertyBagSerializable
    {
        public AdvData(XyzData velocity, BeamData snr, BeamData correlationScore)
        {
            Velocity = velocity;
            Snr = snr;
            CorrelationScore = correlationScore;
        }

        public AdvData(PropertyBag propertyBag)
        {
            Velocity = propertyBag.GetXyzDataWithUnits("Velocity", Measurements.WaterSpeed);
            Snr = propertyBag.GetBeamDataWithUnits("Snr", Measurements.Snr);
            // A bag without the "CorrelationScore" key gets BeamData.UndefinedValue instead, so
            // bags written without that entry still load.
            CorrelationScore = propertyBag.Contains("CorrelationScore") ? propertyBag.GetBeamDataWithUnits("CorrelationScore", Measurements.FractionPercent) : BeamData.UndefinedValue;
        }

        public XyzData Velocity { get; private set; }
        public BeamData Snr { get; private set; }
        /// <summary>
        /// Marks this property as optional in serialized form, which matches the Contains check in
        /// the bag constructor.
        /// </summary>
        [PropertyBagOptionalSerialization]
        public BeamData CorrelationScore { get; private set; }

        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetXyzDataWithUnits("Velocity", Measurements.WaterSpeed, Velocity);
            propertyBag.SetBeamDataWithUnits("Snr", Measurements.Snr, Snr);
            // Always written, so a bag produced here always carries the key that the reader checks
            // for.
            propertyBag.SetBeamDataWithUnits("CorrelationScore", Measurements.FractionPercent, CorrelationScore);
            return propertyBag;
        }

        public static AdvData Deserialize(PropertyBag propertyBag)
        {
            return new AdvData(propertyBag);
        }
    }
}
