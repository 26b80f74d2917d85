/*
 * Singleton measurement type for areas with two units, square meters as the base unit and square
 * feet as a scaled unit. Each unit is also exposed through its own property.
 */
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units
{
    using UnitImplementations;

    public class AreaMeasurementType : MeasurementTypeBase
    {
        private AreaMeasurementType()
        {
            // Square meters must be added before square feet, because AddUnit rejects a non-base
            // first unit and any base unit after the first.
            var squareMeters = new BaseUnit(
                this,
                Lang.Units_Area_SquareMeter,
                Lang.Units_Area_SquareMeter_Abbreviation,
                "m2",
                0,
                "m2",
                2,
                5);
            IBaseUnitOfMeasurement squareMetersInterface = squareMeters;
            SquareMeterUnit = squareMeters;
            AddUnit(squareMetersInterface);

            // Square feet is added as a non-base unit, and AddUnit places it by name, not by the
            // order of these calls.
            var squareFeet = new ScaledUnit(
                this,
                Lang.Units_Area_SquareFoot,
                Lang.Units_Area_SquareFoot_Abbreviation,
                "ft2",
                    10.763910416709722,
                10);
            IUnitOfMeasurement squareFeetInterface = squareFeet;
            SquareFootUnit = squareFeet;
            AddUnit(squareFeetInterface);
        }
        public static readonly AreaMeasurementType Instance = new AreaMeasurementType();

        public IBaseUnitOfMeasurement SquareMeterUnit { get; private set; }
        public IUnitOfMeasurement SquareFootUnit { get; private set; }
    }
}
