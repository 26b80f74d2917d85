/*
 * Displays density from the kilograms-per-cubic-meter base value by multiplying by
 * CONVERSION_FACTOR.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Density
{
    public class PoundsPerCubicInchUnit : BaseUnitOfMeasurement
    {
        const double CONVERSION_FACTOR = 3.6127292e-05;
        internal PoundsPerCubicInchUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Density_PoundsPerCubicInch, 
            Lang.Units_Density_PoundsPerCubicInch_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 10000 base units times 3.6127292e-05 give 0.36127292.
            return baseUnitValue * CONVERSION_FACTOR;
        }
    }
}
