namespace Talrarel.Globals.Structures
{
    /// <summary>
    /// Represents a structure that captures the orientation of an object in 3D space using roll, pitch,
    /// and yaw rotations.
    /// </summary>
    /// <devdoc>Any changes made to this class should be propagated to any equivalent code in C++ and Java.</devdoc>
    public struct Orientation3D
    {
        /// <summary>
        /// Parameterized object constructor for Orientation3D.
        /// </summary>
        /// <param name="roll">Roll rotation angle.</param>
        /// <param name="pitch">Pitch rotation angle.</param>
        /// <param name="yaw">Yaw rotation angle.</param>
        public Orientation3D(double roll, double pitch, double yaw)
        {
            _roll = roll;
            _pitch = pitch;
            _yaw = yaw;
        }

        /// <summary>
        /// gets the roll angle.
        /// </summary>
        public double Roll
        {
            get { return _roll; }
        }

        /// <summary>
        /// Gets the pitch angle.
        /// </summary>
        public double Pitch
        {
            get { return _pitch; }
        }

        /// <summary>
        /// Gets the yaw angle.
        /// </summary>
        public double Yaw
        {
            get { return _yaw; }
        }

        /// <summary>
        /// Indicates whether the specified object is identical to the current instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is Orientation3D) && (this == (Orientation3D)obj);
        }

        /// <summary>
        /// Gets a unique hashcode for the current Orientation3D instance.
        /// </summary>
        public override int GetHashCode()
        {
            // XOR makes orientations with swapped angles share a hash code; equality still tells
            // them apart.
            return Roll.GetHashCode() ^ Pitch.GetHashCode() ^ Yaw.GetHashCode();
        }

        /// <summary>
        /// Returns a value that indicates whether two specified Orientation3D instances are equal.
        /// </summary>
        public static bool operator ==(Orientation3D value1, Orientation3D value2)
        {
            // Angles are compared exactly, so values that differ only by rounding are unequal.
            return (value1.Roll == value2.Roll) && (value1.Pitch == value2.Pitch) && (value1.Yaw == value2.Yaw);
        }

        /// <summary>
        /// Returns a value that indicates whether two specified Orientation3D instances are not equal
        /// </summary>
        public static bool operator !=(Orientation3D value1, Orientation3D value2)
        {
            return !(value1 == value2);
        }

        /// <summary>
        /// Private member that stores the value of the roll angle.
        /// </summary>
        private readonly double _roll;

        /// <summary>
        /// Private member that stores the value of the pitch angle.
        /// </summary>
        private readonly double _pitch;

        /// <summary>
        /// Private member that stores the value of the yaw angle.
        /// </summary>
        private readonly double _yaw;
    }
}
