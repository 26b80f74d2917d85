/*
 * Displays pressure from the decibar base value by dividing by CONVERSION_FACTOR.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Pressure
{
    public class BarUnit : BaseUnitOfMeasurement
    {
        const double CONVERSION_FACTOR = 10;
        internal BarUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Pressure_Bar, 
            Lang.Units_Pressure_Bar_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 25 base units divided by 10 give 2.5.
            return baseUnitValue / CONVERSION_FACTOR;
        }
    }
}
