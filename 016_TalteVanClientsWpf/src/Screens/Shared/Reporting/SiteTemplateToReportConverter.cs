using System;
using System.Globalization;
using System.Windows.Data;
using TalteVan.AppLogic;
using TalteVan.Framework.Data;
using TalteVan.Framework.Reports;

namespace TalteVan.Clients.Wpf.Screens.Shared.Reporting
{
    /// <summary>
    /// The report a <see cref="ReportView"/> shows for a site template or session setup. As a value
    /// converter it gives the template view (no session data); as a multi-value converter it takes
    /// the setup and whether data collection is running, and gives the session view.
    /// </summary>
    public class SiteTemplateToReportConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ISiteTemplate)?.GetReportEx(ReportFormat.SingleColumn, false, false, AppLogicSettings.ShowDiagnosticParameters);
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var isDataCollection = values.Length > 1 && values[1] is bool b && b;
            return (values[0] as ISiteTemplate)?.GetReportEx(ReportFormat.SingleColumn, true, isDataCollection, AppLogicSettings.ShowDiagnosticParameters);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
