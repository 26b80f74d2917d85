/*
 * Builds the calculation threshold editor from a CalculationThresholds value. It creates the text
 * and yes/no fields first and then seeds the numeric fields with SetNativeValue. The NaN test on
 * each optional threshold decides whether its field is shown.
 */
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.Shared.DataEditing.CalculationThresholds
{
    public partial class CalculationThresholdsScreenModel
    {
        /// <summary>
        /// Fields are seeded from the thresholds. An error velocity or correlation threshold that
        /// is not set (NaN) keeps its field hidden, and validation then keeps it unset.
        /// </summary>
        public CalculationThresholdsScreenModel(Framework.Data.CalculationThresholds calculationThresholds) : base(Lang.Common_CalculationThresholds)
        {
            // The lower bound is 0.0 and there is no upper bound.
            MinBeamSnr = new MeasurementValueTextField(Lang.Common_MinBeamSnr, Measurements.Snr, true, 0.0, null);
            MaxErrorVelocity = new MeasurementValueTextField(Lang.Common_MaxErrorVelocity, Measurements.WaterSpeed, true, 0.0, null)
                { IsVisible = !double.IsNaN(calculationThresholds.MaxErrorVelocity) };
            // Unlike the other two, this field is created without bounds.
            MinCorrelationScore = new MeasurementValueTextField(Lang.Common_MinCorrelationScore, Measurements.FractionPercent, true)
                { IsVisible = !double.IsNaN(calculationThresholds.MinCorrelationScore) };
            EnableCellScreening = new BoolSelectionField(Lang.Common_EnableCellScreening, Lang.Common_Yes, Lang.Common_No) { SelectedNativeValue = calculationThresholds.EnableCellScreening };
            UseCompositeTracks = new BoolSelectionField(Lang.Common_UseCompositeTracks, Lang.Common_Yes, Lang.Common_No) { SelectedNativeValue = calculationThresholds.UseCompositeTracks };
            // Apply-to-all starts at No whatever the thresholds contain.
            ApplyToAll = new BoolSelectionField(Lang.Common_ApplyToAllMeasurements, Lang.Common_Yes, Lang.Common_No, false);

            // Seeding happens after construction, so a hidden field receives its NaN value
            // unchanged.
            MinBeamSnr.SetNativeValue(calculationThresholds.MinBeamSnr);
            MaxErrorVelocity.SetNativeValue(calculationThresholds.MaxErrorVelocity);
            MinCorrelationScore.SetNativeValue(calculationThresholds.MinCorrelationScore);
        }
    }
}
