/*
 * Provides the one string validation rule used for the new name entered when a configuration
 * template is renamed.
 */
using TalteVan.UI.Validation;
using TalteVan.Localization;

namespace TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates.RenameConfigurationTemplate
{
    public static class RenameConfigurationTemplateValidation
    {
        public static StringValidation NewName = new StringValidation(Lang.HH_ConfigurationTemplates_RenameTemplate_NewName, false, 20);
    }
}
