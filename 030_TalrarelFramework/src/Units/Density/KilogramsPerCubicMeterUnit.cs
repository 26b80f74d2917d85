/*
 * Base unit of density. ConvertFromBaseUnit returns its input, so 998.2 stays 998.2.
 * DensityMeasurementType assigns this unit as BaseUnit.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Density
{
    public class KilogramsPerCubicMeterUnit : BaseUnitOfMeasurement
    {
        internal KilogramsPerCubicMeterUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Density_KilogramsPerCubicMeter, 
            Lang.Units_Density_KilogramsPerCubicMeter_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            return baseUnitValue;
        }
    }
}
