/*
 * Holds shared, static validation rules for the fields of the station editor. Each rule takes a
 * localized label, a unit measurement, a minimum, a maximum and a flag. The flag is true only for
 * Depth2 and the bottom-of-slush field. The depth-like rules copy DepthValidation's measurement
 * and bounds, so changing its range from 0–100 changes all five.
 */
using TalteVan.Localization;
using TalteVan.UI.Validation;
using TalteVan.Units;

namespace TalteVan.UI.Views.DataCollection.Discharge.EditStation
{
    public static class EditStationValidation
    {
        /// <summary>
        /// Negative locations are accepted, with values from -1000 to 1000 in distance units.
        /// </summary>
        public static DoubleValidation LocationValidation = new DoubleValidation(
            Lang.HH_DataCollection_EditStation_Location,
            Measurements.Distance,
            -1000,
            1000,
            false);
        /// <summary>
        /// Measured depth.
        /// </summary>
        public static DoubleValidation DepthValidation = new DoubleValidation(
            Lang.HH_DataCollection_EditStation_Depth,
            Measurements.Depth,
            0,
            100,
            false);
        /// <summary>
        /// Static initializers run in textual order, so DepthValidation must stay declared above
        /// this field. If it were moved below, reading its members here would throw during type
        /// initialization.
        /// </summary>
        public static DoubleValidation Depth1Validation = new DoubleValidation(
            Lang.HH_DataCollection_EditStation_Depth1,
            DepthValidation.Measurement,
            DepthValidation.MinValue,
            DepthValidation.MaxValue,
            false);
        public static DoubleValidation Depth2Validation = new DoubleValidation(
            Lang.HH_DataCollection_EditStation_Depth2,
            DepthValidation.Measurement,
            DepthValidation.MinValue,
            DepthValidation.MaxValue,
            true);
        public static DoubleValidation IceThicknessValidation = new DoubleValidation(
            Lang.HH_DataCollection_EditStation_IceThickness,
            DepthValidation.Measurement,
            DepthValidation.MinValue,
            DepthValidation.MaxValue,
            false);
        public static DoubleValidation WaterSurfaceToBottomOfIceValidation = new DoubleValidation(
            Lang.HH_DataCollection_EditStation_WaterSurfaceToBottomOfIce,
            DepthValidation.Measurement,
            DepthValidation.MinValue,
            DepthValidation.MaxValue,
            false);
        public static DoubleValidation WaterSurfaceToBottomOfSlushValidation = new DoubleValidation(
            Lang.HH_DataCollection_EditStation_WaterSurfaceToBottomOfSlush,
            DepthValidation.Measurement,
            DepthValidation.MinValue,
            DepthValidation.MaxValue,
            true);
        /// <summary>
        /// The allowed range is symmetric, so values from -10 to 10 in water-speed units pass.
        /// </summary>
        public static DoubleValidation ManualVelocityValidation = new DoubleValidation(
            Lang.HH_DataCollection_EditStation_ManualVelocity,
            Measurements.WaterSpeed,
            -10,
            10,
            false);
        /// <summary>
        /// The correction factor is a decimal fraction limited to -1 through 1.
        /// </summary>
        public static DoubleValidation CorrectionFactorValidation = new DoubleValidation(
            Lang.HH_DataCollection_EditStation_CorrectionFactor,
            Measurements.FractionDecimal,
            -1,
            1,
            false);
        /// <summary>
        /// Comments are limited to 255 characters.
        /// </summary>
        public static StringValidation Comment = new StringValidation(Lang.SS_Common_Comment, true, 255);
    }
}
