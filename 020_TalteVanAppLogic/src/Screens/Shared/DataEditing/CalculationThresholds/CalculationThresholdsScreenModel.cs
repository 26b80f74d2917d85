/*
 * Holds the input fields for calculation thresholds and turns them into a CalculationThresholds
 * result when validation passes.
 */
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.Shared.DataEditing.CalculationThresholds
{
    public partial class CalculationThresholdsScreenModel : ScreenModelWithResultBase<TalteVan.Framework.Data.CalculationThresholds>
    {
        public MeasurementValueTextField MinBeamSnr { get; }
        public MeasurementValueTextField MaxErrorVelocity { get; }
        public MeasurementValueTextField MinCorrelationScore { get; }
        public BoolSelectionField EnableCellScreening { get; }
        public BoolSelectionField UseCompositeTracks { get; }
        public BoolSelectionField ApplyToAll { get; }

        protected override ValidationResult ValidateInternal()
        {
            // The result is cleared first, so a failed validation never leaves an earlier result
            // in place.
            SetResult(null);
            var ret = ValidateInputFields();
            if (!ret.IsSuccessful)
            {
                return ret;
            }

            // Fields that are hidden give NaN rather than their last value; ApplyToAll is not part
            // of the result.
            SetResult(new TalteVan.Framework.Data.CalculationThresholds(
                MinBeamSnr.LastValidation.Value,
                MaxErrorVelocity.IsVisible ? MaxErrorVelocity.LastValidation.Value : double.NaN,
                MinCorrelationScore.IsVisible ? MinCorrelationScore.LastValidation.Value : double.NaN,
                EnableCellScreening.LastValidation.Value,
                UseCompositeTracks.LastValidation.Value));

            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
