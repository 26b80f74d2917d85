namespace G4CompassMath.Data
{
    /// <summary>
    /// A plain holder; nothing here computes these values or checks them against each other.
    /// </summary>
    public class CheckPointResult
    {
        // angles are in degrees
        public Hpr ComputedHpr
        {
            get;
            set;
        }

        // error in angles
        public double HeadingErrorDegrees
        {
            get;
            set;
        }

        // Magnetic strength computed from MountToLevel matrix
        public double MagneticStrength
        {
            get;
            set;
        }

        // magenetic strength relative to expected
        public double MagneticErrorPercent
        {
            get;
            set;
        }

        // angle between compass heading and reference heading in XY plane
        public double HeadingInPlaneErrorDegrees
        {
            get;
            set;
        }

        // angle of project compass heading vector in XY plane
        public double PlanarHeadingDegrees
        {
            get;
            set;
        }
        
        // angle between device Z axis and Earth Up
        public double TiltErrorInDegrees
        {
            get;
            set;
        }

        /// <summary>
        /// Values are stored as given, and ComputedHpr is kept by reference.
        /// </summary>
        public CheckPointResult(
            Hpr computedHpr, 
            double headingErrorDegrees, double magneticStrength, double magneticErrorPercent,
            double headingInPlaneErrorDegrees, double planarHeadingDegrees, double tiltErrorInDegrees)
        {
            ComputedHpr = computedHpr;
            HeadingErrorDegrees = headingErrorDegrees;
            MagneticStrength = magneticStrength;
            MagneticErrorPercent = magneticErrorPercent;
            HeadingInPlaneErrorDegrees = headingInPlaneErrorDegrees;
            PlanarHeadingDegrees = planarHeadingDegrees;
            TiltErrorInDegrees = tiltErrorInDegrees;
        }

        /// <summary>
        /// Zeros every number and gives ComputedHpr its own zeroed Hpr, so it is never null after
        /// this constructor.
        /// </summary>
        public CheckPointResult()
        {
            ComputedHpr = new Hpr();
            HeadingErrorDegrees = 0;
            MagneticStrength = 0;
            MagneticErrorPercent = 0;
            HeadingInPlaneErrorDegrees = 0;
            PlanarHeadingDegrees = 0;
            TiltErrorInDegrees = 0;
        }
    }
}
