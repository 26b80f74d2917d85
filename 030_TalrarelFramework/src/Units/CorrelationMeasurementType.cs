/*
 * Singleton measurement type for correlation scores. Its only unit is added as the base unit,
 * exposed as CorrelationScoreUnit, and uses the percent sign for its name and abbreviation.
 */
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.Framework.Units;

namespace Talrarel.Framework.Units
{
    using UnitImplementations;
    public class CorrelationMeasurementType : MeasurementTypeBase
    {
        private CorrelationMeasurementType()
        {
            // As the first and only unit, it satisfies AddUnit's rule that the first unit added is
            // the base unit.
            var correlationScore = new BaseUnit(
                this,
                "%",
                "%",
                "%",
                0,
                "",
                0,
                110);
            IBaseUnitOfMeasurement correlationScoreInterface = correlationScore;
            CorrelationScoreUnit = correlationScore;
            AddUnit(correlationScoreInterface);
        }
        public static readonly CorrelationMeasurementType Instance = new CorrelationMeasurementType();
        public IBaseUnitOfMeasurement CorrelationScoreUnit { get; private set; }
    }
}
