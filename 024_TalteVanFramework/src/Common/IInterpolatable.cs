/*
 * Generic contract for blending a value with another by two coefficients, or subtracting one.
 */
namespace TalteVan.Framework.Common
{
    public interface IInterpolatable<T>
    {
        T Interpolate(double coefficient1, double coefficient2, T value2);
        T Subtract(T value2);
    }
}
