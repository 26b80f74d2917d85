/*
 * WPF one-way value converter that maps true to Visible and anything else to Collapsed. The shared
 * Instance can be used without creating a new one.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Talrarel.UI.Utilities.Converters
{
	/// <summary> Converts true to Visible and false to Collapsed. </summary>
	public class BoolToCollapsedVisibilityConverter : IValueConverter
	{
		public static readonly BoolToCollapsedVisibilityConverter Instance = new BoolToCollapsedVisibilityConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null and non-bool values collapse the same way false does.
			return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Conversion goes one way only.
			throw new NotSupportedException();
		}
	}
}
