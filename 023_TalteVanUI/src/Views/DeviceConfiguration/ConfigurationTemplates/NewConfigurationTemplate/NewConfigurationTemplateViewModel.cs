/*
 * Backs the screen that creates a configuration template of one DataCollectionMode by copying an
 * existing template. The constructor lists the existing templates and preselects the first as the
 * base. ValidateInput checks the new name, loads the base template, and saves it under the new
 * name when asked. A null result means success; otherwise the result names the first failed rule
 * and its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates.NewConfigurationTemplate
{
    public class NewConfigurationTemplateViewModel : ModelBase
    {
        private string _templateName;
        private string _baseTemplate;

        public NewConfigurationTemplateViewModel(DataCollectionMode templateType)
        {
            TemplateType = templateType;
            ExistingTemplates = ConfigurationTemplatesManager.GetExistingTemplates(TemplateType, true);
            // First() throws InvalidOperationException if GetExistingTemplates returns an empty
            // list.
            _baseTemplate = ExistingTemplates.First();
        }

        public DataCollectionMode TemplateType
        {
            get;
            private set;
        }

        public string TemplateName
        {
            get { return _templateName; }
            set { SetProperty(ref _templateName, value); }
        }

        public string BaseTemplate
        {
            get { return _baseTemplate; }
            set { SetProperty(ref _baseTemplate, value); }
        }

        public IList<string> ExistingTemplates
        {
            get;
            private set;
        }

        public IValidationResult ValidateInput(bool saveIfValid)
        {
            var templateName = NewConfigurationTemplateValidation.TemplateName.Validate(_templateName);
            if (!templateName.IsValid)
            {
                return templateName;
            }

            // A name containing a dot is rejected with the invalid-value text followed by " ->
            // '.'".
            if (templateName.Value.Contains("."))
            {
                return new ValidationResult<string>(NewConfigurationTemplateValidation.TemplateName, false, false, templateName.Value, Lang.HH_Validation_InvalidValue + " -> '.'");
            }

            // Names clash regardless of case: "Field" collides with an existing "FIELD".
            if (ExistingTemplates.Any(et => String.Equals(et, templateName.Value, StringComparison.OrdinalIgnoreCase)))
            {
                return new ValidationResult<string>(NewConfigurationTemplateValidation.TemplateName, false, false, templateName.Value, Lang.SS_Common_FileAlreadyExists);
            }

            DataFile dataFile;
            try
            {
                // The base template is loaded even when saveIfValid is false, so a validate-only
                // call still reports an unreadable base.
                dataFile = ConfigurationTemplatesManager.Load(TemplateType, _baseTemplate);
            }
            catch (Exception e)
            {
                // Only exceptions that GlobalUtilities.IsCommonException accepts become a
                // file-read error tied to BaseTemplate; all others propagate.
                if (!GlobalUtilities.IsCommonException(e))
                {
                    throw;
                }
                return new ValidationResult<string>(NewConfigurationTemplateValidation.BaseTemplate, false, false, templateName.Value, Lang.SS_Common_FileReadError);
            }

            if (saveIfValid)
            {
                // The SlowOperation is disposed by the using block even if Save throws.
                using (new SlowOperation())
                {
                    ConfigurationTemplatesManager.Save(templateName.Value, dataFile);
                }
            }
            return null;
        }
    }
}
