/*
 * Defines the fraction measurement type as a singleton whose only unit is percent, its base unit,
 * with a localized name and abbreviation.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units
{
    public class FractionMeasurementType : MeasurementTypeBase
    {
        public static readonly FractionMeasurementType Instance = new FractionMeasurementType();

        private FractionMeasurementType()
        {
            IBaseUnitOfMeasurement unit = PercentUnit = new UnitImplementations.BaseUnit(this, Lang.Units_Fraction_Percent, Lang.Units_Fraction_Percent_Abbreviation, "%", 0, "%", 0, 110);
            AddUnit(unit);
        }

        public IBaseUnitOfMeasurement PercentUnit { get; private set; }
    }
}
