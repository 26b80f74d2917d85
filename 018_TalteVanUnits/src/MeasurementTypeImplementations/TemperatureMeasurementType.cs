/*
 * Builds the temperature measurement type as one shared instance with Celsius as its base unit,
 * plus Fahrenheit and Kelvin, which need an offset as well as or instead of a scale factor.
 * Recreate clears and re-registers all three and reassigns their static properties.
 */
using TalteVan.Units.UnitImplementations;
using TalteVan.Localization;


namespace TalteVan.Units.MeasurementTypeImplementations
{
    /// <summary>
    /// TemperatureMeasurementType defines allowable temperature units and conversions.
    /// TemperatureMeasurementType is implemented as a singleton.
    /// </summary>
    public sealed class TemperatureMeasurementType : MeasurementTypeBase
    {
        //--------------------
        // Static Class Members
        //--------------------
        public static readonly TemperatureMeasurementType Instance = new TemperatureMeasurementType();

        public static IBaseUnitOfMeasurement CelsiusUnit { get; private set; }
        public static IUnitOfMeasurement FahrenheitUnit { get; private set; }

        public static IUnitOfMeasurement KelvinUnit { get; private set; }

        //--------------------
        // Constructors (private since TemperatureMeasurementType is implemented as a singleton)
        //--------------------
        private TemperatureMeasurementType()
        {
            Recreate();
        }

        protected override void Recreate()
        {
            ClearUnits();

            CelsiusUnit = new BaseUnit(this, Lang.Units_Temperature_Celsius, Lang.Units_Temperature_Celsius_Abbreviation, "C");
            AddUnit(CelsiusUnit);

            // With the scale 1.8 and the offset 32, in that order, 100 °C maps to 100 × 1.8 + 32 =
            // 212 °F, and 0 °C maps to 32 °F.
            FahrenheitUnit = new ScaledPlusOffsetUnit(this,
                                                       Lang.Units_Temperature_Fahrenheit,
                                                       Lang.Units_Temperature_Fahrenheit_Abbreviation,
                                                       "°F", 1.8, 32.0d);
            AddUnit(FahrenheitUnit);

            // This unit is a pure offset of 273.15, so 0 °C corresponds to 273.15 K and 300 K to
            // 26.85 °C.
            KelvinUnit = new OffsetUnit(this,
                                         Lang.Units_Temperature_Kelvin,
                                         Lang.Units_Temperature_Kelvin_Abbreviation,
                                         "°K",
                                         273.15d);
            AddUnit(KelvinUnit);

        }
    }
}
