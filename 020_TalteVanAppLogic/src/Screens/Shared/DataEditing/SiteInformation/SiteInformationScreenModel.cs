using TalteVan.Framework.Data;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Enums;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.InputFields.Validations.StringLengthValidation;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.DataEditing.SiteInformation
{
    /// <summary>
    /// Edits site details. The result is null unless every field validates.
    /// </summary>
    public class SiteInformationScreenModel : ScreenModelWithResultBase<Framework.Data.SiteInformation>
    {
        public StringTextField SiteName { get; } = new StringTextField(Lang.Common_SiteName, maxLength: 256, allowNull: true, requiredEmptyField: false);
        public StringTextField StationNumber { get; } = new StringTextField(Lang.Common_StationNumber, maxLength: 256, allowNull: true, requiredEmptyField: false);
        public StringTextField Location { get; } = new StringTextField(Lang.Common_Location, maxLength: 256, allowNull: true, requiredEmptyField: false);
        public StringTextField Operator { get; } = new StringTextField(Lang.Common_Operator, maxLength: 256, allowNull: true, requiredEmptyField: false);
        public StringTextField Vessel { get; } = new StringTextField(Lang.Common_Vessel, maxLength: 256, allowNull: true, requiredEmptyField: false);
        public StringTextField MeasurementNumber { get; } = new StringTextField(Lang.Common_MeasurementNumber, maxLength: 256, allowNull: true, requiredEmptyField: false);
        public StringTextField GaugeHeightInformation { get; } = new StringTextField(Lang.Common_GaugeHeightInformation, maxLength: 256, allowNull: true, requiredEmptyField: false);
        public StringTextField Comments { get; } = new StringTextField(Lang.Common_Comments, maxLength: 4096, allowNull: true, requiredEmptyField: false);
        public BoolSelectionField ApplyToAll { get; } = new BoolSelectionField(Lang.SharedEditing_SiteInformation_ApplyCommonSiteInformationToOtherQRevSessions, false);

        protected override ValidationResult ValidateInternal()
        {
            // The result is cleared first so that a failed validation never leaves a stale result
            // behind.
            SetResult(null);
            var result = ValidateInputFields();
            if (!result.IsSuccessful)
                return result;

            SetResult(new Framework.Data.SiteInformation(
                SiteName.LastValidation.Value,
                StationNumber.LastValidation.Value,
                Location.LastValidation.Value,
                Operator.LastValidation.Value,
                Vessel.LastValidation.Value,
                MeasurementNumber.LastValidation.Value,
                GaugeHeightInformation.LastValidation.Value,
                Comments.LastValidation.Value));
            // The success path is reached only after every field has validated, so each
            // LastValidation value holds accepted input, possibly null.
            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
