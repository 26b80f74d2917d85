/*
 * Defines the built-in battery types as shared read-only Battery instances. Each has a numeric id,
 * a localized display name and a per-cell discharge table of ten percent-to-millivolt points from
 * 0 to 100 percent. The Battery constructor checks every table while these static fields
 * initialize, so a malformed table turns up as an exception the first time the class is used.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Globals.Batteries
{
    public static class Batteries
    {
        //https://datasheet.datasheetarchive.com/originals/distributors/SFDatasheet-2/sf-RCCNCDR-02.pdf
        public static readonly Battery Alkaline = new Battery(3, Lang.Batteries_Alkaline,
            new VoltageInfo(0, 1050),
            new VoltageInfo(11, 1090),
            new VoltageInfo(22, 1125),
            new VoltageInfo(33, 1152),
            new VoltageInfo(44, 1177),
            new VoltageInfo(56, 1207),
            new VoltageInfo(67, 1237),
            new VoltageInfo(78, 1277),
            new VoltageInfo(89, 1317),
            new VoltageInfo(100, 1385));

        //https://datasheet.datasheetarchive.com/originals/distributors/Datasheets-24/DSA-756174.pdf
        public static readonly Battery NiMhRechargeable = new Battery(4, Lang.Batteries_NiMhRechargeable,
            new VoltageInfo(0, 1150),
            new VoltageInfo(11, 1175),
            new VoltageInfo(22, 1195),
            new VoltageInfo(33, 1210),
            new VoltageInfo(44, 1225),
            new VoltageInfo(56, 1235),
            new VoltageInfo(67, 1245),
            new VoltageInfo(78, 1250),
            new VoltageInfo(89, 1255),
            new VoltageInfo(100, 1290));

        /// <summary>
        /// Ids 3, 4 and 5 are unique only because they were chosen by hand; neither Battery nor
        /// this class checks for duplicates, so a new entry must pick an unused id.
        /// </summary>
        public static readonly Battery EnergizerUltimateLithium1Point5V = new Battery(5, Lang.Batteries_EnergizerUltimateLithium1Point5Volts,
            new VoltageInfo(0, 1300),
            new VoltageInfo(11, 1330),
            new VoltageInfo(22, 1355),
            new VoltageInfo(33, 1375),
            new VoltageInfo(44, 1395),
            new VoltageInfo(56, 1410),
            new VoltageInfo(67, 1425),
            new VoltageInfo(78, 1440),
            new VoltageInfo(89, 1455),
            new VoltageInfo(100, 1460));

        /// <summary>
        /// Static initializers run top to bottom, so the three fields above already exist when this
        /// array is built; moving this line above them would fill it with nulls.
        /// </summary>
        public static readonly Battery[] AllBatteries = { Alkaline, NiMhRechargeable, EnergizerUltimateLithium1Point5V };
    }
}
