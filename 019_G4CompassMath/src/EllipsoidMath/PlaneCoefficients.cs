/*
 * Holds a 3×3 Rot matrix and three-element Normal and Center arrays, all allocated and
 * zero-filled.
 */
namespace G4CompassMath.EllipsoidMath
{
    public class PlaneCoefficients
    {
        public double[,] Rot;
        public double[] Normal;
        public double[] Center;

        public PlaneCoefficients() {
            Rot = new double[3, 3];
            Normal = new double[3];
            Center = new double[3];

        }
    }
}
