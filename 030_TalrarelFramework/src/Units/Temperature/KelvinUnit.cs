/*
 * Displays temperature from the Celsius base value by adding a fixed offset.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Temperature
{
    public class KelvinUnit : BaseUnitOfMeasurement
    {
        internal KelvinUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Temperature_Kelvin, 
            Lang.Units_Temperature_Kelvin_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 25 gives 298.15, and -273.15 gives 0.
            return baseUnitValue + 273.15;
        }
    }
}
