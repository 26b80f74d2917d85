/*
 * Displays speed from the meters-per-second base by dividing by the number 0.3048 written in the
 * code. Example: 3.048 base units give 10.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Speed
{
    public class FeetPerSecondUnit : BaseUnitOfMeasurement
    {
        internal FeetPerSecondUnit(IMeasurementType measurementType)
            : base(measurementType,
            Lang.Units_Speed_FeetPerSecond,
            Lang.Units_Speed_FeetPerSecond_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            return baseUnitValue / 0.3048;
        }
    }
}
