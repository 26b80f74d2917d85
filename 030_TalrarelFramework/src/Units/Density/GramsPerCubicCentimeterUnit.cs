/*
 * Two density display units that convert from the kilograms-per-cubic-meter base value by
 * multiplying by a fixed factor.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Density
{
    public class GramsPerCubicCentimeterUnit : BaseUnitOfMeasurement
    {
        const double CONVERSION_FACTOR = 0.001;
        internal GramsPerCubicCentimeterUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Density_GramsPerCubicCentimeter, 
            Lang.Units_Density_GramsPerCubicCentimeter_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 1000 base units times 0.001 give 1.
            return baseUnitValue * CONVERSION_FACTOR;
        }
    }

    public class PoundsPerCubicFootUnit : BaseUnitOfMeasurement
    {
        const double CONVERSION_FACTOR = 0.0624279606;
        internal PoundsPerCubicFootUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Density_PoundsPerCubicFoot, 
            Lang.Units_Density_PoundsPerCubicFoot_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 1000 base units times 0.0624279606 give 62.4279606.
            return baseUnitValue * CONVERSION_FACTOR;
        }
    }
}
