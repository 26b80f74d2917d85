/*
 * Holds the shared validation rule for an instrument's fractional depth, a decimal fraction
 * checked against the range 0 to 1.
 */
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Validation;
using TalteVan.Units;

namespace TalteVan.UI.Views.DataCollection.Discharge.EditStation
{
    public static class StationMeasurementsValidation
    {
        public static DoubleValidation InstrumentDepthValidation = new DoubleValidation(Lang.HH_DataCollection_StationMeasurements_InstrumentFractionalDepth, Measurements.FractionDecimal, 0, 1, false);
    }
}
