/*
 * Maps TouchMode values to localized text from Lang. AutoDetect reuses a shared common string
 * rather than a TouchMode-specific one, and unlisted values go through DefaultTranslate.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.UI.Utilities
{
    public static class TouchModeExtensions
    {
        public static string Translate(this TouchMode enumValue)
        {
            switch (enumValue)
            {
                case TouchMode.AutoDetect:
                    return Lang.PC_Common_AutoDetect;
                case TouchMode.Desktop:
                    return Lang.PC_Enums_TouchMode_Desktop;
                case TouchMode.Tablet:
                    return Lang.PC_Enums_TouchMode_Tablet;
                default:
                    return enumValue.DefaultTranslate();
            }
        }
    }
}
