/*
 * Holds heading, pitch, roll and tilt angles in degrees. FixHeading shifts an angle by at most one
 * turn: for the range [0, 360), -10 becomes 350 and 370 becomes 10, but -370 becomes -10.
 */
namespace G4CompassMath.Data
{
    public class Hpr
    {
        public double HeadingDeg;
        public double PitchDeg;
        public double RollDeg;
        public double TiltDeg;

        public Hpr(double headingDegIn, double pitchDegIn, double rollDegIn, double tiltDegIn)
        {
            HeadingDeg = headingDegIn;
            PitchDeg = pitchDegIn;
            RollDeg = rollDegIn;
            TiltDeg = tiltDegIn;
        }

        public Hpr()
        {
            HeadingDeg = 0;
            PitchDeg = 0;
            RollDeg = 0;
            TiltDeg = 0;
        }

        public double FixHeading(double deg, double minVal, double maxVal)
        {
            if (deg < minVal)
                deg += 360;
            if (deg >= maxVal)
                deg -= 360;
            return deg;
        }
    }
}
