/*
 * Maps the Metric, English and Custom values of UnitType to their localized display names and
 * passes any other value to GlobalUtilities.DefaultTranslate.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Units.Tools
{
    public static class UnitTypeExtensions
    {
        public static string Translate(this UnitType enumValue)
        {
            switch (enumValue)
            {
                case UnitType.Metric: return Lang.UnitType_Metric;
                case UnitType.English: return Lang.UnitType_English;
                case UnitType.Custom: return Lang.UnitType_Custom;
                default: return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
