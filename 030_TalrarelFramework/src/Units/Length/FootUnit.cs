/*
 * Displays length from meters by dividing, so CONVERSION_FACTOR is the number of meters per
 * display unit.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Length
{
    public class FootUnit : BaseUnitOfMeasurement
    {
        const double CONVERSION_FACTOR = 0.3048;
        internal FootUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Length_Foot, 
            Lang.Units_Length_Foot_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 3.048 base units divided by 0.3048 give 10.
            return baseUnitValue / CONVERSION_FACTOR;
        }
    }
}
