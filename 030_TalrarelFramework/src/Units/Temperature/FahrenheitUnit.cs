/*
 * Displays temperature from the Celsius base value using both a scale and an offset.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Temperature
{
    public class FahrenheitUnit : BaseUnitOfMeasurement
    {
        internal FahrenheitUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Temperature_Fahrenheit, 
            Lang.Units_Temperature_Fahrenheit_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 25 gives 25 * 1.8 + 32 = 77, and 0 gives 32, not 0.
            return ((baseUnitValue * 1.8) + 32);
        }
    }
}
