/*
 * Defines the time measurement type as a singleton with one unit, seconds, as its base unit, named
 * with fixed English strings rather than Lang lookups.
 */
namespace Talrarel.Framework.Units
{
    public class TimeMeasurementType : MeasurementTypeBase
    {
        public static readonly TimeMeasurementType Instance = new TimeMeasurementType();

        private TimeMeasurementType()
        {
            IBaseUnitOfMeasurement unit = SecondUnit = new UnitImplementations.BaseUnit(this, "Seconds", "s", "s", 0, "s", 3, 1);
            AddUnit(unit);
        }

        public IBaseUnitOfMeasurement SecondUnit { get; private set; }
    }
}
