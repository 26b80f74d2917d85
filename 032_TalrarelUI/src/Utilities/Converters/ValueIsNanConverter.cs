/*
 * One-way WPF converter that returns true only for a double or float NaN. Any other value,
 * including null or another numeric type, gives false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Talrarel.UI.Utilities.Converters
{
	public class ValueIsNaNConverter : IValueConverter
	{
		public static readonly ValueIsNaNConverter Instance = new ValueIsNaNConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is double)
			{
				return double.IsNaN((double)value);
			}
			if (value is float)
			{
				return float.IsNaN((float)value);
			}
			return false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
