/*
 * Pairs two CalPoint vectors, A and M; the parameterless constructor gives each its own zero
 * point, so neither field starts null.
 */
using G4CompassMath.Data;

namespace G4CompassMath.Data
{
    public class CalSample
    {
        public CalPoint A;
        public CalPoint M;

        public CalSample(CalPoint a, CalPoint m)
        {
            A = a;
            M = m;
        }

        public CalSample()
        {
            A = new CalPoint();
            A.X = 0;
            A.Y = 0;
            A.Z = 0;
            M = new CalPoint();
            M.X = 0;
            M.Y = 0;
            M.Z = 0;
        }
    }
}
