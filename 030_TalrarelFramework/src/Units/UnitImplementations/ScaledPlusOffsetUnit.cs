/*
 * Maps a base-unit value linearly as value * scale + offset and inverts it as (value - offset) /
 * scale. Display settings are left null and derived. A zero scale makes ConvertToBaseUnit yield
 * infinity or NaN rather than throw.
 */
namespace Talrarel.Framework.Units.UnitImplementations
{
	internal class ScaledPlusOffsetUnit : UnitOfMeasurementBase
	{
		private readonly double _scale;
		private readonly double _offset;

		public ScaledPlusOffsetUnit(IMeasurementType measurementType, string name, string abbreviation, string conversionString, double scale, double offset, int? iqUnitId)
			: base(measurementType, name, abbreviation, conversionString, iqUnitId, null, null)
		{
			_scale = scale;
			_offset = offset;
		}

		public override double ConvertFromBaseUnit(double value)
		{
			return value * _scale + _offset;
		}

		public override double ConvertToBaseUnit(double value)
		{
			return (value - _offset)/_scale;
		}
	}
}
