/*
 * Holds a coverage result: a minimum tilt, a maximum tilt and a score, all 0 until set.
 */
namespace G4CompassMath.Data
{
    public class CoverageScore
    {
        public CoverageScore() {
            MaxTilt = 0;
            MinTilt = 0;
            Score = 0;
        }

        public double MinTilt
        {
            get;
            set;
        }

        public double MaxTilt
        {
            get;
            set;
        }

        public double Score
        {
            get;
            set;
        }
    }
}
