/*
 * One point on a heading-error plot: a whole-degree heading with its error in degrees; the
 * parameterless constructor leaves the heading at 0.
 */
namespace G4CompassMath.Data
{
    public class CheckPlotPoint
    {
        public int HeadingInDegrees
        {
            get;
            set;
        }

        public double ErrorInDegrees
        {
            get;
            set;
        }

        public CheckPlotPoint(int headingInDegrees, double errorInDegrees)
        {
            HeadingInDegrees = headingInDegrees;
            ErrorInDegrees = errorInDegrees;
        }

        public CheckPlotPoint()
        {
            ErrorInDegrees = 0;
        }
    }
}
