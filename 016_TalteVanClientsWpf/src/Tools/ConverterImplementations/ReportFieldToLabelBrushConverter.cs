/*
 * Chooses the label brush for a report field and leaves the status-based choice to
 * ReportItemStatusToLabelBrushConverter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using TalteVan.Framework.Reports;

namespace TalteVan.Clients.Wpf.Tools.ConverterImplementations
{
    public class ReportFieldToLabelBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Field field = value as Field;
            if (field == null)
            {
                // A null or non-Field value gets plain black.
                return Brushes.Black;
            }

            // Fields whose value has changed pass LightSeaGreen as the base brush and others pass
            // Black; the status then decides what ConvertStatusToBrush returns.
            return ReportItemStatusToLabelBrushConverter.ConvertStatusToBrush(field.Status, field.HasValueChanged ? Brushes.LightSeaGreen : Brushes.Black);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
