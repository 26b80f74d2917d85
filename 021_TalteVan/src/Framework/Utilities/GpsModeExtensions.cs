/*
 * Maps each GpsMode value to its localized display text, and falls back to
 * GlobalUtilities.DefaultTranslate for values without a dedicated string.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Utilities
{
    public static class GpsModeExtensions
    {
        public static string Translate(this GpsMode enumValue)
        {
            switch (enumValue)
            {
                case GpsMode.Disabled:
                    return Lang.HH_Enums_GpsMode_Disabled;
                case GpsMode.Manual:
                    return Lang.HH_Enums_GpsMode_Manual;
                case GpsMode.AlwaysOn:
                    return Lang.HH_Enums_GpsMode_AlwaysOn;
                default:
                    // Values added to GpsMode later still get text through this fallback instead
                    // of failing.
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
