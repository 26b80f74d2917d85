/*
 * Screen model that edits a site's descriptive text fields and, on validation, turns them into a
 * SiteInformation result. ScreenModelWithResultBase runs ValidateInternal, and ValidateInternal
 * publishes the result through SetResult. The ApplyToAll choice sits beside the text fields but is
 * not passed into the built result.
 */
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.DataEditing.SiteInformation
{
    public partial class SiteInformationScreenModel : ScreenModelWithResultBase<Framework.Data.SiteInformation>
    {
        /// <summary>
        /// The two numbers are the bounds each text field is created with. Every field uses 0 and
        /// 256 except Comments, which allows up to 4096.
        /// </summary>
        public StringTextField SiteName { get; } = new StringTextField(Lang.Common_SiteName, 0, 256);
        public StringTextField StationNumber { get; } = new StringTextField(Lang.Common_StationNumber, 0, 256);
        public StringTextField Location { get; } = new StringTextField(Lang.Common_Location, 0, 256);
        public StringTextField Operator { get; } = new StringTextField(Lang.Common_Operator, 0, 256);
        public StringTextField Vessel { get; } = new StringTextField(Lang.Common_Vessel, 0, 256);
        public StringTextField MeasurementNumber { get; } = new StringTextField(Lang.Common_MeasurementNumber, 0, 256);
        public StringTextField GaugeHeightInformation { get; } = new StringTextField(Lang.Common_GaugeHeightInformation, 0, 256);
        public StringTextField Comments { get; } = new StringTextField(Lang.Common_Comments, 0, 4096);
        /// <summary>
        /// Starts on the "No" answer (false).
        /// </summary>
        public BoolSelectionField ApplyToAll { get; } = new BoolSelectionField(Lang.SharedEditing_SiteInformation_ApplyCommonSiteInformationToOtherQRevSessions, Lang.Common_Yes, Lang.Common_No, false);

        /// <summary>
        /// The result is cleared first, so a failed validation never leaves an older
        /// SiteInformation behind. After ValidateInputFields succeeds, each field's
        /// LastValidation.Value is passed positionally to the constructor. The argument order must
        /// match the constructor's parameters.
        /// </summary>
        protected override ValidationResult ValidateInternal()
        {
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
            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
