using System;
namespace Talrarel.Globals.Structures 
{
    /// <summary>
    /// Represents a structure that captures the position of something (a snippet) in
    /// the Y-Z-Z2 sampling pattern (see SDI12/SDC documentation for details).
    /// </summary>
    /// <devdoc>Any changes made to this class should be propagated to any equivalent code in C++ and Java.</devdoc>
    public struct PositionYzz2 : IInterpolatable<PositionYzz2>
    {
        /// <summary>
        /// Parameterized object constructor for PositionYzz2.
        /// </summary>
        /// <param name="y">Y coordinate of the point.</param>
        /// <param name="z">Z coordinate of the point.</param>
        public PositionYzz2( double y, double z )
            : this( y, z, 0 )
        {
        }

        /// <summary>
        /// Parameterized object constructor for PositionYzz2.
        /// </summary>
        /// <param name="y">Y coordinate of the point.</param>
        /// <param name="z">Z coordinate of the point.</param>
        /// <param name="z2">Z2 coordinate of the point.</param>
        public PositionYzz2( double y, double z, double z2 )
        {
            // The two-argument constructor passes 0 for Z2.
            _y = y;
            _z = z;
            _z2 = z2;
        }

        /// <summary>
        /// gets the Y coordinate of the point.
        /// </summary>
        public double Y
        {
            get { return _y; }
        }

        /// <summary>
        /// gets the Z coordinate of the point.
        /// </summary>
        public double Z
        {
            get { return _z; }
        }

        /// <summary>
        /// gets the Z2 coordinate of the point.
        /// </summary>
        public double Z2
        {
            get { return _z2; }
        }

        /// <summary>
        /// Interpolates the current Position instance with another one.
        /// </summary>
        public PositionYzz2 Interpolate( double coefficient1, double coefficient2, PositionYzz2 value2 )
        {
            // A zero total weight would divide by zero, so the plain average of the two positions
            // is returned instead.
            if( (coefficient1 + coefficient2) == 0 )
                return new PositionYzz2( (Y + value2.Y) / 2, (Z + value2.Z) / 2, (Z2 + value2.Z2) / 2 );

            // Each coordinate is a weighted mean, e.g. weights 1 and 3 between Y values 0 and 4
            // give (1*0 + 3*4)/4 = 3.
            return new PositionYzz2(
                (coefficient1 * _y + coefficient2 * value2._y) / (coefficient1 + coefficient2),
                (coefficient1 * _z + coefficient2 * value2._z) / (coefficient1 + coefficient2),
                (coefficient1 * _z2 + coefficient2 * value2._z2) / (coefficient1 + coefficient2)
            );
        }

        /// <summary>
        /// Calculates the artihmetic difference between the current Position instance and another one. 
        /// </summary>
        public PositionYzz2 Subtract( PositionYzz2 value2 ) 
        {
            return new PositionYzz2( _y - value2._y, _z - value2._z, _z2 - value2._z2 );
        }

        /// <summary>
        /// Determines whether the specified Object is equal to the current Position instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ( obj is PositionYzz2 ) && ( this == (PositionYzz2) obj );
        }

        /// <summary>
        /// Gets unique hashcode for Position instance
        /// </summary>
        public override int GetHashCode()
        {
            // XOR of the coordinate hashes gives positions whose coordinates are a permutation of
            // each other the same hash.
            return Y.GetHashCode() ^ Z.GetHashCode() ^ Z2.GetHashCode();
        }

        /// <summary>
        /// Indicates whether the values of two specified Position instances are equal
        /// </summary>
        public static bool operator ==(PositionYzz2 value1, PositionYzz2 value2)
        {
            // Comparison is exact, with no tolerance, and NaN coordinates never compare equal.
            return ( value1.Y == value2.Y ) && ( value1.Z == value2.Z ) && ( value1.Z2 == value2.Z2 ); 
        }

        /// <summary>
        /// Indicates whether the values of two specified Position instances are not equal
        /// </summary>
        public static bool operator !=(PositionYzz2 value1, PositionYzz2 value2)
        {
            return !( value1 == value2 );
        }

        /// <summary>
        /// Private member that stores the value of the Y coordinate of the position.
        /// </summary>
        private readonly double _y;

        /// <summary>
        /// Private member that stores the value of the Z coordinate of the position.
        /// </summary>
        private readonly double _z;

        /// <summary>
        /// Private member that stores the value of the Z2 coordinate of the position.
        /// </summary>
        private readonly double _z2;
    }
}
