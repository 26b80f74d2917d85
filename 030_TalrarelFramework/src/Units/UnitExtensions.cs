using System;

namespace Talrarel.Framework.Units
{
    public static class UnitExtensions
    {
        /// <summary>Convert a value from this unit. If the value is unit-less, just return the value as is.</summary>
        public static double ConvertFromBaseUnitOrNoUnit(this IUnitOfMeasurement unit, double value)
        {
            if (unit == null)
            {
                return value;
            }
            else
            {
                return unit.ConvertFromBaseUnit(value);
            }
        }
    }
}
