/*
 * Holds the one pressure measurement type, with the decibar as base unit and five scaled units;
 * each factor is how much of that unit equals one decibar. Recreate rebuilds them in this order
 * with the current localized names.
 */
using TalteVan.Localization;
using TalteVan.Units.UnitImplementations;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    public sealed class PressureMeasurementType : MeasurementTypeBase
    {
        public static readonly PressureMeasurementType Instance = new PressureMeasurementType();

        public static IBaseUnitOfMeasurement DecibarUnit { get; private set; }

        public static IUnitOfMeasurement MeterWaterUnit { get; private set; }

        public static IUnitOfMeasurement BarUnit { get; private set; }

        public static IUnitOfMeasurement PascalUnit { get; private set; }

        public static IUnitOfMeasurement FootWaterUnit { get; private set; }

        public static IUnitOfMeasurement PoundForcePerSquareInchUnit { get; private set; }

        private PressureMeasurementType()
        {
            Recreate();
        }

        protected override void Recreate()
        {
            ClearUnits();

            DecibarUnit = new BaseUnit(this, Lang.Units_Pressure_Decibar, Lang.Units_Pressure_Decibar_Abbreviation, "dbar");
            AddUnit(DecibarUnit);

            // About 1.01972 metres of water per decibar. This value and the 3.34553 feet of water
            // below are fixed constants, not derived from other units here.
            MeterWaterUnit = new ScaledUnit(this, Lang.Units_Pressure_MeterWater, Lang.Units_Pressure_MeterWater_Abbreviation, "m H\x2082O", 1.01972);
            AddUnit(MeterWaterUnit);

            // One decibar is a tenth of a bar, so 50 dbar corresponds to 5 bar.
            BarUnit = new ScaledUnit(this, Lang.Units_Pressure_Bar, Lang.Units_Pressure_Bar_Abbreviation, "bar", 0.1);
            AddUnit(BarUnit);

            // One decibar equals 10 000 pascals.
            PascalUnit = new ScaledUnit(this, Lang.Units_Pressure_Pascal, Lang.Units_Pressure_Pascal_Abbreviation, "Pa", 10000.0);
            AddUnit(PascalUnit);

            FootWaterUnit = new ScaledUnit(this, Lang.Units_Pressure_FootWater, Lang.Units_Pressure_FootWater_Abbreviation, "ft H\x2082O", 3.34553);
            AddUnit(FootWaterUnit);

            // About 1.4504 psi per decibar, so 100 dbar corresponds to about 145.04 psi.
            PoundForcePerSquareInchUnit = new ScaledUnit(this, Lang.Units_Pressure_PoundForcePerSquareInch, Lang.Units_Pressure_PoundForcePerSquareInch_Abbreviation, "psi", 1.45037743897);
            AddUnit(PoundForcePerSquareInchUnit);
        }
    }
}
