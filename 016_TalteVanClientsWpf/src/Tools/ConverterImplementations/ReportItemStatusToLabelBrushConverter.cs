using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using TalteVan.Framework.Reports;

namespace TalteVan.Clients.Wpf.Tools.ConverterImplementations
{
    /// <summary>
    /// The label colour of a report item: red for an error, orange for a warning, otherwise the
    /// colour the caller passes (black when converting in a binding).
    /// </summary>
    public class ReportItemStatusToLabelBrushConverter : IValueConverter
    {
        public static Brush ConvertStatusToBrush(ReportItemStatus status, Brush defaultBrush)
        {
            switch (status)
            {
                case ReportItemStatus.Error:
                    return Brushes.Red;
                case ReportItemStatus.Warning:
                    return Brushes.DarkOrange;
                default:
                    return defaultBrush;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ReportItemStatus status ? ConvertStatusToBrush(status, Brushes.Black) : Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
