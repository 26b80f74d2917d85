/*
 * Maps each ThemeKind value to its localized display name so theme choices appear in the user's
 * language. Dark, Light and Grayscale have their own texts, and any other value falls back to
 * GlobalUtilities.DefaultTranslate.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.UI.Appearance
{
    public static class ThemeTypeExtensions
    {
        public static string Translate(this ThemeKind enumValue)
        {
            switch (enumValue)
            {
                case ThemeKind.Dark:
                    return Lang.HH_Enums_DisplayTheme_Dark;
                case ThemeKind.Light:
                    return Lang.HH_Enums_DisplayTheme_Light;
                case ThemeKind.Grayscale:
                    return Lang.HH_Enums_DisplayTheme_Grayscale;
                default:
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
