/*
 * Base unit of speed. Its conversion returns its input unchanged, so every other speed unit
 * receives its input in meters per second.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Speed
{
    public class MetersPerSecondUnit : BaseUnitOfMeasurement
    {
        internal MetersPerSecondUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Speed_MetersPerSecond, 
            Lang.Units_Speed_MetersPerSecond_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            return baseUnitValue;
        }
    }
}
