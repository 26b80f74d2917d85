/*
 * Turns a BoundaryAvoidanceStatus into its localized display text, with one resource string for
 * each listed value.
 */
using TalteVan.Localization;

namespace TalteVan.Framework.Data.Calculations
{
    public static class BoundaryAvoidanceStatusExtensions
    {
        public static string Translate(this BoundaryAvoidanceStatus enumValue)
        {
            switch (enumValue)
            {
                case BoundaryAvoidanceStatus.Undefined:
                    return Lang.SS_Enums_BoundaryAvoidanceStatus_Undefined;
                case BoundaryAvoidanceStatus.Best:
                    return Lang.SS_Enums_BoundaryAvoidanceStatus_Best;
                case BoundaryAvoidanceStatus.Good:
                    return Lang.SS_Enums_BoundaryAvoidanceStatus_Good;
                case BoundaryAvoidanceStatus.Fair:
                    return Lang.SS_Enums_BoundaryAvoidanceStatus_Fair;
                case BoundaryAvoidanceStatus.Poor:
                    return Lang.SS_Enums_BoundaryAvoidanceStatus_Poor;
                // Any value not listed above, such as one cast from an integer, falls back to the
                // shared default translation instead of throwing.
                default:
                    return Globals.GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
