using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using System;
using System.Globalization;


namespace TalteVan.Framework.Data
{
    /// <summary>
    /// A immutable data struct describing a x,y,z vector (for example a velocity in the probe's
    /// XYZ coordinates). NaN components mark it as undefined.
    /// </summary>
    [Immutable]
    public struct XyzData : IPropertyBagSerializable
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public XyzData(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Constructor from the three components in X, Y, Z order.
        /// </summary>
        public XyzData(double[] values) : this(values[0], values[1], values[2])
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="propertyBag">The serialized property bag</param>
        public XyzData(PropertyBag propertyBag)
        {
            // The keys must match those written by Serialize.
            X = propertyBag.GetDouble("X");
            Y = propertyBag.GetDouble("Y");
            Z = propertyBag.GetDouble("Z");
        }
        #endregion

        #region Properties
        /// <summary>
        /// An XyzData that is undefined (NaN, NaN, NaN)
        /// </summary>
        public static readonly XyzData UndefinedValue = new XyzData(Double.NaN, Double.NaN, Double.NaN);

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        /// <summary>
        /// True when any component is undefined (NaN).
        /// </summary>
        public bool IsUndefined { get { return Double.IsNaN(X) || Double.IsNaN(Y) || Double.IsNaN(Z); } }
        #endregion

        #region Methods
        public static XyzData operator +(XyzData value1, XyzData value2) { return new XyzData(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z); }

        public static XyzData operator -(XyzData value1, XyzData value2) { return new XyzData(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z); }

        public static XyzData operator *(XyzData value1, double value2) { return new XyzData(value1.X * value2, value1.Y * value2, value1.Z * value2); }

        public static XyzData operator *(double value2, XyzData value1) { return value1 * value2; }

        public static XyzData operator /(XyzData value1, double value2) { return new XyzData(value1.X / value2, value1.Y / value2, value1.Z / value2); }

        /// <summary>
        /// The weighted mean of this and another value, as XyData.Interpolate does it per
        /// component; weights summing to zero give the midpoint.
        /// </summary>
        public XyzData Interpolate(double coefficient1, double coefficient2, XyzData xyzData2)
        {
            if (coefficient1 + coefficient2 == 0)
            {
                return new XyzData((X + xyzData2.X) / 2, (Y + xyzData2.Y) / 2, (Z + xyzData2.Z) / 2);
            }
            var sum = coefficient1 + coefficient2;
            return new XyzData((coefficient1 * X + coefficient2 * xyzData2.X) / sum, (coefficient1 * Y + coefficient2 * xyzData2.Y) / sum, (coefficient1 * Z + coefficient2 * xyzData2.Z) / sum);
        }

        /// <summary>
        /// The angle in degrees of the X,Y part, from the positive X axis (-180 to 180).
        /// </summary>
        public double XyAngle()
        {
            return Math.Atan2(Y, X) * (180 / Math.PI);
        }
        #endregion

        #region Equality Comparison Methods and Serialization Methods and ToString
        public override bool Equals(object obj)
        {
            return obj is XyzData && (this == (XyzData)obj);
        }

        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }

        public static bool operator ==(XyzData a, XyzData b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }

        public static bool operator !=(XyzData a, XyzData b) { return !(a == b); }

        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetDouble("X", X);
            propertyBag.SetDouble("Y", Y);
            propertyBag.SetDouble("Z", Z);
            return propertyBag;
        }

        public static XyzData Deserialize(PropertyBag propertyBag)
        {
            return new XyzData(propertyBag);
        }

        /// <summary>
        /// Returns "(X,Y,Z)" written with the invariant culture.
        /// </summary>
        public override string ToString()
        {
            return ("(" + X.ToString(NumberFormatInfo.InvariantInfo) + "," + Y.ToString(NumberFormatInfo.InvariantInfo) + "," + Z.ToString(NumberFormatInfo.InvariantInfo) + ")");
        }
        #endregion
    }
}
