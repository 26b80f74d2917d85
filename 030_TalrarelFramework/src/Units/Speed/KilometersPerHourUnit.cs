/*
 * Displays speed from meters per second by multiplying by CONVERSION_FACTOR.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Speed
{
    public class KilometersPerHourUnit : BaseUnitOfMeasurement
    {
        const double CONVERSION_FACTOR = 3.6;
        internal KilometersPerHourUnit(IMeasurementType measurementType) :
            base(measurementType,
            Lang.Units_Speed_KilometersPerHour,
            Lang.Units_Speed_KilometersPerHour_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 10 base units times 3.6 give 36.
            return baseUnitValue * CONVERSION_FACTOR;
        }
    }
}
