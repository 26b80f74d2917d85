using System;
using System.Globalization;
using System.Windows.Data;

namespace Talrarel.UI.Utilities.Converters
{
	/// <summary>
	/// Converts progress value from 0% to 100% to true value if progress is indeterminate: less than 1 (and more than 99).
	/// This allows us to switch to indeterminate mode when the progress goes from 0% to 100%, but we don't know anything.
	/// </summary>
	public class ProgressValueToIsIsIndeterminateConverter : IValueConverter
	{
		public static readonly ProgressValueToIsIsIndeterminateConverter Instance = new ProgressValueToIsIsIndeterminateConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Values below 1 or above 99 count as indeterminate: 0 and 100 give true, 50 gives
			// false. Strings are parsed with the binding culture.
			var result = System.Convert.ToDouble(value, culture);
			return result < 1 || result > 99;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
