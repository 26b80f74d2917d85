/*
 * The only salinity unit, and also its base. ConvertFromBaseUnit returns its input, so a stored 35
 * displays as 35. SalinityMeasurementType registers it and sets it as BaseUnit.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Salinity
{
    public class PracticalSalinityScaleUnit : BaseUnitOfMeasurement
    {
        internal PracticalSalinityScaleUnit(IMeasurementType measurementType)
            : base (measurementType,
            Lang.Units_Salinity_PracticalSalinityScale,
            Lang.Units_Salinity_PracticalSalinityScale_Abbreviation)
        {
        }

        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            return baseUnitValue;
        }
    }
}
