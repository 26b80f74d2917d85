/*
 * Builds the HTML text of a basic report in one StringBuilder. ToHtml writes the page head with
 * its embedded CSS, then walks the report's elements in order, handing each to AppendText or
 * AppendTable, and finally closes the page. Every piece of report text goes through Encode, so
 * markup characters in the data show as plain text. Column widths become percentages of the sum of
 * the relative widths, both for table columns and for the columns of a section.
 */
using System.Linq;
using System.Net;
using System.Text;

namespace TalteVan.Clients.Wpf.Tools.PrintableReports.ReportGeneration
{
    /// <summary>
    /// Writes a basic report as a standalone HTML page: texts as paragraphs, tables as HTML tables
    /// (title and header rows bold), and sections with columns as one table row of tables.
    /// </summary>
    public static class BasicHtmlReportGenerator
    {
        public static string ToHtml(BasicReport report, string title)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\">\r\n<title>").Append(Encode(title)).Append("</title>\r\n")
                .Append("<style>body{font-family:Calibri,Arial,sans-serif;font-size:11pt} table{border-collapse:collapse;width:100%;margin:5px 0} td,th{padding:2px 4px;text-align:left;vertical-align:top} table.grid td,table.grid th{border:1px solid #808080} .large{font-size:16pt}</style>\r\n")
                .Append("</head>\r\n<body>\r\n");
            // Element types other than the four matched below produce no output.
            foreach (var element in report.Elements)
            {
                switch (element)
                {
                    case BasicText text:
                        AppendText(html, text.Text, text.IsBold, text.IsItalic, text.IsLargeFont);
                        break;
                    case BasicTextUnprepared text:
                        AppendText(html, text.Text, text.IsBold, text.IsItalic, text.IsLargeFont);
                        break;
                    case BasicTable table:
                        AppendTable(html, table);
                        break;
                    case BasicSectionWithColumns section:
                        // Each column's cell width is its share of this sum: relative widths 1, 1
                        // and 2 give 25%, 25% and 50%.
                        var total = section.Columns.Sum(c => c.RelativeWidth);
                        html.Append("<table><tr>");
                        foreach (var column in section.Columns)
                        {
                            html.Append("<td style=\"width:").Append((100 * column.RelativeWidth / total).ToString("F0", System.Globalization.CultureInfo.InvariantCulture)).Append("%\">");
                            AppendTable(html, column.Table);
                            html.Append("</td>");
                        }
                        html.Append("</tr></table>\r\n");
                        break;
                }
            }
            return html.Append("</body>\r\n</html>\r\n").ToString();
        }

        private static void AppendText(StringBuilder html, string text, bool isBold, bool isItalic, bool isLargeFont)
        {
            var style = (isBold ? "font-weight:bold;" : "") + (isItalic ? "font-style:italic;" : "");
            // Encoding runs before line breaks become <br>, so those tags survive while markup in
            // the text is escaped. With neither bold nor italic set, no style attribute is
            // written.
            html.Append("<p").Append(isLargeFont ? " class=\"large\"" : "").Append(style.Length > 0 ? " style=\"" + style + "\"" : "").Append('>')
                .Append(Encode(text).Replace("\n", "<br>")).Append("</p>\r\n");
        }

        private static void AppendTable(StringBuilder html, BasicTable table)
        {
            var total = table.Columns.Sum(c => c.RelativeWidth);
            html.Append(table.ShowGridLines ? "<table class=\"grid\">" : "<table>");
            html.Append("<colgroup>");
            foreach (var column in table.Columns)
                html.Append("<col style=\"width:").Append((100 * column.RelativeWidth / total).ToString("F0", System.Globalization.CultureInfo.InvariantCulture)).Append("%\">");
            html.Append("</colgroup>");
            foreach (var row in table.Rows)
            {
                html.Append("<tr>");
                // A title or unprepared text spans the whole table.
                if (row.RowType == BasicTableRowType.Title || row.RowType == BasicTableRowType.UnpreparedText)
                {
                    // Only the first cell is shown. A row with no cells gives an empty cell,
                    // because FirstOrDefault returns null and Encode turns it into an empty
                    // string.
                    html.Append(row.RowType == BasicTableRowType.Title ? "<th" : "<td").Append(" colspan=\"").Append(table.Columns.Count).Append("\">")
                        .Append(Encode(row.Cells.FirstOrDefault())).Append(row.RowType == BasicTableRowType.Title ? "</th>" : "</td>");
                }
                else
                {
                    var tag = row.RowType == BasicTableRowType.Headers ? "th" : "td";
                    // Cells past the table's column count are still written, without right
                    // alignment; the bound check only keeps the Columns index in range.
                    for (var i = 0; i < row.Cells.Count; i++)
                        html.Append('<').Append(tag).Append(i < table.Columns.Count && table.Columns[i].IsRightAligned ? " style=\"text-align:right\">" : ">")
                            .Append(Encode(row.Cells[i])).Append("</").Append(tag).Append('>');
                }
                html.Append("</tr>");
            }
            html.Append("</table>\r\n");
        }

        /// <summary>
        /// Null becomes an empty string, so callers need no null check of their own.
        /// </summary>
        private static string Encode(string text) => WebUtility.HtmlEncode(text ?? "");
    }
}
