using TalteVan.Units.UnitImplementations;
using TalteVan.Localization;


namespace TalteVan.Units.MeasurementTypeImplementations
{
    /// <summary>
    /// VoltageMeasurementType defines allowable voltage units and conversions.
    /// VoltageMeasurementType is implemented as a singleton.
    /// </summary>
    public sealed class VoltageMeasurementType : MeasurementTypeBase
    {
        //--------------------
        // Static Class Members
        //--------------------
        public static readonly VoltageMeasurementType Instance = new VoltageMeasurementType();

        public static IBaseUnitOfMeasurement VoltUnit { get; private set; }
        public static IUnitOfMeasurement MillivoltUnit { get; private set; }

        //--------------------
        // Constructors (private since VoltageMeasurementType is implemented as a singleton)
        //--------------------
        private VoltageMeasurementType()
        {
            // Runs at construction so the voltage units exist when Instance is first read.
            Recreate();
        }

        protected override void Recreate()
        {
            // Clearing first keeps a repeated call from adding the volt and millivolt units twice.
            ClearUnits();

            VoltUnit = new BaseUnit(this, Lang.Units_Voltage_Volts, Lang.Units_Voltage_Volts_Abbreviation, "V");
            AddUnit(VoltUnit);

            // A factor of 1000 means 1.5 V converts to 1500 mV.
            MillivoltUnit = new ScaledUnit(this, Lang.Units_Voltage_Millivolts, Lang.Units_Voltage_Millivolts_Abbreviation, "mV", 1000.0);
            AddUnit(MillivoltUnit);
        }
    }
}
