/*
 * Displays length from meters by dividing by CONVERSION_FACTOR, which is the number of meters in
 * one display unit.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Length
{
    public class FathomUnit : BaseUnitOfMeasurement
    {
        const double CONVERSION_FACTOR = 1.8288;
        internal FathomUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Length_Fathom, 
            Lang.Units_Length_Fathom_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 3.6576 base units divided by 1.8288 give 2.
            return baseUnitValue / CONVERSION_FACTOR;
        }
    }
}
