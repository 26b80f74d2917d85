/*
 * Creates a new site template for the process of a parent TemplatesScreenModel, with settings
 * copied from a template chosen in a selection field. Validation rejects names that clash,
 * ignoring case, with the templates listed in that field, and names that file-name cleaning would
 * alter. Saving hands the name and the chosen source to the parent's CreateTemplate, which stores
 * the template and updates the parent's list.
 */
using System;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.Templates
{
    public class NewTemplateScreenModel : ScreenModelWithSaveBase
    {
        public NewTemplateScreenModel(TemplatesScreenModel parentModel)
            : base(Lang.Common_New + " " + parentModel.Process.Translate() + " " + Lang.Common_SiteTemplate)
        {
            TemplatesScreenModel = parentModel;
            Name = new StringTextField(Lang.Common_Name, 1, false);
            Name.AdditionalValidation +=
                (@field, validatedValue) =>
                {
                    // Checks against the list loaded when the screen opened; this works even
                    // though CopyFromTemplate is assigned further down, because the lambda only
                    // runs at validation time.
                    if (CopyFromTemplate.Items.Any(t => t.Equals(validatedValue, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        return Lang.Common_ItemWithThisNameAlreadyExists;
                    }
                    if (PortableIO.InputStringToProperFileNameWithoutExtension(validatedValue) != validatedValue)
                    {
                        return Lang.Common_ValidationError_InvalidValue;
                    }
                    return null;
                };

            CopyFromTemplate =
                new SelectionField<string>(
                    Lang.Common_CopySettingsFrom,
                    SiteTemplatesManager.GetSiteTemplates(TemplatesScreenModel.Process, true)
                        .Select(t => new SelectionFieldItem<string>(t, t)));
        }

        public TemplatesScreenModel TemplatesScreenModel { get; }

        public StringTextField Name { get; }

        public SelectionField<string> CopyFromTemplate { get; }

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
                    // If the chosen source value is null, the parent falls back to the default
                    // template; the parent also throws IOException if the name already exists.
                    TemplatesScreenModel.CreateTemplate(
                        Name.LastValidation.Value,
                        CopyFromTemplate.LastValidation.Value);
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
