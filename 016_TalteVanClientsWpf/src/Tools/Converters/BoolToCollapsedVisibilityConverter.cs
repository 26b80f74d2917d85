/*
 * Converts between a bool and Visibility in WPF bindings. Collapsed is used for hiding, so a
 * hidden element takes no layout space. Instance lets callers share one converter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TalteVan.Clients.Wpf.Tools.Converters
{
    /// <summary>
    /// True gives Visible; false (or no value) gives Collapsed.
    /// </summary>
    public class BoolToCollapsedVisibilityConverter : IValueConverter
    {
        public static readonly BoolToCollapsedVisibilityConverter Instance = new BoolToCollapsedVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything but a boxed true collapses, including null and non-bool values.
            return value is bool isVisible && isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible maps back to true; Hidden and Collapsed both give false.
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }
}
