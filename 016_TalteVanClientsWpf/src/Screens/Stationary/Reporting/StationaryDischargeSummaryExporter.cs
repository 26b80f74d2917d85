/*
 * Builds a plain-text export of a stationary session's discharge summary report and writes it to a
 * file. The report generator returns a list of elements. A recursive local function walks those
 * elements and appends text lines and table rows to one shared StringBuilder. The whole text is
 * written to the path in a single call at the end.
 */
using TalteVan.AppLogic.Screens.Stationary.DataSession; 
using TalteVan.Clients.Wpf.Tools.PrintableReports; 
using System.IO; 
using System.Linq; 
using System.Text; 

namespace TalteVan.Clients.Wpf.Screens.Stationary.Reporting
{ 
    public static class StationaryDischargeSummaryExporter 
    { 
        public static void ExportDisFile(this StationaryDataSessionModel session, string path) 
        { 
            StringBuilder result = new StringBuilder(); 
            // Replaces null or empty values with "-", turns every line break into a space and
            // every semicolon into a comma, so one value cannot break a row or add a field; for
            // example "a;b\r\nc" becomes "a,b c".
            string prepareValue(string value) 
            { 
                if (string.IsNullOrEmpty(value)) 
                    return "-"; 
 
                return value.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ").Replace(";", ","); 
            } 
 
            void exportReportElement(IBasicElement element) 
            { 
                switch (element) 
                { 
                    case BasicText basicText: 
                        result.AppendLine(prepareValue(basicText.Text)); 
                        break; 
                    // Unprepared text is appended exactly as it is, with no "-" placeholder and no
                    // character replacement.
                    case BasicTextUnprepared unpreparedTextElement: 
                        result.AppendLine(unpreparedTextElement.Text); 
                        break; 
                    // A columned section adds no text of its own; each column's table is exported
                    // in turn by recursion.
                    case BasicSectionWithColumns baseSectionColumned: 
                        foreach (var column in baseSectionColumned.Columns) 
                        { 
                            exportReportElement(column.Table); 
                        } 
                        break; 
                    case BasicTable basicTable: 
                        result.AppendLine(); 
 
                        // If any row in the table has more than five cells, every row of that
                        // table is joined with tabs instead of semicolons.
                        bool hasErrors = basicTable.Rows.Any(r => r.Cells.Count > 5); 
 
                        foreach (var row in basicTable.Rows) 
                        { 
                            // Unprepared-text rows write only their first cell, unchanged; all
                            // other cells in such a row are dropped.
                            if (row.RowType == BasicTableRowType.UnpreparedText) 
                                result.AppendLine(row.Cells[0]); 
                            else 
                                result.AppendLine(string.Join(hasErrors ? "\t" : ";", row.Cells.Select(prepareValue))); 
                        } 
                        break; 
                    default: 
                        // Any other element type throws, and the file is then never written,
                        // because writing happens only after every element is processed.
                        throw new System.NotSupportedException(); 
                } 
            } 
 
 
            var reportGenerator = StationaryDischargeSummaryReportGenerator.GenerateReport(session, true); 
            foreach (var reportElement in reportGenerator.Elements) 
            { 
                exportReportElement(reportElement); 
            } 
            File.WriteAllText(path, result.ToString()); 
        } 
    } 
}
