/*
 * Holds five quality-control thresholds and round-trips them through a PropertyBag, tagging each
 * number with a measurement type. The thresholds cover SNR, standard error, spikes, velocity angle
 * and tilt angle. Serialize writes exactly the five keys the bag constructor reads. Clone copies
 * each value onto a default instance. DataCollectionConfiguration creates and clones the instance
 * it owns.
 */
namespace TalteVan.Framework.Configuration
{
    using Framework.Common;
    using Globals.Persistence;
    using TalteVan.Units;

    public class QualityControlConfiguration : IPropertyBagSerializable
    {
        #region Constants

        /// <summary>
        /// Because this is a public const, its value is compiled into any code that references it,
        /// and the parameterless constructor uses it as the starting SNR threshold.
        /// </summary>
        public const double DefaultSnrThreshold = 10;

        #endregion

        #region Constructors

        public QualityControlConfiguration()
        {
            SnrThreshold = DefaultSnrThreshold;
            StdErrorThreshold = 0.01;
            SpikeThreshold = 0.1;
            VelocityAngleForWarning = 20;
            TiltAngleForWarning = 5;
        }

        public QualityControlConfiguration(PropertyBag propertyBag)
        {
            // Each key is read with the same measurement type that Serialize writes it with. Any
            // change to a key name or type must be made on both sides, or a saved bag will no
            // longer load back to the same values.
            SnrThreshold = propertyBag.GetValueWithUnits("SnrThreshold", Measurements.Snr);
            StdErrorThreshold = propertyBag.GetValueWithUnits("StdErrorThreshold", Measurements.WaterSpeed);
            SpikeThreshold = propertyBag.GetValueWithUnits("SpikeThreshold", Measurements.FractionPercent);
            VelocityAngleForWarning = propertyBag.GetValueWithUnits("VelocityAngleForWarning", Measurements.Angle);
            TiltAngleForWarning = propertyBag.GetValueWithUnits("TiltAngleForWarning", Measurements.Angle);
        }

        #endregion

        #region Properties

        public double SnrThreshold { get; set; }

        public double StdErrorThreshold { get; set; }

        public double SpikeThreshold { get; set; }

        public double VelocityAngleForWarning { get; set; }

        public double TiltAngleForWarning { get; set; }

        #endregion

        #region Serialization

        public PropertyBag Serialize()
        {
            PropertyBag pb = new PropertyBag();
            pb.SetValueWithUnits("SnrThreshold", Measurements.Snr, SnrThreshold);
            pb.SetValueWithUnits("StdErrorThreshold", Measurements.WaterSpeed, StdErrorThreshold);
            pb.SetValueWithUnits("SpikeThreshold", Measurements.FractionPercent, SpikeThreshold);
            pb.SetValueWithUnits("VelocityAngleForWarning", Measurements.Angle, VelocityAngleForWarning);
            pb.SetValueWithUnits("TiltAngleForWarning", Measurements.Angle, TiltAngleForWarning);
            return pb;
        }

        public QualityControlConfiguration Clone()
        {
            return new QualityControlConfiguration()
            {
                SnrThreshold = SnrThreshold,
                StdErrorThreshold = StdErrorThreshold,
                SpikeThreshold = SpikeThreshold,
                VelocityAngleForWarning = VelocityAngleForWarning,
                TiltAngleForWarning = TiltAngleForWarning
            };
        }

        #endregion
    }
}
