/*
 * Holds the one fraction measurement type. Its base unit is a plain decimal fraction, percent is a
 * scaled unit, and Recreate rebuilds both with the current names.
 */
using TalteVan.Localization;
using TalteVan.Units.UnitImplementations;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    public sealed class FractionMeasurementType : MeasurementTypeBase
    {
        public static readonly FractionMeasurementType Instance = new FractionMeasurementType();
        
        public static IBaseUnitOfMeasurement DecimalFractionUnit { get; private set; }
        public static IUnitOfMeasurement PercentUnit { get; private set; }

        private FractionMeasurementType() {
            Recreate();
        }

        protected override void Recreate()
        {
            ClearUnits();

            DecimalFractionUnit = new BaseUnit(this, Lang.Units_Fraction_Decimal, "", "");
            AddUnit(DecimalFractionUnit);

            // 1 / 0.01 evaluates to 100, so a fraction of 0.25 corresponds to 25 %.
            PercentUnit = new ScaledUnit(this, Lang.Units_Fraction_Percent, Lang.Units_Fraction_Percent_Abbreviation, "%", 1 / 0.01d);
            AddUnit(PercentUnit);
        }
    }
}
