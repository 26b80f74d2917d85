/*
 * Renames a site template through the parent TemplatesScreenModel. The name field starts with the
 * current name, which always validates; any other name must survive file-name cleaning unchanged
 * and must not match any template of the process, ignoring case. Saving calls the parent's
 * RenameTemplate only when the validated name differs from the original.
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
    public class RenameTemplateScreenModel : ScreenModelWithSaveBase
    {
        public RenameTemplateScreenModel(TemplatesScreenModel parentModel, string currentName)
            : base(Lang.Common_Rename + " " + parentModel.Process.Translate() + " " + Lang.Common_SiteTemplate)
        {
            TemplatesScreenModel = parentModel;
            OriginalName = currentName;
            Name = new StringTextField(Lang.Common_Name, 1, false) { Text = currentName };
            Name.AdditionalValidation +=
                (@field, validatedValue) =>
                {
                    // The exact original name is accepted without further checks, so an unchanged
                    // form can still be confirmed.
                    if (validatedValue == OriginalName)
                    {
                        return null;
                    }

                    string cleanName = PortableIO.InputStringToProperFileNameWithoutExtension(validatedValue);
                    if (cleanName != validatedValue)
                    {
                        return Lang.Common_ValidationError_InvalidValue;
                    }

                    // Because the comparison ignores case, a change of case alone is refused, e.g.
                    // renaming "Pier" to "pier" matches the existing "Pier".
                    if (SiteTemplatesManager.GetSiteTemplates(TemplatesScreenModel.Process, true).Any(t =>
                        t.Equals(cleanName, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        return Lang.Common_ItemWithThisNameAlreadyExists;
                    }
                    return null;
                };
        }

        public string OriginalName { get; }

        public TemplatesScreenModel TemplatesScreenModel { get; }

        public StringTextField Name { get; }

        protected override ValidationResult ValidateAndSaveInternal(bool save)
        {
            ValidationResult result = ValidateInputFields();
            if (!result.IsSuccessful)
            {
                return result;
            }

            // An unchanged name needs no storage call; this comparison is exact, matching the
            // early return in validation.
            if (save && Name.LastValidation.Value != OriginalName)
            {
                try
                {
                    TemplatesScreenModel.RenameTemplate(OriginalName, Name.LastValidation.Value);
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
