/*
 * Represents a type's base unit: both conversions return the value unchanged. It passes explicit,
 * non-null display decimal places and minimum graph span, so UnitOfMeasurementBase derives nothing
 * for it. It also stores IqUnitName.
 */
#region


#endregion

namespace Talrarel.Framework.Units.UnitImplementations
{
	internal class BaseUnit : UnitOfMeasurementBase, IBaseUnitOfMeasurement
	{
		internal BaseUnit(IMeasurementType measurementType, string name, string abbreviation, string conversionString, int? iqUnitId, string iqUnitName, int displayDecimalPlaces, double displayMinimumGraphSpan)
			: base(measurementType, name, abbreviation, conversionString, iqUnitId, displayDecimalPlaces, displayMinimumGraphSpan)
		{
			IqUnitName = iqUnitName;
		}

		public string IqUnitName { get; private set; }

		public override double ConvertFromBaseUnit(double value)
		{
			return value;
		}

		public override double ConvertToBaseUnit(double value)
		{
			return value;
		}
	}
}
