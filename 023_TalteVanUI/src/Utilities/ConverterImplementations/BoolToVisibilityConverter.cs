using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TalteVan.UI.Utilities.ConverterImplementations
{
	/// <summary>
	/// Converts a boolean to a Visibility, optionally inverting the value first.
	/// A false value maps to the configured not-visible Visibility.
	/// </summary>
	public class BoolToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Both settings are fixed at construction time so that one instance can be shared across
		/// bindings.
		/// </summary>
		private readonly bool _invertValue;
		private readonly Visibility _notVisibleVisibility;

		internal BoolToVisibilityConverter (bool invertValue, Visibility notVisibleVisibility)
		{
			_invertValue = invertValue;
			_notVisibleVisibility = notVisibleVisibility;
		}

		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Binding this converter to anything other than a Visibility target throws, so any
			// misuse shows up immediately.
			if (targetType != typeof (Visibility))
			{
				throw new InvalidOperationException ("The target must be a Visibility");
			}

			// A null or non-bool value makes the cast throw, so the binding source must supply a
			// real bool.
			var isVisible = _invertValue ? !(bool)value : (bool)value;

			return isVisible ? Visibility.Visible : _notVisibleVisibility;
		}

		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			// This converter binds one way only, so a two-way binding that reaches this method
			// throws.
			throw new NotSupportedException ();
		}
	}
}
