/*
 * Evaluates an AreaEquation at a stage, compares two equations field by field, and converts the
 * power-type constant A between native and display length units.
 */
using System;
using Talrarel.Framework.Units;

namespace Talrarel.BusinessLogic.Devices
{
    public static class AreaEquationExtensions
    {
        public static double CalculateArea(this AreaEquation areaEquation, double stage)
        {
            // The range is inclusive at both ends; a stage outside it gives NaN, which callers
            // must handle.
            if (stage < areaEquation.MinStage || stage > areaEquation.MaxStage)
                return double.NaN;

            // Quadratic is A*s^2 + B*s + C; e.g. A=1, B=2, C=3, s=2 gives 4+4+3 = 11.
            if (areaEquation.EquationType == AreaEquationType.Quadratic) // 0 = X^2, 1 = X^Y
                return areaEquation.ConstantA * stage * stage + areaEquation.ConstantB * stage + areaEquation.ConstantC;

            // Every type other than Quadratic uses (A*(s-B))^C; e.g. A=2, B=1, C=2, s=3 gives 4^2
            // = 16.
            return Math.Pow(areaEquation.ConstantA * (stage - areaEquation.ConstantB), areaEquation.ConstantC);
        }

        /// <summary>
        /// Compares equation type, range and constants.
        /// </summary>
        public static bool HasSamePropertiesAs(this AreaEquation areaEquation, AreaEquation anotherEquation)
        {
            // Exact double equality is used, so a NaN field in either equation makes the result
            // false.
            return
                areaEquation.EquationType == anotherEquation.EquationType &&
                areaEquation.MinStage == anotherEquation.MinStage &&
                areaEquation.MaxStage == anotherEquation.MaxStage &&
                areaEquation.ConstantA == anotherEquation.ConstantA &&
                areaEquation.ConstantB == anotherEquation.ConstantB &&
                areaEquation.ConstantC == anotherEquation.ConstantC;
        }

        /// <summary>
        /// Multiplies A by f^(2/C - 1), where f is displayLengthUnit.ConvertFromBaseUnit(1); with
        /// C=2 the exponent is 0 and A is unchanged. Non-power equations give NaN.
        /// </summary>
        public static double ConvertNativeToDisplayPowerConstantA(this AreaEquation areaEquation, IUnitOfMeasurement displayLengthUnit)
        {
            return areaEquation.EquationType != AreaEquationType.Power ? double.NaN : areaEquation.ConstantA * Math.Pow(displayLengthUnit.ConvertFromBaseUnit(1), 2 / areaEquation.ConstantC - 1);
        }

        /// <summary>
        /// Divides by the same factor that ConvertNativeToDisplayPowerConstantA multiplies by, so
        /// passing A through both returns the original value.
        /// </summary>
        public static double ConvertDisplayToNativePowerConstantA(double constantA, double constantC, IUnitOfMeasurement displayLengthUnit)
        {
            return constantA / Math.Pow(displayLengthUnit.ConvertFromBaseUnit(1), 2 / constantC - 1);
        }
    }
}
