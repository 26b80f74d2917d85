/*
 * Maps each GpsMode to its localized label through a switch; any value without a case falls back
 * to the shared default translation.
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
            }
            return GlobalUtilities.DefaultTranslate(enumValue);
        }
    }
}
