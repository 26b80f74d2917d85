/*
 * Describes one unit: its display names, conversions to and from its type's base unit, and display
 * precision. The nullable conversion overloads in UnitOfMeasurementBase pass null through
 * unchanged.
 */
#region


#endregion

namespace Talrarel.Framework.Units
{
	public interface IUnitOfMeasurement
	{
		string Name { get; }
		string Abbreviation { get; }
		string ConversionString { get; }
		IMeasurementType MeasurementType { get; }
		int? IqUnitId { get; }
		int DisplayDecimalPlaces { get; }
		double DisplayMinimumGraphSpan { get; }

		double  ConvertFromBaseUnit(double value);
		double ConvertToBaseUnit(double value);

		double? ConvertFromBaseUnit(double? value);
		double? ConvertToBaseUnit(double? value);
	}
}
