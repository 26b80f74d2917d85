/*
 * Base unit of length. Its conversion returns its input unchanged, and every other length unit
 * converts from the meter value it holds.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Length
{
    public class MeterUnit : BaseUnitOfMeasurement
    {
        internal MeterUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Length_Meter, 
            Lang.Units_Length_Meter_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            return baseUnitValue;
        }
    }
}
