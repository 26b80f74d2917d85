namespace Talrarel.Globals.Structures
{
    /// <summary>
    /// Represents an extent in 3D space along X, Y and Z.
    /// </summary>
    public struct Size3D
    {
        /// <summary>
        /// Parameterized object constructor for Size3D.
        /// </summary>
        public Size3D(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        /// <summary>
        /// Gets the extent along X.
        /// </summary>
        public double X
        {
            get { return _x; }
        }

        /// <summary>
        /// Gets the extent along Y.
        /// </summary>
        public double Y
        {
            get { return _y; }
        }

        /// <summary>
        /// Gets the extent along Z.
        /// </summary>
        public double Z
        {
            get { return _z; }
        }

        private readonly double _x;
        private readonly double _y;
        private readonly double _z;
    }
}
