/*
 * Static validators shared by the add-station inputs: both location coordinates, water depth,
 * instrument depth and the comment.
 */
namespace TalteVan.UI.Views.DataCollection.General.AddGeneralStation
{
    using TalteVan.Localization;
    using TalteVan.UI.Validation;
    using TalteVan.Units;

    /// <summary>
    /// Defines validations objects for the AddGeneralStationView.
    /// </summary>
    public static class AddGeneralStationValidation
    {
        /// <summary>
        /// Both location coordinates accept -1000 to 1000 in the distance measurement.
        /// </summary>
        public static DoubleValidation LocationXValidation = new DoubleValidation(Lang.HH_DataCollection_AddGeneralStation_LocationX, Measurements.Distance, -1000, 1000, false);

        public static DoubleValidation LocationYValidation = new DoubleValidation(Lang.HH_DataCollection_AddGeneralStation_LocationY, Measurements.Distance, -1000, 1000, false);

        public static DoubleValidation WaterDepthValidation = new DoubleValidation(Lang.HH_DataCollection_AddGeneralStation_WaterDepth, Measurements.Depth, 0, 100, false);

        /// <summary>
        /// Copies the water depth's measurement and limits, so both depths share the 0 to 100
        /// range. Static initializers run in textual order, so this field must stay below
        /// WaterDepthValidation or type initialization hits a null reference.
        /// </summary>
        public static DoubleValidation InstrumentDepthValidation = new DoubleValidation(Lang.HH_DataCollection_AddGeneralStation_InstrumentDepth, WaterDepthValidation.Measurement, WaterDepthValidation.MinValue, WaterDepthValidation.MaxValue, false);

        public static StringValidation Comment = new StringValidation(Lang.SS_Common_Comment, true, 255);
    }
}
