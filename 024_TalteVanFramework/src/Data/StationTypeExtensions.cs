/*
 * Maps StationType values to localized display names, sorts them into bank and island-edge groups,
 * and lists the velocity methods offered for each type. Translate hands any value without a
 * dedicated string to the shared default translator. GetVelocityMethods throws for any value it
 * does not list. Bank and island-edge stations share the single None method. Open-water and ice
 * stations get fixed lists, with None and DepthOnly appended on request.
 */
using System;
using TalteVan.Localization;
using TalteVan.Globals;
using TalteVan.Framework.Data;
using System.Linq;

namespace TalteVan.Framework.Data
{
    /// <summary>
    /// Extensions and utilities for StationType.
    /// </summary>
    public static class StationTypeExtensions
    {
        /// <summary>
        /// Get the localized name.
        /// </summary>
        public static string Translate(this StationType enumValue)
        {
            switch (enumValue)
            {
                case StationType.LeftBank: return Lang.SS_Enums_StationType_LeftBank;
                case StationType.RightBank: return Lang.SS_Enums_StationType_RightBank;
                case StationType.IslandEdge: return Lang.SS_Enums_StationType_IslandEdge;
                case StationType.OpenWater: return Lang.SS_Enums_StationType_OpenWater;
                case StationType.Ice: return Lang.SS_Enums_StationType_Ice;
                // Any StationType value not named in the cases above goes to
                // GlobalUtilities.DefaultTranslate rather than throwing, so a newly added enum
                // value still yields a name.
                default: return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }

        /// <summary>
        /// Is the station type a bank?
        /// </summary>
        public static bool IsBank(this StationType enumValue)
        {
            // IslandEdge returns false here; callers that must also treat island edges as
            // boundaries use IsBankOrIsland instead.
            return enumValue == StationType.LeftBank || enumValue == StationType.RightBank;
        }

        /// <summary>
        /// Is the station type a bank or island?
        /// </summary>
        public static bool IsBankOrIsland(this StationType enumValue)
        {
            return enumValue == StationType.LeftBank || enumValue == StationType.RightBank || enumValue == StationType.IslandEdge;
        }
        
        /// <summary>
        /// Get the applicable velocity methods for a station type.
        /// </summary>
        /// <param name="stationType">station type</param>
        /// <param name="includeNone">include <see cref="VelocityMethod.None"/></param>
        /// <param name="includeDepthOnly">include <see cref="VelocityMethod.DepthOnly"/></param>
        /// <returns>array of valid velocity methods</returns>
        public static VelocityMethod[] GetVelocityMethods(this StationType stationType, bool includeNone, bool includeDepthOnly)
        {
            switch (stationType)
            {
                // Bank and island-edge stations get only None, and both flags are ignored for
                // them, so the result always holds exactly one element.
                case StationType.LeftBank:
                case StationType.RightBank:
                case StationType.IslandEdge:
                    return new[]
                        {
                            VelocityMethod.None,
                        };
                // Optional entries are appended after the fixed list in the order None then
                // DepthOnly; for example, both flags true gives ten methods ending None,
                // DepthOnly, while both false gives eight.
                case StationType.OpenWater:
                    return new[]
                        {
                            VelocityMethod.SixTenths,
                            VelocityMethod.TwoTenthsEightTenths,
                            VelocityMethod.TwoTenthsSixTenthsEightTenths,
                            VelocityMethod.Kreps,
                            VelocityMethod.FivePoint,
                            VelocityMethod.SixPoint,
                            VelocityMethod.VerticalVelocityCurve,
                            VelocityMethod.ManualEntry,
                        }
                        .Concat(includeNone ? new[] { VelocityMethod.None } : new VelocityMethod[0])
                        .Concat(includeDepthOnly ? new[] { VelocityMethod.DepthOnly } : new VelocityMethod[0])
                        .ToArray();
                // Ice offers FiveTenths, which open water lacks, and omits Kreps, five-point,
                // six-point and vertical velocity curve; both flags true gives seven entries.
                case StationType.Ice:
                    return new[]
                        {
                            VelocityMethod.SixTenths,
                            VelocityMethod.TwoTenthsEightTenths,
                            VelocityMethod.TwoTenthsSixTenthsEightTenths,
                            VelocityMethod.FiveTenths,
                            VelocityMethod.ManualEntry,
                        }
                        .Concat(includeNone ? new[] { VelocityMethod.None } : new VelocityMethod[0])
                        .Concat(includeDepthOnly ? new[] { VelocityMethod.DepthOnly } : new VelocityMethod[0])
                        .ToArray();
                // Any station type without a case here throws NotImplementedException instead of
                // returning an empty array, so a newly added enum value needs its own case before
                // it is passed in.
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
