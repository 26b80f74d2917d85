/*
 * Displays length from meters by multiplying by CONVERSION_FACTOR. Foot, fathom and yard divide
 * instead, so this factor counts display units per meter: 1.25 base units give 125.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Length
{
    public class CentimeterUnit : BaseUnitOfMeasurement
    {
        const double CONVERSION_FACTOR = 100;
        internal CentimeterUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Length_Centimeter, 
            Lang.Units_Length_Centimeter_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            return baseUnitValue * CONVERSION_FACTOR;
        }
    }
}
