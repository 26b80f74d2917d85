/*
 * Maps each DisplayTheme value to its localized text from Lang, and falls back to the generic
 * DefaultTranslate for any value without its own case.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.UI.Utilities
{
    public static class ThemeTypeExtensions
    {
        public static string Translate(this DisplayTheme enumValue)
        {
            switch (enumValue)
            {
                case DisplayTheme.Light:
                    return Lang.PC_Enums_DisplayTheme_Light;
                case DisplayTheme.Dark:
                    return Lang.PC_Enums_DisplayTheme_Dark;
                default:
                    return enumValue.DefaultTranslate();
            }
        }
    }
}
