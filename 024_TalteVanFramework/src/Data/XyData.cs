using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using System;
using System.Globalization;


namespace TalteVan.Framework.Data
{
    /// <summary>
    /// A immutable data struct describing a x,y cordinate relative to the origin of the m9 cordinate system.
    /// </summary>
    [Immutable]
    public struct XyData : IPropertyBagSerializable, IInterpolatable<XyData>, ITrackRanges<XyData>
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">The X coordinate of a data set.</param>
        /// <param name="y">The Y coordinate of a data set.</param>
        public XyData(double x, double y)
        {
            // Values are not validated. NaN is allowed and marks the point as undefined.
            X = x;
            Y = y;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="propertyBag">The serialized property bag</param>
        public XyData(PropertyBag propertyBag)
        {
            // The keys "X" and "Y" must match those written by Serialize, or stored values cannot
            // be read back.
            X = propertyBag.GetDouble("X");
            Y = propertyBag.GetDouble("Y");
        }
        #endregion

        #region Properties
		/// <summary>
		/// An XyData that is undefined (Double.NaN, Double.NaN)
		/// </summary>
		public static readonly XyData UndefinedValue = new XyData(Double.NaN, Double.NaN);

        /// <summary>
        /// An XyData that is (0,0)
        /// </summary>
        public static readonly XyData Zero = new XyData(0, 0);

        /// <summary>
        /// Gets the X for this XyData
        /// </summary>
        public double X { get; }

        /// <summary>
        /// Gets the Y for this XyData
        /// </summary>
        public double Y { get; }

        /// <summary>
        /// Gets a bool indicating whether or not the X and Y values are both 0
        /// </summary>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public bool IsZeroPoint { get { return X == 0 && Y == 0; } }

        /// <summary>
        /// Gets a bool indicating whether or not the X or Y values are undefined (NaN)
        /// </summary>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public bool IsUndefined { get { return Double.IsNaN(X) || Double.IsNaN(Y); } }
        #endregion

        #region Methods
        /// <summary>
        /// Adds the elements of the two supplied XyData values.
        /// </summary>
        public static XyData operator +(XyData value1, XyData value2) { return new XyData(value1.X + value2.X, value1.Y + value2.Y); }

        /// <summary>
        /// Subtracts supplied data set from current data set.
        /// </summary>
        /// <param name="value2">XyData type Object representing second x,y co-ordinates.</param>
        /// <returns>Returns the difference of the two supplied coordinates</returns>
        public XyData Subtract(XyData value2) { return new XyData(X - value2.X, Y - value2.Y); }

        /// <summary>
        /// Negates both elements of the supplied XyData.
        /// </summary>
        /// <param name="value">XyData type Object representing the x,y co-ordinates.</param>
        /// <returns>Returns the negated values.</returns>
        public static XyData operator -(XyData value) { return new XyData(-value.X, -value.Y); }

        /// <summary>
        /// Subtracts the elements of the second supplied XyData from the first and returns the result.
        /// </summary>
        /// <param name="value1">XyData type Object representing first x,y co-ordinates.</param>
        /// <param name="value2">XyData type Object representing second x,y co-ordinates.</param>
        /// <returns>Returns the difference of X and Y elements.</returns>
        public static XyData operator -(XyData value1, XyData value2) { return new XyData(value1.X - value2.X, value1.Y - value2.Y); }

        /// <summary>
        /// Multiplies both elements of the supplied XyData by a scalar.
        /// </summary>
        /// <param name="value1">XyData type Object representing the x,y co-ordinates.</param>
        /// <param name="value2">The scalar factor.</param>
        /// <returns>Returns the scaled values.</returns>
        public static XyData operator *(XyData value1, double value2) { return new XyData(value1.X * value2, value1.Y * value2); }

        /// <summary>
        /// Multiplies both elements of the supplied XyData by a scalar.
        /// </summary>
        /// <param name="value2">The scalar factor.</param>
        /// <param name="value1">XyData type Object representing the x,y co-ordinates.</param>
        /// <returns>Returns the scaled values.</returns>
        public static XyData operator *(double value2, XyData value1) { return new XyData(value1.X * value2, value1.Y * value2); }

        /// <summary>
        /// Divides both elements of the supplied XyData by a scalar.
        /// </summary>
        /// <param name="value1">XyData type Object representing the x,y co-ordinates.</param>
        /// <param name="value2">The scalar divisor.</param>
        /// <returns>Returns the divided values.</returns>
        public static XyData operator /(XyData value1, double value2) { return new XyData(value1.X / value2, value1.Y / value2); }

        /// <summary>
        /// Clears the ranges for this object.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void ClearRanges(out XyData min, out XyData max)
        {
            // UpdateRanges reads UndefinedValue as an empty range, so the first defined sample
            // after this call seeds both bounds.
            min = UndefinedValue;
            max = UndefinedValue;
        }

        /// <summary>
        /// Updates the maximums and minimums.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void UpdateRanges(ref XyData min, ref XyData max)
        {
            // Each bound is tracked separately for X and Y, so min and max need not match any
            // single sample. A NaN bound counts as "nothing seen yet" and takes this sample's
            // value, while a NaN component in this sample leaves the bound unchanged. Plain
            // Math.Min would instead carry NaN through. Example: min (NaN,NaN) with sample (3,5)
            // gives (3,5); then sample (1,NaN) gives (1,5).
            min = new XyData(Double.IsNaN(min.X) ? X : (Double.IsNaN(X) ? min.X : Math.Min(min.X, X)), Double.IsNaN(min.Y) ? Y : (Double.IsNaN(Y) ? min.Y : Math.Min(min.Y, Y)));
            // Same rules as the minimum. Example: max (3,5) with sample (1,NaN) stays (3,5).
            max = new XyData(Double.IsNaN(max.X) ? X : (Double.IsNaN(X) ? max.X : Math.Max(max.X, X)), Double.IsNaN(max.Y) ? Y : (Double.IsNaN(Y) ? max.Y : Math.Max(max.Y, Y)));
        }
        #endregion

        #region Equality Comparison Methods and Serialization Methods and ToString
        /// <summary>
        /// Checks if object is equal to the current Object
        /// </summary>
        /// <param name="obj"> Object of type struct to be tested</param>
        /// <returns>Returns true if equal, false otherwise</returns>
        public override bool Equals(object obj)
        {
            // Comparison goes through the == operator, which uses double equality, so any value
            // with a NaN component is never equal to anything. This includes UndefinedValue
            // compared with itself; use IsUndefined to test for it.
            return obj is XyData && (this == (XyData)obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit integer hash code for this struct instance.</returns>
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }

        /// <summary>
        /// Indicates whether or not the two supplied types are equal in value.
        /// </summary>
        /// <param name="a">XyData type Object representing the first x,y co-ordinates.</param>
        /// <param name="b">XyData type Object representing the second x,y co-ordinates.</param>
        /// <returns>A bool value indicating whether the values of the two supplied objects are equal.</returns>
        public static bool operator ==(XyData a, XyData b) { return a.X == b.X && a.Y == b.Y; }

        /// <summary>
        /// Indicates whether or not the two supplied types are not equal in value.
        /// </summary>
        /// <param name="a">XyData type Object representing the first x,y co-ordinates.</param>
        /// <param name="b">XyData type Object representing the second x,y co-ordinates.</param>
        /// <returns>A bool value indicating whether the values of the two supplied objects are not equal.</returns>
        public static bool operator !=(XyData a, XyData b) { return !(a == b); }

        /// <summary>
		/// Returns data stored as a property bag corresponding to a given XyData type data.
		/// </summary>		
		/// <returns>Data as a property bag.</returns>
		public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            // If these key names change, data saved earlier can no longer be read by the
            // property-bag constructor.
            propertyBag.SetDouble("X", X);
            propertyBag.SetDouble("Y", Y);
            return propertyBag;
        }

        /// <summary>
        /// Returns data stored in the property bag.
        /// </summary>
        /// <param name="propertyBag">Property bag to be deserialized.</param>		
        /// <returns>The XyData read from the property bag.</returns>
        public static XyData Deserialize(PropertyBag propertyBag)
        {
            return new XyData(propertyBag);
        }
        #endregion

        #region Other Methods
        /// <summary>
        /// Returns a distance between current and supplied XyData cordinates.
        /// </summary>
        /// <param name="otherData">XyData type Object representing the other x,y co-ordinates.</param>
        /// <returns>A double linear distance between the supplied two coordinates.</returns>
        public double DistanceTo(XyData otherData)
        {
            double deltaX = X - otherData.X;
            double deltaY = Y - otherData.Y;
            // Euclidean distance. Example: (0,0) to (3,4) gives 5. A NaN component in either point
            // makes the result NaN.
            return Math.Sqrt((deltaX * deltaX) + (deltaY * deltaY));
        }

        /// <summary>
        /// Returns an XyData type set of values by iterpolating between the supplied sets of X,Y coordinates with alpha blending performed in between.
        /// </summary>
        /// <param name="coefficient1">double value to scale interpolation value.</param>
        /// <param name="coefficient2">double value to scale a second interpolation value.</param>
        /// <param name="xyData2">XyData type Object representing the second x,y co-ordinates.</param>
        /// <returns>Returns a new XyData type object with the values interpolated from the given two data sets.</returns>
        public XyData Interpolate(double coefficient1, double coefficient2, XyData xyData2)
        {
            // If the weights sum to zero, the weighted mean below would divide by zero, so the
            // plain midpoint is returned instead. This happens with (0,0) and also with opposite
            // weights such as (1,-1).
            if (coefficient1 + coefficient2 == 0)
            {
                // Midpoint example: X=2 and other X=6 give 4.
                return new XyData((X + xyData2.X) / 2, (Y + xyData2.Y) / 2);
            }
            // Weighted mean with weights that need not be normalised. coefficient1 applies to this
            // point and coefficient2 to xyData2. Example: weights 1 and 3, X=0, other X=4 gives
            // (0*1 + 4*3) / 4 = 3.
            return new XyData((coefficient1 * X + coefficient2 * xyData2.X) / (coefficient1 + coefficient2), (coefficient1 * Y + coefficient2 * xyData2.Y) / (coefficient1 + coefficient2));
        }
		
		/// <summary>
        /// Returns the angle of the XyData (by default given in Degrees)
        /// </summary>
        public double XyAngle()
        {
            // Atan2 returns radians in the range -π to π, so the result lies between -180 and 180
            // degrees, measured from the positive X axis. Example: (1,1) gives 45 and (0,-1) gives
            // -90.
            return Math.Atan2(Y, X) * (180 / Math.PI);
        }

        /// <summary>
        /// Returns a string of the current XyData object in the form "(X,Y)".
        /// </summary>
        public override string ToString()
        {
            // The invariant culture always writes '.' as the decimal separator. A culture that
            // uses ',' would make the comma between X and Y ambiguous. Example: "(1.5,-2)".
            return ("(" + X.ToString(NumberFormatInfo.InvariantInfo) + "," + Y.ToString(NumberFormatInfo.InvariantInfo) + ")");
        }
        #endregion
    }
}
