/*
 * Shared validators for the discharge settings fields. Each is built once, when the class is first
 * used. The FractionPercent limits are given in the base unit and converted to display units by
 * DoubleValidation.
 */
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollectionConfiguration.DischargeSettings
{
    public static class DischargeSettingsValidation
    {
        /// <summary>
        /// Ranges 0.0001 to 1 in the base unit. Blank is allowed, and a blank field yields NaN.
        /// </summary>
        public static DoubleValidation MaxStationDischargeForCaution = new DoubleValidation(
            Lang.HH_Configuration_Discharge_MaxStationDischargeForCaution, Measurements.FractionPercent, 0.0001, 1, true);

        public static DoubleValidation MaxStationDischargeForWarning = new DoubleValidation(
            Lang.HH_Configuration_Discharge_MaxStationDischargeForWarning, Measurements.FractionPercent, 0.0001, 1, true);

        /// <summary>
        /// The change limits allow up to 2 in the base unit, twice the range of the discharge
        /// limits.
        /// </summary>
        public static DoubleValidation MaxDepthChangeForWarning = new DoubleValidation(
            Lang.HH_Configuration_Discharge_MaxDepthChangeForWarning, Measurements.FractionPercent, 0.0001, 2, true);

        public static DoubleValidation MaxSpacingChangeForWarning = new DoubleValidation(
            Lang.HH_Configuration_Discharge_MaxSpacingChangeForWarning, Measurements.FractionPercent, 0.0001, 2, true);

        /// <summary>
        /// The minimum is 0, so the field gets the PositiveDouble text box. Blank is not allowed.
        /// </summary>
        public static DoubleValidation SixTenthsMethodDepth = new DoubleValidation(
            Lang.HH_Configuration_Discharge_SixTenthsMethodDepth, Measurements.Depth, 0, 100, false);
    }
}
