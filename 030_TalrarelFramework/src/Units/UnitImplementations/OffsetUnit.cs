/*
 * Converts by adding a fixed offset to a base-unit value and subtracting it on the way back, so 25
 * with offset 273.15 becomes 298.15. Display settings are left null and derived.
 */
namespace Talrarel.Framework.Units.UnitImplementations
{
	internal class OffsetUnit : UnitOfMeasurementBase
	{
		private readonly double _offset;

		public OffsetUnit(IMeasurementType measurementType, string name, string abbreviation, string conversionString, double offset, int? iqUnitId)
			: base(measurementType, name, abbreviation, conversionString, iqUnitId, null, null)
		{
			_offset = offset;
		}

		public override double ConvertFromBaseUnit(double value)
		{
			return value + _offset;
		}

		public override double ConvertToBaseUnit(double value)
		{
			return value - _offset;
		}
	}
}
