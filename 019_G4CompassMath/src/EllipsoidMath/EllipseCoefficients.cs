/*! \struct EllipseCoefficients
 * \brief A is semi major axis, B is semi minor axis, C
 * is center offset from middle for "x" axis and D for "y" axis,
 * alpha is turn from up vector (north for x, east for y) counter clock wise in radians.
 */

namespace G4CompassMath.EllipsoidMath
{
    public struct EllipseCoefficients
    {
        /// <summary>
        /// Alpha is in radians.
        /// </summary>
        public double SemiA, SemiB, OffsetX, OffsetY, Alpha;
    }
}
