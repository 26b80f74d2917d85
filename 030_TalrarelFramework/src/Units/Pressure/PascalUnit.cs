/*
 * Displays pressure from the decibar base unit, using a multiplier written directly in the code
 * instead of a named constant.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Pressure
{
    public class PascalUnit : BaseUnitOfMeasurement
    {
        internal PascalUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Pressure_Pascal, 
            Lang.Units_Pressure_Pascal_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 2.5 base units times 10000 give 25000.
            return baseUnitValue * 10000.0;
        }
    }
}
