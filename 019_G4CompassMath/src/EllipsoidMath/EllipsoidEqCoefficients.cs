/** \struct EllipsoidEqCoefficients
 * \brief The coefficients from least square fit calculation between
 * a number of points and an ellipsoid equation.
 *  The coefficients are A, B, C, D, E, F, G, H, I.
 */

namespace G4CompassMath.EllipsoidMath
{
    public struct EllipsoidEqCoefficients
    {
        /// <summary>
        /// Least squares ellipsoid fit result.
        /// </summary>
        public double A,B,C,D,E,F,G,H,I;
    }
}
