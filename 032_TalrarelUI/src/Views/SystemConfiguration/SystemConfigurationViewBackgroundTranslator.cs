/*
 * Maps each SystemConfigurationViewBackground value to its localized display text from Lang
 * through the Translate extension method. A value without a case, such as one added to the enum
 * later, falls back to its own name from ToString.
 */
using Talrarel.Globals.Localization;


namespace Talrarel.UI.Views.SystemConfiguration
{
    public static class SystemConfigurationViewBackgroundTranslator
    {
        public static string Translate(this SystemConfigurationViewBackground enumValue)
        {
            switch (enumValue)
            {
                case SystemConfigurationViewBackground.None:
                    return Lang.Enum_SystemConfigurationViewBackground_None;
                case SystemConfigurationViewBackground.Image:
                    return Lang.Enum_SystemConfigurationViewBackground_Image;
                case SystemConfigurationViewBackground.Sketch:
                    return Lang.Enum_SystemConfigurationViewBackground_Sketch;
                default:
                    return enumValue.ToString();
            }
        }
    }
}
