/*
 * Declares an internal class with only an empty constructor, holding no state.
 */
using G4CompassMath.Data;
using G4CompassMath.EllipsoidMath;
using G4CompassMath.Globals;

namespace G4CompassMath.Calculations
{
    class CompassCoverage
    {
        public CompassCoverage()
        {
        }
    }
}
