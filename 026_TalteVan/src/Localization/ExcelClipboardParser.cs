using System.Linq;

namespace TalteVan.Localization
{
    /// <summary>
    /// Reads cells copied from Excel: the clipboard text has one line per row and a tab between
    /// cells, and a cell holding a line break, tab or quote is quoted with its quotes doubled.
    /// </summary>
    public static class ExcelClipboardParser
    {
        /// <summary>
        /// The trailing line break Excel adds makes no empty row.
        /// </summary>
        public static string[][] ParseExcelClipboard(string text)
        {
            return Lang.ParseCsvRows(text, '\t').ToArray();
        }
    }
}
