/*
 * Displays conductivity stored in microsiemens per centimeter, the base unit, by multiplying by
 * CONVERSION_FACTOR.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Conductivity
{
    public class SiemensPerMeterUnit : BaseUnitOfMeasurement
    {
        const double CONVERSION_FACTOR = 0.0001;
        internal SiemensPerMeterUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Conductivity_SiemensPerMeter, 
            Lang.Units_Conductivity_SiemensPerMeter_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 5000 base units times 0.0001 give 0.5.
            return baseUnitValue * CONVERSION_FACTOR;
        }
    }
}
