/*
 * Displays speed from meters per second with two steps in one expression: multiply, then divide.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Speed
{
    public class MilesPerHourUnit : BaseUnitOfMeasurement
    {
        internal MilesPerHourUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Speed_MilesPerHour, 
            Lang.Units_Speed_MilesPerHour_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 10 base units times 3.6 give 36; divided by 1.609344 that is about 22.37.
            return baseUnitValue * 3.6 / 1.609344;
        }
    }
}
