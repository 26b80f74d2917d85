/*
 * Defines the salinity measurement type as a singleton with one base unit, parts per thousand; its
 * name and abbreviation are fixed English strings rather than Lang lookups.
 */
namespace Talrarel.Framework.Units
{
    public class SalinityMeasurementType : MeasurementTypeBase
    {
        public static readonly SalinityMeasurementType Instance = new SalinityMeasurementType();

        private SalinityMeasurementType()
        {
            IBaseUnitOfMeasurement unit = PartsPerThousandUnit = new UnitImplementations.BaseUnit(this, "Parts per thousand", "ppt", "ppt", 0, "ppt", 0, 50);
            AddUnit(unit);
        }

        public IBaseUnitOfMeasurement PartsPerThousandUnit { get; private set; }
    }
}
