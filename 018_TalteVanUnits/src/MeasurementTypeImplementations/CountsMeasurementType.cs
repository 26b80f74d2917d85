/*
 * Holds the one counts measurement type. Its only unit is the base unit, rebuilt with the current
 * localized names whenever Recreate runs.
 */
using TalteVan.Units.UnitImplementations;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    public sealed class CountsMeasurementType : MeasurementTypeBase
    {
        public static readonly CountsMeasurementType Instance = new CountsMeasurementType();
        
        public static IBaseUnitOfMeasurement CountsUnit { get; private set; }

        private CountsMeasurementType() {
            Recreate();
        }

        protected override void Recreate()
        {
            ClearUnits();

            // As the only unit added, it is also the unit the base class records as BaseUnit.
            CountsUnit = new BaseUnit(this, Localization.Lang.Units_Counts_Counts, Localization.Lang.Units_Counts_Counts_Abbreviation, "cnts");
            AddUnit(CountsUnit);
        }
    }
}
