using System;
using System.Globalization;
using System.Windows.Data;
using Talrarel.Framework.Units;

namespace Talrarel.UI.Utilities.Converters
{
	/// <summary>
	/// Shows a value stored in base units in the display unit, with the unit's decimal places; a
	/// value that is not a number shows as empty text.
	/// </summary>
	public class BaseUnitToDisplayStringConverter : IValueConverter
	{
		private readonly IUnitOfMeasurement _unit;

		public BaseUnitToDisplayStringConverter(IUnitOfMeasurement unit)
		{
			_unit = unit;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is double))
			{
				return value;
			}

			double baseValue = (double)value;
			if (double.IsNaN(baseValue))
			{
				return "";
			}

			return _unit.ConvertFromBaseUnitOrNoUnit(baseValue).ToString(_unit.GetDisplayStringFormat(), culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
