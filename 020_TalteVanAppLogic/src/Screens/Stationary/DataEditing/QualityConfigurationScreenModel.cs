/*
 * Edits a quality configuration through three input fields seeded from an existing configuration.
 * On successful validation it builds a new configuration from the fields' last validated values
 * and sets it as the result.
 */
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;
using TalteVan.Units;
using ValidationResult = TalteVan.Framework.UI.InputFields.ValidationResult;

namespace TalteVan.AppLogic.Screens.Stationary.DataEditing
{
    public class QualityConfigurationScreenModel : ScreenModelWithResultBase<QualityConfiguration>
    {
        public MeasurementValueTextField RatedDischarge { get; } = new MeasurementValueTextField(Lang.Common_RatedDischarge, Measurements.Discharge);

        public MeasurementValueTextField WaterIndependentTemperature { get; } =
            new MeasurementValueTextField(Lang.Common_WaterIndependentTemperature, Measurements.Temperature, false,
                -5, 100);

        public EnumSelectionField<MeasurementQualityType> MeasurementQualityType { get; } =
            new EnumSelectionField<MeasurementQualityType>(Lang.Common_MeasurementQualityType);

        public QualityConfigurationScreenModel(QualityConfiguration qualityConfiguration) : base(Lang.Common_QualityConfiguration)
        {
            RatedDischarge.SetNativeValue(qualityConfiguration.RatedDischarge);
            WaterIndependentTemperature.SetNativeValue(qualityConfiguration.WaterIndependentTemperature);
            MeasurementQualityType.SelectedNativeValue = qualityConfiguration.MeasurementQualityType;
        }

        protected override ValidationResult ValidateInternal()
        {
            // Clearing the result first means a failed validation leaves it null rather than
            // keeping an earlier configuration.
            SetResult(null);
            var validationResult = ValidateInputFields();
            if (!validationResult.IsSuccessful)
                return validationResult;
            // The LastValidation values are current only because ValidateInputFields has just run
            // and succeeded.
            SetResult(new QualityConfiguration(RatedDischarge.LastValidation.Value,
                WaterIndependentTemperature.LastValidation.Value, MeasurementQualityType.LastValidation.Value));
            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
