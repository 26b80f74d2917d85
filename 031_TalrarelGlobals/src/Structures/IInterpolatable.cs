namespace Talrarel.Globals.Structures
{
    /// <summary>
    /// Implemented by values that can be blended, for example linear interpolation between two
    /// samples with coefficients 1-t and t.
    /// </summary>
    public interface IInterpolatable<T>
    {
        /// <summary>
        /// Returns the result of coefficient1*this + coefficient2*value2
        /// </summary>
        T Interpolate(double coefficient1, double coefficient2, T value2);

        /// <summary>
        /// Returns the result of this - value2
        /// </summary>
        T Subtract(T value2);
    }
}
