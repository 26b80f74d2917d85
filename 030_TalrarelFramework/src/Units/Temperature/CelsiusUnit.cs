/*
 * Base unit of temperature. Its conversion returns its input unchanged, so Fahrenheit and Kelvin
 * both take their input as a Celsius value.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Temperature
{
    public class CelsiusUnit : BaseUnitOfMeasurement
    {
        internal CelsiusUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Temperature_Celsius, 
            Lang.Units_Temperature_Celsius_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            return baseUnitValue;
        }
    }
}
