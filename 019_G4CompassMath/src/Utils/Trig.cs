namespace G4CompassMath.Utils
{
    public static class Trig
    {
        public const double kPI = System.Math.PI;
        public const double k2PI = 2.0 * System.Math.PI;
        public const double kHalfPI = 0.5 * System.Math.PI;
        public const double kDegToRad = System.Math.PI / 180.0;
    }
}
