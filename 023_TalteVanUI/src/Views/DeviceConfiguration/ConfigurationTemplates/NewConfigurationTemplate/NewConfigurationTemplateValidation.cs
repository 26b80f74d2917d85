/*
 * Shared validators for a new configuration template: the template name is required and at most 20
 * characters, and the base template may be blank.
 */
using TalteVan.UI.Validation;
using TalteVan.Localization;

namespace TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates.NewConfigurationTemplate
{
    public static class NewConfigurationTemplateValidation
    {
        public static StringValidation TemplateName = new StringValidation(Lang.HH_ConfigurationTemplates_NewTemplate_TemplateName, false, 20);
        public static StringValidation BaseTemplate = new StringValidation(Lang.HH_ConfigurationTemplates_NewTemplate_BaseTemplate, true, 0, 20);
    }
}
