/** \struct ConicEqCoefficients
 *  \brief Coefficients of a general conic equation.
 */

namespace G4CompassMath.EllipsoidMath
{
    public struct ConicEqCoefficients
    {
        /// <summary>
        /// Coefficients of a general conic equation.
        /// </summary>
        public double A,B,C,D,E,F;
    }
}
