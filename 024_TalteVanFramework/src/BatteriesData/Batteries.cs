/*
 * Defines the two battery kinds the handheld offers, each a name, a localized label and a table of
 * voltage points, and decides which kinds a given unit may choose from. GetSupportedBatteries
 * returns Alkaline alone for some serial numbers when running on the device, and both kinds in
 * every other case.
 */
using System;
using System.Collections.ObjectModel;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.BatteriesData
{
    /// <summary>
    /// Represents the types of batteries definitions available for the handheld.
    /// </summary>
    public static class Batteries
    {
        /// <summary>
        /// Returns the number of cells for the battery.
        /// </summary>
        public const int NumberOfCells = 8;

        /// <summary>
        /// Twenty-one points whose first values run from 0 to 100 in steps of 5, paired with
        /// steadily rising second values. NiMhRechargeable uses the same layout, so the two tables
        /// line up point for point.
        /// </summary>
        public static readonly Battery Alkaline = new Battery("Alkaline", Lang.HH_Batteries_Alkaline,
            new VoltageInfo(0, 1000)
            , new VoltageInfo(5, 1020)
            , new VoltageInfo(10, 1046)
            , new VoltageInfo(15, 1077)
            , new VoltageInfo(20, 1091)
            , new VoltageInfo(25, 1120)
            , new VoltageInfo(30, 1129)
            , new VoltageInfo(35, 1144)
            , new VoltageInfo(40, 1159)
            , new VoltageInfo(45, 1174)
            , new VoltageInfo(50, 1188)
            , new VoltageInfo(55, 1195)
            , new VoltageInfo(60, 1221)
            , new VoltageInfo(65, 1230)
            , new VoltageInfo(70, 1254)
            , new VoltageInfo(75, 1272)
            , new VoltageInfo(80, 1291)
            , new VoltageInfo(85, 1320)
            , new VoltageInfo(90, 1347)
            , new VoltageInfo(95, 1397)
            , new VoltageInfo(100, 1524));

        /// <summary>
        /// The second values here span 1125 to 1370, against 1000 to 1524 for Alkaline, which gives
        /// a much flatter curve across the middle points.
        /// </summary>
        public static readonly Battery NiMhRechargeable = new Battery("NiMH Rechargeable", Lang.HH_Batteries_NiMhRechargeable,
            new VoltageInfo(0, 1125)
            , new VoltageInfo(5, 1142)
            , new VoltageInfo(10, 1147)
            , new VoltageInfo(15, 1153)
            , new VoltageInfo(20, 1156)
            , new VoltageInfo(25, 1161)
            , new VoltageInfo(30, 1162)
            , new VoltageInfo(35, 1166)
            , new VoltageInfo(40, 1168)
            , new VoltageInfo(45, 1170)
            , new VoltageInfo(50, 1172)
            , new VoltageInfo(55, 1174)
            , new VoltageInfo(60, 1175)
            , new VoltageInfo(65, 1179)
            , new VoltageInfo(70, 1188)
            , new VoltageInfo(75, 1202)
            , new VoltageInfo(80, 1225)
            , new VoltageInfo(85, 1252)
            , new VoltageInfo(90, 1284)
            , new VoltageInfo(95, 1331)
            , new VoltageInfo(100, 1370));

        /// <summary>
        /// Returns the list of supported battery types.
        /// </summary>
        public static ReadOnlyCollection<Battery> GetSupportedBatteries(string serialNumber)
        {
            // The Alkaline-only branch needs all of these at once: not running on the desktop, a
            // non-empty serial, the serial not being the single excluded exact match, and a
            // case-insensitive match on either listed prefix. A null serial, or any serial on the
            // desktop, falls through to both kinds.
            if (!GlobalConstants.IsRunningOnDesktop && !string.IsNullOrEmpty(serialNumber)
                && !serialNumber.Equals( "FT2H1549002", StringComparison.OrdinalIgnoreCase) 
                && (serialNumber.StartsWith("FT2H15", StringComparison.OrdinalIgnoreCase)
                || serialNumber.StartsWith("FT2H16050", StringComparison.OrdinalIgnoreCase)))
            {
                return new ReadOnlyCollection<Battery>(new[] { Alkaline });
            }
            else
            {
                // A new array and wrapper are built on each call, so callers never share or alter
                // one list.
                return new ReadOnlyCollection<Battery>(new[] { Alkaline, NiMhRechargeable });
            }
        }
    }
}
