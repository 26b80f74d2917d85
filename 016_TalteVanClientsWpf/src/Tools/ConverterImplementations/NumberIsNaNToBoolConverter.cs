/*
 * Reports as a bool whether a bound float or double is NaN, with the meaning of true chosen at
 * construction.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TalteVan.Clients.Wpf.Tools.ConverterImplementations
{
    public class NumberIsNaNToBoolConverter : IValueConverter
    {
        /// <summary>
        /// When true the converter returns true for NaN; when false it returns true for real
        /// numbers, so 1.5 gives true.
        /// </summary>
        private readonly bool _isNaNValue;

        internal NumberIsNaNToBoolConverter(bool isNaNValue)
        {
            _isNaNValue = isNaNValue;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is float)
            {
                var floatValue = (float)value;
                return float.IsNaN(floatValue) ? _isNaNValue : !_isNaNValue;
            }
            if (value is double)
            {
                var doubleValue = (double)value;
                return double.IsNaN(doubleValue) ? _isNaNValue : !_isNaNValue;
            }

            // Any other value, including null, boxed ints and decimals, gives false whatever
            // _isNaNValue is.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
