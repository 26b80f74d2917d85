using TalteVan.Clients.Wpf.Tools.PrintableReports.ReportGeneration;

namespace TalteVan.Clients.Wpf
{
    /// <summary>
    /// Extensions of the files the program writes from a data session.
    /// </summary>
    public static class DataSessionEio
    {
        /// <summary>The stationary discharge summary report is saved as PDF unless HTML is chosen.</summary>
        public const string StationaryDischargeSummaryReportFileExtension = PrintUtilities.FileExtensionPdf;
    }
}
