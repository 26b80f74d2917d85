/*
 * A heading and tilt pair that CoverageMap.FindCell divides by the setup's cell width and height
 * to find its cell.
 */
namespace G4CompassMath.Data
{
    public class CoveragePoint
    {
        public double Heading
        {
            get;
            set;
        }

        public double Tilt
        {
            get;
            set;
        }

        public CoveragePoint(double h, double t)
        {
            Heading = h;
            Tilt = t;
        }
    }
}
