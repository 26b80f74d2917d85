/*
 * Multiplies a base-unit value by a scale, the number of units per base unit, and divides to
 * convert back; with scale 100, 2 becomes 200. Display settings are left null and derived.
 */
#region


#endregion

namespace Talrarel.Framework.Units.UnitImplementations
{
	internal class ScaledUnit : UnitOfMeasurementBase
	{
		private readonly double _scale;

		public ScaledUnit(IMeasurementType measurementType, string name, string abbreviation, string conversionString, double scale, int? iqUnitId)
			: base(measurementType, name, abbreviation, conversionString, iqUnitId, null, null)
		{
			_scale = scale;
		}

		public override double ConvertFromBaseUnit(double value)
		{
			return value * _scale;
		}

		public override double ConvertToBaseUnit(double value)
		{
			return value / _scale;
		}
	}
}
