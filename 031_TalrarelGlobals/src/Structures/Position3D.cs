namespace Talrarel.Globals.Structures
{
    /// <summary>
    /// Represents a position in 3D space (X, Y, Z), for example the start and end points of a beam.
    /// </summary>
    public struct Position3D
    {
        /// <summary>
        /// Parameterized object constructor for Position3D.
        /// </summary>
        public Position3D(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        /// <summary>
        /// Gets the X coordinate.
        /// </summary>
        public double X
        {
            get { return _x; }
        }

        /// <summary>
        /// Gets the Y coordinate.
        /// </summary>
        public double Y
        {
            get { return _y; }
        }

        /// <summary>
        /// Gets the Z coordinate.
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
