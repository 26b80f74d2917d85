/*
 * Displays pressure from the decibar base value by multiplying by CONVERSION_FACTOR.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Pressure
{
    public class PoundForcePerSquareInchUnit : BaseUnitOfMeasurement
    {
        const double CONVERSION_FACTOR = 1.45037743897;
        internal PoundForcePerSquareInchUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Pressure_PoundForcePerSquareInch,
            Lang.Units_Pressure_PoundForcePerSquareInch_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // Example: 10 base units times 1.45037743897 give 14.5037743897.
            return baseUnitValue * CONVERSION_FACTOR;
        }
    }
}
