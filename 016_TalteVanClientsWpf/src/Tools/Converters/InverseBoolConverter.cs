/*
 * Negates a bool in a binding in both directions, with one shared Instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TalteVan.Clients.Wpf.Tools.Converters
{
    /// <summary>
    /// Negates a bool both ways; no value gives false.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public static readonly InverseBoolConverter Instance = new InverseBoolConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a non-bool value gives false, not the negation of anything.
            return value is bool b && !b;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && !b;
        }
    }
}
