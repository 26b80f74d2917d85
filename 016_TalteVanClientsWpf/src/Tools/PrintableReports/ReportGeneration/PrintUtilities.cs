/*
 * Turns a basic report into a PDF file with MigraDoc. It builds one Letter section with 1.5 cm
 * side margins and Arial 9 pt text, adds each report element in order as a paragraph or table,
 * then renders with PdfSharp and saves. Table columns share the usable page width in proportion to
 * their relative widths. SaveReportAsync does all of this inside Task.Run, so the caller's thread
 * is not held during layout and rendering, and failures surface through the returned task.
 */
using System.Linq;
using System.Threading.Tasks;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;

namespace TalteVan.Clients.Wpf.Tools.PrintableReports.ReportGeneration
{
    /// <summary>
    /// Saving of basic reports: the file extensions a report can be saved with, and the PDF form,
    /// laid out by MigraDoc on Letter pages (texts as paragraphs, tables with their relative
    /// column widths, sections with columns side by side).
    /// </summary>
    public static class PrintUtilities
    {
        public const string FileExtensionPdf = ".pdf";
        public const string FileExtensionHtml = ".html";
        public const string FileExtensionHtm = ".htm";

        private const string FontName = "Arial";

        public static Task SaveReportAsync(string filename, BasicReport report)
        {
            return Task.Run(() =>
            {
                var document = new Document();
                document.Styles[StyleNames.Normal].Font.Name = FontName;
                document.Styles[StyleNames.Normal].Font.Size = 9;
                var section = document.AddSection();
                // The section gets its own copy of the default page setup, so the Letter format
                // and margins set below affect only this section.
                section.PageSetup = document.DefaultPageSetup.Clone();
                section.PageSetup.PageFormat = PageFormat.Letter;
                section.PageSetup.LeftMargin = section.PageSetup.RightMargin = Unit.FromCentimeter(1.5);
                // Usable width in centimetres is the page width minus the two 1.5 cm margins:
                // about 18.59 cm for Letter's 21.59 cm.
                var width = section.PageSetup.PageWidth.Centimeter - 3;

                foreach (var element in report.Elements)
                {
                    switch (element)
                    {
                        case BasicText text:
                            AddText(section, text.Text, text.IsBold, text.IsItalic, text.IsLargeFont);
                            break;
                        case BasicTextUnprepared text:
                            AddText(section, text.Text, text.IsBold, text.IsItalic, text.IsLargeFont);
                            break;
                        case BasicTable table:
                            AddTable(section.AddTable(), table, width);
                            // An empty paragraph after each table keeps it apart from whatever
                            // follows.
                            section.AddParagraph();
                            break;
                        case BasicSectionWithColumns columns:
                            // One outer row whose cells hold the column tables' rows as text lines.
                            var outer = section.AddTable();
                            var total = columns.Columns.Sum(c => c.RelativeWidth);
                            foreach (var column in columns.Columns)
                                outer.AddColumn(Unit.FromCentimeter(width * column.RelativeWidth / total));
                            var row = outer.AddRow();
                            for (var i = 0; i < columns.Columns.Count; i++)
                                foreach (var tableRow in columns.Columns[i].Table.Rows)
                                {
                                    var paragraph = row.Cells[i].AddParagraph(string.Join("  ", tableRow.Cells));
                                    // Each table row becomes one line with its cells joined by two
                                    // spaces. Only value rows stay plain; title, header and
                                    // unprepared-text lines are bold.
                                    paragraph.Format.Font.Bold = tableRow.RowType != BasicTableRowType.Values;
                                }
                            section.AddParagraph();
                            break;
                    }
                }

                // The true argument makes the renderer write Unicode text.
                var renderer = new PdfDocumentRenderer(true) { Document = document };
                renderer.RenderDocument();
                renderer.PdfDocument.Save(filename);
            });
        }

        private static void AddText(Section section, string text, bool isBold, bool isItalic, bool isLargeFont)
        {
            var paragraph = section.AddParagraph(text ?? "");
            paragraph.Format.Font.Bold = isBold;
            paragraph.Format.Font.Italic = isItalic;
            if (isLargeFont)
                paragraph.Format.Font.Size = 14;
            paragraph.Format.SpaceAfter = Unit.FromPoint(4);
        }

        private static void AddTable(Table pdfTable, BasicTable table, double width)
        {
            var total = table.Columns.Sum(c => c.RelativeWidth);
            foreach (var column in table.Columns)
            {
                // Each column gets the width times its share. With 18.59 cm and relative widths 1,
                // 1 and 2, the columns are about 4.65, 4.65 and 9.30 cm.
                var pdfColumn = pdfTable.AddColumn(Unit.FromCentimeter(width * column.RelativeWidth / total));
                if (column.IsRightAligned)
                    pdfColumn.Format.Alignment = ParagraphAlignment.Right;
            }
            if (table.ShowGridLines)
                pdfTable.Borders.Width = 0.5;

            foreach (var tableRow in table.Rows)
            {
                var row = pdfTable.AddRow();
                if (tableRow.RowType == BasicTableRowType.Title || tableRow.RowType == BasicTableRowType.UnpreparedText)
                {
                    // Spans the whole table.
                    row.Cells[0].MergeRight = table.Columns.Count - 1;
                    row.Cells[0].AddParagraph(tableRow.Cells.FirstOrDefault() ?? "");
                    row.Format.Font.Bold = tableRow.RowType == BasicTableRowType.Title;
                    if (tableRow.RowType == BasicTableRowType.Title)
                        row.Shading.Color = new Color(192, 192, 192);
                    continue;
                }
                // Cells beyond the column count are dropped, since the row has only that many
                // cells.
                for (var i = 0; i < tableRow.Cells.Count && i < table.Columns.Count; i++)
                    row.Cells[i].AddParagraph(tableRow.Cells[i] ?? "");
                if (tableRow.RowType == BasicTableRowType.Headers)
                {
                    row.Format.Font.Bold = true;
                    row.Shading.Color = new Color(228, 228, 228);
                }
            }
        }
    }
}
