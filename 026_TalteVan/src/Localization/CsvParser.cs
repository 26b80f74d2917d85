using System.Linq;

namespace TalteVan.Localization
{
    /// <summary>
    /// Reads CSV text, such as a translation exported to CSV, into rows of cells.
    /// </summary>
    public static class CsvParser
    {
        /// <summary>
        /// Quoted cells may hold commas, line breaks and doubled quotes; blank lines are skipped. A
        /// quote left open throws InvalidDataException.
        /// </summary>
        public static string[][] ParseCsv(string text)
        {
            return Lang.ParseCsvRows(text).ToArray();
        }
    }
}
