/*
 * The only time unit, and also its base. ConvertFromBaseUnit returns its input, so 60 stays 60.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Time
{
    public class SecondsUnit : BaseUnitOfMeasurement
    {
        internal SecondsUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Time_Seconds, 
            Lang.Units_Time_Seconds_Abbreviation) { }

        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            return baseUnitValue;
        }
    }
}
