/*
 * Fills the station result screen's read-only fields from one station's computed results. Each
 * value goes through NewResultField, which wraps it in a disabled MeasurementValueTextField tagged
 * with the measurement kind used to show it.
 */
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.Stationary.DataSession.StationResult
{
    public partial class StationResultScreenModel
    {
        /// <summary>The computed results of one station, shown read-only.</summary>
        public StationResultScreenModel(StationModel stationModel) : base(Lang.Common_StationResult)
        {
            // Every field except Location reads from this one results object, so all of them come
            // from the same calculation run.
            var results = stationModel.CalculationsResultsData.StationMeasurementResults;
            StationMeanVelocity = NewResultField(Lang.Common_MeanVelocity, Measurements.WaterSpeed, results.StationMeanSpeed);
            StationDepth = NewResultField(Lang.Common_Stationary_StationDepth, Measurements.Depth, results.StationDepth);
            StationDischarge = NewResultField(Lang.Common_Stationary_StationDischarge, Measurements.Discharge, results.StationDischarge);
            TotalDischarge = NewResultField(Lang.Common_TotalDischarge, Measurements.Discharge, results.TotalDischarge);
            // Passed as a plain fraction, not multiplied by 100. A station discharge of 2.5
            // against a total of 10 gives 0.25, and the FractionPercent measurement receives that
            // fraction.
            PercentDischarge = NewResultField(Lang.Common_Stationary_PercentDischarge, Measurements.FractionPercent, results.StationDischarge / results.TotalDischarge);
            // The location comes from the station's own setup, not from the calculation results.
            Location = NewResultField(Lang.Common_Stationary_Location, Measurements.Distance, stationModel.Station.Location);
            StationWidth = NewResultField(Lang.Common_Stationary_StationWidth, Measurements.Distance, results.StationWidth);
        }

        private static MeasurementValueTextField NewResultField(string label, Measurement measurement, double value)
        {
            // IsEnabled is false, so the user cannot edit the value; the field only displays it.
            var field = new MeasurementValueTextField(label, measurement, false) { IsEnabled = false };
            field.SetNativeValue(value);
            return field;
        }
    }
}
