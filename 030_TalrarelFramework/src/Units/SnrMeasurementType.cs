/*
 * Defines the signal-to-noise measurement type as a singleton whose only unit is the decibel base
 * unit, named with fixed English strings.
 */
namespace Talrarel.Framework.Units
{
    public class SnrMeasurementType : MeasurementTypeBase
    {
        public static readonly SnrMeasurementType Instance = new SnrMeasurementType();

        private SnrMeasurementType()
        {
            IBaseUnitOfMeasurement unit = DecibelUnit = new UnitImplementations.BaseUnit(this, "Decibel", "dB", "dB", 0, "dB", 3, 1);
            AddUnit(unit);
        }

        public IBaseUnitOfMeasurement DecibelUnit { get; private set; }
    }
}
