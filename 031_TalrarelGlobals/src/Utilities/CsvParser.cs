/*
 * Turns CSV text into a jagged array of rows, one character at a time, with a single flag telling
 * whether the scan is inside quotes. Each comma closes a cell and each line break closes a row,
 * with the last row closed after the loop. Example: a,"b,""c""" gives the cells a and b,"c.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Talrarel.Globals.Utilities
{
    public static class CsvParser
    {
        /// <summary>
        /// Splits CSV text into rows of cells. A quoted cell may hold commas, line breaks and
        /// doubled quotes (""); rows end at CR LF, LF or CR. A quote left open throws
        /// InvalidDataException.
        /// </summary>
        public static string[][] ParseCsv(string text)
        {
            var rows = new List<string[]>();
            var cells = new List<string>();
            var cell = new StringBuilder();
            var inQuotes = false;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (inQuotes)
                {
                    // Inside quotes only a quote matters: a doubled quote adds one literal quote
                    // and skips the second, and a single quote closes the quoting.
                    if (c != '"')
                        cell.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        cell.Append(text[++i]);
                    else
                        inQuotes = false;
                }
                else if (c == '"')
                    inQuotes = true;
                else if (c == ',')
                {
                    cells.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    // CR LF counts as one break; a lone CR or LF also ends the row, so a blank
                    // line gives a row holding one empty cell.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    cells.Add(cell.ToString());
                    cell.Clear();
                    rows.Add(cells.ToArray());
                    cells.Clear();
                }
                else
                    cell.Append(c);
            }
            if (inQuotes)
                throw new InvalidDataException("Quoted CSV value is not closed.");
            // Text ending in a line break leaves nothing pending and adds no empty last row; text
            // ending in a comma, as in a, still closes the trailing empty cell, giving a and an
            // empty cell.
            if (cell.Length > 0 || cells.Count > 0)
            {
                cells.Add(cell.ToString());
                rows.Add(cells.ToArray());
            }
            return rows.ToArray();
        }
    }
}
