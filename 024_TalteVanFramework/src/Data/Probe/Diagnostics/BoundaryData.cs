/*
 * Holds a diagnostics sample's boundary range, velocity ambiguity and maximum ping precision, and
 * converts them to and from a PropertyBag with units. The range is tagged as distance, and both
 * velocity figures as water speed.
 */
using TalteVan.Framework.Common;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Data.Probe.Diagnostics
{
    public class BoundaryData : IPropertyBagSerializable
    {
        public BoundaryData(double boundaryRange, double velocityAmbiguity, double maxPingPrecision)
        {
            BoundaryRange = boundaryRange;
            VelocityAmbiguity = velocityAmbiguity;
            MaxPingPrecision = maxPingPrecision;
        }

        /// <summary>
        /// Reads the same three keys and measurement kinds that Serialize writes. Renaming a key on
        /// only one side would stop previously saved bags from reading back.
        /// </summary>
        public BoundaryData(PropertyBag propertyBag)
        {
            BoundaryRange = propertyBag.GetValueWithUnits("BoundaryRange", Measurements.Distance);
            VelocityAmbiguity = propertyBag.GetValueWithUnits("VelocityAmbiguity", Measurements.WaterSpeed);
            MaxPingPrecision = propertyBag.GetValueWithUnits("MaxPingPrecision", Measurements.WaterSpeed);
        }

        public double BoundaryRange { get; private set; }
        public double VelocityAmbiguity { get; private set; }
        public double MaxPingPrecision { get; private set; }

        /// <summary>
        /// Produces the bag that the PropertyBag constructor reads. DiagnosticsSample and
        /// DiagnosticsSummary store it under "Boundary".
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetValueWithUnits("BoundaryRange", Measurements.Distance, BoundaryRange);
            propertyBag.SetValueWithUnits("VelocityAmbiguity", Measurements.WaterSpeed, VelocityAmbiguity);
            propertyBag.SetValueWithUnits("MaxPingPrecision", Measurements.WaterSpeed, MaxPingPrecision);
            return propertyBag;
        }

        /// <summary>
        /// Static factory passed to GetSerializable when DiagnosticsSample and DiagnosticsSummary
        /// read their "Boundary" entry.
        /// </summary>
        public static BoundaryData Deserialize(PropertyBag propertyBag)
        {
            return new BoundaryData(propertyBag);
        }
    }
}
