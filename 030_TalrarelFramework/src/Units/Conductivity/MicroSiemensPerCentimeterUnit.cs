/*
 * Base unit of conductivity. ConvertFromBaseUnit returns its input, so a stored 250 displays as
 * 250. The internal constructor keeps creation inside the assembly, where
 * ConductivityMeasurementType creates it.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Conductivity
{
    public class MicroSiemensPerCentimeterUnit : BaseUnitOfMeasurement
    {
        internal MicroSiemensPerCentimeterUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Conductivity_MicroSiemensPerCentimeter, 
            Lang.Units_Conductivity_MicroSiemensPerCentimeter_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            return baseUnitValue;
        }
    }
}
