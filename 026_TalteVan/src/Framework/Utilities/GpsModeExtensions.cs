/*
 * Gives GpsMode values their display text. Disabled, Manual and AlwaysOn map to their Lang
 * resource strings, and any other value falls back to GlobalUtilities.DefaultTranslate.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Utilities
{
    public static class GpsModeExtensions
    {
        /// <summary>
        /// Translates the enum
        /// </summary>
        /// <param name="enumValue">The enum</param>
        /// <returns>Translated string</returns>
        public static string Translate(this GpsMode enumValue)
        {
            switch (enumValue)
            {
                case GpsMode.Disabled: return Lang.HH_Enums_GpsMode_Disabled;
                case GpsMode.Manual: return Lang.HH_Enums_GpsMode_Manual;
                case GpsMode.AlwaysOn: return Lang.HH_Enums_GpsMode_AlwaysOn;
                default: return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
