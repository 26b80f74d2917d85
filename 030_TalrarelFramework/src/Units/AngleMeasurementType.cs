/*
 * Singleton measurement type for angles, built once through the private constructor into Instance,
 * whose single unit is degrees.
 */
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units
{
    using UnitImplementations;
    public class AngleMeasurementType : MeasurementTypeBase
    {
        private AngleMeasurementType()
        {
            // Degrees is added first because AddUnit requires the first unit to be a base unit,
            // and it thereby also becomes BaseUnit.
            var degrees = new BaseUnit(
                this,
                Lang.Units_Angle_Degree,
                Lang.Units_Angle_Degree_Abbreviation,
                "deg",
                0,
                "deg",
                2,
                45);
            IBaseUnitOfMeasurement degreesInterface = degrees;
            DegreeUnit = degrees;
            AddUnit(degreesInterface);
        }
        public static readonly AngleMeasurementType Instance = new AngleMeasurementType();
        public IBaseUnitOfMeasurement DegreeUnit { get; private set; }
    }
}
