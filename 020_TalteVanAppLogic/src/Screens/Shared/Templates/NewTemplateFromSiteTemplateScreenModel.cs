/*
 * Lets the user save an existing site template under a new name for a data collection process. The
 * name field rejects names already used by a template of that process, ignoring case, and names
 * that change when turned into a proper file name. Saving then stores the held template under the
 * validated name, and failures that PlatformUtilities counts as common become a failed context
 * result instead of an exception.
 */
using System;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.Templates
{
    public class NewTemplateFromSiteTemplateScreenModel : ScreenModelWithSaveBase
    {
        private readonly DataCollectionProcess _process;
        private readonly ISiteTemplate _siteTemplate;

        public NewTemplateFromSiteTemplateScreenModel(DataCollectionProcess process, ISiteTemplate siteTemplate)
            : base(Lang.Common_SaveAsTemplate)
        {
            _process = process;
            _siteTemplate = siteTemplate;
            Name = new StringTextField(Lang.Common_Name, 1, false);
            Name.AdditionalValidation +=
                (@field, validatedValue) =>
                {
                    // The template list is fetched again on every validation, so templates added
                    // since the screen opened are also caught.
                    if (SiteTemplatesManager.GetSiteTemplates(_process, true).Any(t =>
                        t.Equals(validatedValue, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        return Lang.Common_ItemWithThisNameAlreadyExists;
                    }
                    // A name passes only if file-name cleaning leaves it unchanged, so a name that
                    // would lose characters in cleaning is refused rather than silently altered.
                    if (PortableIO.InputStringToProperFileNameWithoutExtension(validatedValue) != validatedValue)
                    {
                        return Lang.Common_ValidationError_InvalidValue;
                    }
                    return null;
                };
        }

        public StringTextField Name { get; }

        protected override ValidationResult ValidateAndSaveInternal(bool save)
        {
            ValidationResult result = ValidateInputFields();
            if (!result.IsSuccessful)
            {
                return result;
            }

            if (save)
            {
                try
                {
                    // Uses the value from the validation just run, so the stored name is the one
                    // that passed both checks.
                    SiteTemplatesManager.SaveSiteTemplate(_process, Name.LastValidation.Value, _siteTemplate);
                }
                catch (Exception e) when (PlatformUtilities.IsCommonException(e))
                {
                    return new ValidationResult(ValidationType.Context, false, Lang.Common_OperationFailed, this);
                }
            }

            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
