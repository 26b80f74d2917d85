/*
 * Shared validation rules for the quality control settings. Each rule pairs a localized label with
 * a measurement kind, from which it takes its units, and a lower and upper bound.
 */
using TalteVan.Localization;
using TalteVan.UI.Validation;
using TalteVan.Units;

namespace TalteVan.UI.Views.DataCollectionConfiguration.QualityControlSettings
{
    public static class QualityControlSettingsValidation
    {
        public static DoubleValidation SnrThreshold = new DoubleValidation(Lang.HH_Configuration_QualityControl_SnrThreshold, Measurements.Snr, 0, 50, false);
        /// <summary>
        /// Bounds are 0.01 to 0.25 in water-speed units.
        /// </summary>
        public static DoubleValidation StdErrorThreshold = new DoubleValidation(Lang.HH_Configuration_QualityControl_StdErrorThreshold, Measurements.WaterSpeed, 0.01, 0.25, false);
        /// <summary>
        /// The spike threshold is a fraction from 0 to 0.5, shown through the FractionPercent
        /// measurement.
        /// </summary>
        public static DoubleValidation SpikeThreshold = new DoubleValidation(Lang.HH_Configuration_QualityControl_SpikeThreshold, Measurements.FractionPercent, 0, 0.5, false);
        public static DoubleValidation VelocityAngleForWarning = new DoubleValidation(Lang.HH_Configuration_QualityControl_VelocityAngleForWarning, Measurements.Angle, 0.1, 90, false);
        public static DoubleValidation TiltAngleForWarning = new DoubleValidation(Lang.HH_Configuration_QualityControl_TiltAngleForWarning, Measurements.Angle, 1, 5, false);
    }
}
