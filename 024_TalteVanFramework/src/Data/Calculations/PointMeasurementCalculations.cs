/*
 * Holds the computed results for a single point measurement: warning flags, velocity and its
 * standard error, flow angle, per-beam SNR and its standard deviation, sample and spike counts,
 * tilt and a boundary avoidance status. A new instance is set to undefined values by ClearValues.
 * Serialize and the PropertyBag constructor pair up key by key, and Clone builds a new instance
 * with every property assigned from this one.
 */
using TalteVan.Framework.Common;
using TalteVan.Framework.Utilities;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Data.Calculations
{
    public class PointMeasurementCalculations : IPropertyBagSerializable
    {
        #region Public Members

        public PointMeasurementCalculations()
        {
            ClearValues();
        }

        public PointMeasurementCalculations(PropertyBag propertyBag)
        {
            Warnings = propertyBag.GetEnumArray<QualityControlWarnings>("Warnings").ToQualityControlWarnings();
            Velocity = propertyBag.GetXyzDataWithUnits("Velocity", Measurements.WaterSpeed);
            VelocityStandardError = propertyBag.GetXyzDataWithUnits("VelocityStandardError", Measurements.WaterSpeed);
            FlowAngle = propertyBag.GetValueWithUnits("FlowAngle", Measurements.Angle);
            // SNR is read as BeamData, one value per beam, rather than as a single double as in
            // DataFileCalculations.
            Snr = propertyBag.GetBeamDataWithUnits("Snr", Measurements.Snr);
            SnrStandardDeviation = propertyBag.GetBeamDataWithUnits("SnrStandardDeviation", Measurements.Snr);
            Samples = propertyBag.GetInt("Samples");
            Spikes = propertyBag.GetInt("Spikes");
            Tilt = propertyBag.GetValueWithUnits("Tilt", Measurements.Angle);
            BoundaryAvoidance = propertyBag.GetEnum<BoundaryAvoidanceStatus>("BoundaryAvoidance");
        }

        public QualityControlWarnings Warnings { get; set; }
        public XyzData Velocity { get; set; }
        public XyzData VelocityStandardError { get; set; }
        public double FlowAngle { get; set; }
        public BeamData Snr { get; set; }
        public BeamData SnrStandardDeviation { get; set; }
        public int Samples { get; set; }
        public int Spikes { get; set; }
        public double Tilt { get; set; }
        public BoundaryAvoidanceStatus BoundaryAvoidance { get; set; }

        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            
            // Warnings is split into an array of enum values because it can combine several flags,
            // while BoundaryAvoidance below is stored as a single enum value.
            propertyBag.SetEnumArray("Warnings", Warnings.ToEnumArrayCompatible());
            propertyBag.SetXyzDataWithUnits("Velocity", Measurements.WaterSpeed, Velocity);
            propertyBag.SetXyzDataWithUnits("VelocityStandardError", Measurements.WaterSpeed, VelocityStandardError);
            propertyBag.SetValueWithUnits("FlowAngle", Measurements.Angle, FlowAngle);
            
            propertyBag.SetBeamDataWithUnits("Snr", Measurements.Snr, Snr);
            propertyBag.SetBeamDataWithUnits("SnrStandardDeviation", Measurements.Snr, SnrStandardDeviation);
            propertyBag.SetInt("Samples", Samples);
            propertyBag.SetInt("Spikes", Spikes);
            propertyBag.SetValueWithUnits("Tilt", Measurements.Angle, Tilt);
            propertyBag.SetEnum("BoundaryAvoidance", BoundaryAvoidance);
            return propertyBag;
        }

        public PointMeasurementCalculations Clone()
        {
            // Clone goes through the parameterless constructor, which clears everything first; the
            // initializer then overwrites all ten properties, so a property added to the class but
            // not to this list stays cleared in the copy.
            return new PointMeasurementCalculations
            {
                Warnings = Warnings,
                Velocity = Velocity,
                VelocityStandardError = VelocityStandardError,
                FlowAngle = FlowAngle,
                Snr = Snr,
                SnrStandardDeviation = SnrStandardDeviation,
                Samples = Samples,
                Spikes = Spikes,
                Tilt = Tilt,
                BoundaryAvoidance = BoundaryAvoidance,
            };
        }

        public void ClearValues()
        {
            Warnings = QualityControlWarnings.None;
            Velocity = XyzData.UndefinedValue;
            VelocityStandardError = XyzData.UndefinedValue;
            FlowAngle = double.NaN;
            Snr = BeamData.UndefinedValue;
            SnrStandardDeviation = BeamData.UndefinedValue;
            // The integer counts cannot be NaN, so a cleared instance reports 0 samples and 0
            // spikes, which looks the same as a measurement that had none.
            Samples = 0;
            Spikes = 0;
            Tilt = double.NaN;
            // Undefined has its own translation in BoundaryAvoidanceStatusExtensions.
            BoundaryAvoidance = BoundaryAvoidanceStatus.Undefined;
        }

        public static PointMeasurementCalculations Deserialize(PropertyBag propertyBag)
        {
            return new PointMeasurementCalculations(propertyBag);
        }

        #endregion
    }
}
