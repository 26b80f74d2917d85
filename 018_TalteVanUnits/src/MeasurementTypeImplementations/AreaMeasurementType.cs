/*
 * Holds the one area measurement type, with square metres as the base unit and square feet as a
 * scaled unit. Recreate clears the list and refills it, so the names come from the current Lang
 * values each time it runs.
 */
using TalteVan.Localization;
using TalteVan.Units.UnitImplementations;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    public sealed class AreaMeasurementType : MeasurementTypeBase
    {
        public static readonly AreaMeasurementType Instance = new AreaMeasurementType();
        
        public static IBaseUnitOfMeasurement SquareMeterUnit { get; private set; }
        public static IUnitOfMeasurement SquareFootUnit { get; private set; }

        private AreaMeasurementType() {
            Recreate();
        }

        protected override void Recreate()
        {
            ClearUnits();

            SquareMeterUnit = new BaseUnit(this, Lang.Units_Area_SquareMeter, Lang.Units_Area_SquareMeter_Abbreviation, "m2");
            AddUnit(SquareMeterUnit);

            // 10.7639 is the number of square feet in one square metre, which is 1 / 0.3048².
            SquareFootUnit = new ScaledUnit(this, Lang.Units_Area_SquareFoot, Lang.Units_Area_SquareFoot_Abbreviation, "ft\x00B2", 10.763910416709722d);
            AddUnit(SquareFootUnit);
        }
    }
}
