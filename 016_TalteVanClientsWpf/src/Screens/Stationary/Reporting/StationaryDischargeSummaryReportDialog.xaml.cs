/*
 * A dialog that shows the discharge summary report for a stationary data session and lets the user
 * print it or save it. The report is generated once in the constructor and kept in a field.
 * Display, print and save all render from that same report, so the three outputs match. Print
 * builds a separate flow document sized to the chosen printer. Save picks the output format from
 * the extension of the chosen file, and remembers the folder for the next save.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using TalteVan.AppLogic;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Tools.PrintableReports;
using TalteVan.Clients.Wpf.Tools.PrintableReports.ReportGeneration;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.Stationary.Reporting
{
    public partial class StationaryDischargeSummaryReportDialog : SmartDialogBase
    {
        /// <summary>
        /// Built once and never rebuilt, so a later print or save shows the data as it was when the
        /// dialog opened.
        /// </summary>
        private readonly BasicReport _report;
        private readonly string _sessionDisplayName;

        public StationaryDischargeSummaryReportDialog(AppLogic.Screens.Stationary.DataSession.StationaryDataSessionModel dataSession)
        {
            InitializeComponent();

            _report = StationaryDischargeSummaryReportGenerator.GenerateReport(dataSession, false);
            // The extension is stripped so this name can serve as the default file name in the
            // save dialog.
            _sessionDisplayName = Path.GetFileNameWithoutExtension(dataSession.GetSessionDisplayName());

            _flowDocumentContents.Child = BasicXamlReportGenerator.ToXaml(_report);
        }

        private void Print(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Controls.PrintDialog();
            var printDialogResult = dialog.ShowDialog();

            if (printDialogResult != true)
            {
                return;
            }

            // New elements are generated instead of reusing the on-screen tree, because a WPF
            // element can have only one parent and the shown ones already belong to
            // _flowDocumentContents.
            var section = new System.Windows.Documents.Section();
            foreach (var block in BasicXamlReportGenerator.ToXamlElements(_report))
            {
                section.Blocks.Add(new System.Windows.Documents.BlockUIContainer(block));
            }

            // Each page is sized to the printer's printable area, with a padding of 32
            // device-independent units.
            var flowDocument = new System.Windows.Documents.FlowDocument(section)
            {
                PagePadding = new Thickness(32),
                PageWidth = dialog.PrintableAreaWidth,
                PageHeight = dialog.PrintableAreaHeight,
            };

            // Setting the column width to the full page width keeps FlowDocument from splitting
            // each page into several columns.
            flowDocument.ColumnWidth = flowDocument.PageWidth;

            var paginator = ((System.Windows.Documents.IDocumentPaginatorSource)flowDocument).DocumentPaginator;
            dialog.PrintDocument(paginator, Lang.MovingBoat_SummaryReport_Title);
        }

        private async void SavePdf(object sender, RoutedEventArgs e)
        {
            // The save dialog opens in the stationary data folder that was used last.
            var saveFileDialog = SaveFileDialogHelper.GetDialog(DataSessionEio.StationaryDischargeSummaryReportFileExtension, _sessionDisplayName, AppLogicSettings.ReportFilePdfString, AppLogicSettings.ReportFileString, AppLogicSettings.StationaryDischargeSummaryReportFilterString, PathSettings.StationaryDataPath);
            if (saveFileDialog.ShowDialog(this) != true)
            {
                return;
            }

            try
            {
                // The folder is remembered before writing, so it is kept even if the write then
                // fails.
                PathSettings.StationaryDataPath = Path.GetDirectoryName(saveFileDialog.FileName);

                var filename = saveFileDialog.FileName;
                // HTML is built for every format, including PDF; its title is the chosen file name
                // without the extension.
                var reportAsHtml = BasicHtmlReportGenerator.ToHtml(_report, Path.GetFileNameWithoutExtension(filename));

                // Lowercasing lets names such as ".PDF" match the same cases as ".pdf".
                switch (Path.GetExtension(filename).ToLower())
                {
                    case PrintUtilities.FileExtensionPdf:
                        await PrintUtilities.SaveReportAsync(filename, _report);
                        break;
                    case PrintUtilities.FileExtensionHtml:
                    case PrintUtilities.FileExtensionHtm:
                        File.WriteAllText(filename, reportAsHtml);
                        break;
                    default:
                        // For any other extension, a message names the extension and no file is
                        // written.
                        await this.ShowErrorMessageBox(string.Format(Lang.Tool_InvalidSaveFormat_Message, Path.GetExtension(filename)));
                        break;
                }
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(this, ex);
            }
        }
    }
}
