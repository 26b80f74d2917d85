/*
 * Temperature measurement type, created once by its static initializer, with Celsius, Fahrenheit
 * and Kelvin added in that order.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Temperature
{
    public class TemperatureMeasurementType : BaseMeasurementType
    {
        public static TemperatureMeasurementType Instance { get { return _instance; } }
        static TemperatureMeasurementType _instance = new TemperatureMeasurementType();

        TemperatureMeasurementType()
        {
            AddUnit(CelsiusUnit = new CelsiusUnit(this));
            AddUnit(FahrenheitUnit = new FahrenheitUnit(this));
            AddUnit(KelvinUnit = new KelvinUnit(this));

            // Fahrenheit and Kelvin add offsets, so these conversions are not just scaling; a
            // different base would need new formulas in both.
            BaseUnit = CelsiusUnit;
        }

        public CelsiusUnit CelsiusUnit { get; private set; }
        public FahrenheitUnit FahrenheitUnit { get; private set; }
        public KelvinUnit KelvinUnit { get; private set; }
    }
}
