using TalteVan.Localization;

namespace TalteVan.AppLogic
{
    public static partial class AppLogicSettings
    {
        /// <summary>The save dialogs' file type of PDF reports.</summary>
        public static string ReportFilePdfString => Lang.Common_ReportFilePdf + " (*.pdf)|*.pdf";

        /// <summary>The save dialogs' file type of HTML reports.</summary>
        public static string ReportFileString => Lang.Common_ReportFileHtml + " (*.html;*.htm)|*.html;*.htm";

        /// <summary>The title of the stationary discharge summary report's save dialog.</summary>
        public static string StationaryDischargeSummaryReportFilterString => Lang.Stationary_DischargeSummaryReport;
    }
}
