/*
 * Defines the voltage measurement type as a singleton whose only unit is the volt base unit, named
 * with fixed English strings, so it offers no conversions.
 */
namespace Talrarel.Framework.Units
{
    public class VoltageMeasurementType : MeasurementTypeBase
    {
        public static readonly VoltageMeasurementType Instance = new VoltageMeasurementType();

        private VoltageMeasurementType()
        {
            IBaseUnitOfMeasurement unit = VoltUnit = new UnitImplementations.BaseUnit(this, "Volts", "V", "V", 0, "V", 3, 0.5);
            AddUnit(unit);
        }

        public IBaseUnitOfMeasurement VoltUnit { get; private set; }
    }
}
