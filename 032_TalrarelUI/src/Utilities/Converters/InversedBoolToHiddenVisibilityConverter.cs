/*
 * One-way WPF converter that hides an element when the bound flag is true and shows it when false.
 * Hidden elements keep their layout space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Utilities.Converters
{
	/// <summary> Converts <see cref="bool">boolean</see> value to <see cref="Visibility">Visibility</see> of a UI element. </summary>
	public class InversedBoolToHiddenVisibilityConverter : IValueConverter
	{
		public static readonly InversedBoolToHiddenVisibilityConverter Instance = new InversedBoolToHiddenVisibilityConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType != typeof(Visibility))
			{
				throw new InvalidOperationException(Lang.Exceptions_TargetVisibility);
			}
			// A null or non-boolean value makes the cast throw; ConvertBack is not supported.
			return (bool)value ? Visibility.Hidden : Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
