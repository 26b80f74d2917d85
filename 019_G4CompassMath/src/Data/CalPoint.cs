/*
 * A mutable 3D vector used as the basic calibration sample. It provides length, azimuth and
 * elevation, element-wise arithmetic operators, and matrix rotation. CorrectRawPoint and
 * GetRawPointFromCorrectedPoint chain these operations with a CalCoefficients to map raw readings
 * to corrected ones and back. Every operator returns a new CalPoint and leaves its operands
 * unchanged.
 */
using System;
using G4CompassMath.Utils;

namespace G4CompassMath.Data
{
    public class CalPoint
    {
        public double X
        {
            get;
            set;
        }

        public double Y
        {
            get;
            set;
        }

        public double Z
        {
            get;
            set;
        }

        public CalPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public CalPoint()
        {
            X = 0;
            Y = 0;
            Z = 0;
        }

        public double Magnitude()
        {
            var retVal = Math.Sqrt(X * X + Y * Y + Z * Z);
            return retVal;
        }

        /// <summary>
        /// Atan2 returns a value in (-π, π]; adding 2π to negative results maps the angle into [0,
        /// 2π), so (0,-1,0) gives 3π/2 rather than -π/2. CalMap divides this value by a band's
        /// azimuth step to pick a column.
        /// </summary>
        public double Azimuth()
        {
            var theta = Math.Atan2(Y, X);
            if (theta < 0d)
                theta += Trig.k2PI;
            return theta;
        }

        /// <summary>
        /// Returns the angle above the XY plane in [-π/2, π/2], taken as the asin of |Z| over the
        /// length with Z's sign restored; (0,0,-2) gives -π/2. A zero vector divides 0 by 0 and
        /// yields NaN.
        /// </summary>
        public double Elevation()
        {
            var magnitude = Magnitude();
            var alpha = Math.Asin(Math.Abs(Z) / magnitude);
            if (Z < 0d)
                alpha = -alpha;
            return alpha;
        }

        // +Operators

        public static CalPoint operator +(CalPoint cp1, CalPoint cp2)
        {
            CalPoint result = new CalPoint();
            result.X = cp1.X + cp2.X;
            result.Y = cp1.Y + cp2.Y;
            result.Z = cp1.Z + cp2.Z;
            return result;
        }

        public static CalPoint operator +(CalPoint cp1, double val)
        {
            CalPoint result = new CalPoint();
            result.X = cp1.X + val;
            result.Y = cp1.Y + val;
            result.Z = cp1.Z + val;
            return result;
        }

        // -Operators

        public static CalPoint operator -(CalPoint cp1, CalPoint cp2)
        {
            CalPoint result = new CalPoint();
            result.X = cp1.X - cp2.X;
            result.Y = cp1.Y - cp2.Y;
            result.Z = cp1.Z - cp2.Z;
            return result;
        }

        public static CalPoint operator -(CalPoint cp1, double val)
        {
            CalPoint result = new CalPoint();
            result.X = cp1.X - val;
            result.Y = cp1.Y - val;
            result.Z = cp1.Z - val;
            return result;
        }

        // *Operators

        public static CalPoint operator *(CalPoint cp, double val)
        {
            CalPoint result = new CalPoint();
            result.X = cp.X * val;
            result.Y = cp.Y * val;
            result.Z = cp.Z * val;
            return result;
        }

        public static CalPoint operator *(CalPoint cp1, CalPoint cp2)
        {
            // Multiplies component by component, not as a dot or cross product; CorrectRawPoint
            // uses this to apply per-axis scales.
            CalPoint result = new CalPoint();
            result.X = cp1.X * cp2.X;
            result.Y = cp1.Y * cp2.Y;
            result.Z = cp1.Z * cp2.Z;
            return result;
        }

        // /Operators

        public static CalPoint operator /(CalPoint cp, double val)
        {
            CalPoint result = new CalPoint();
            result.X = cp.X / val;
            result.Y = cp.Y / val;
            result.Z = cp.Z / val;
            return result;
        }

        public static CalPoint operator /(CalPoint cp1, CalPoint cp2)
        {
            // Divides component by component; a zero component in cp2 gives infinity or NaN on
            // that axis.
            CalPoint result = new CalPoint();
            result.X = cp1.X / cp2.X;
            result.Y = cp1.Y / cp2.Y;
            result.Z = cp1.Z / cp2.Z;
            return result;
        }

        /// <summary>
        /// Computes rotm times this vector, treating rotm[row, col] as row-major.
        /// </summary>
        public CalPoint RotateByMatrix(double[,] rotm)
        {
            var col0 = this;

            var result = new CalPoint();
            result.X = col0.X * rotm[0, 0] + col0.Y * rotm[0, 1] + col0.Z * rotm[0, 2];
            result.Y = col0.X * rotm[1, 0] + col0.Y * rotm[1, 1] + col0.Z * rotm[1, 2];
            result.Z = col0.X * rotm[2, 0] + col0.Y * rotm[2, 1] + col0.Z * rotm[2, 2];

            return result;
        }

        /// <summary>
        /// Computes the transpose of rotm times this vector, which undoes RotateByMatrix when rotm
        /// is orthonormal.
        /// </summary>
        public CalPoint ReverseRotateByMatrix(double[,] rotm)
        {
            var col0 = this;

            var result = new CalPoint();
            result.X = col0.X * rotm[0, 0] + col0.Y * rotm[1, 0] + col0.Z * rotm[2, 0];
            result.Y = col0.X * rotm[0, 1] + col0.Y * rotm[1, 1] + col0.Z * rotm[2, 1];
            result.Z = col0.X * rotm[0, 2] + col0.Y * rotm[1, 2] + col0.Z * rotm[2, 2];

            return result;
        }

        // Undistorts given raw calPoint using the given CalCoefficients object.
        public CalPoint CorrectRawPoint(CalPoint rawPoint, CalCoefficients coeffs)
        {
            // Reads only its arguments, not this instance, and computes Rᵀ·S·R·(raw + offsets).
            // With identity R, offsets (-2,0,0) and scales (0.5,1,1), raw (10,0,0) becomes (8,0,0)
            // and then (4,0,0).
            var a = rawPoint + coeffs.HardIronOffsets;
            var b = a.RotateByMatrix(coeffs.RotationMatrix);
            var c = b * coeffs.SoftIronScales;
            var d = c.ReverseRotateByMatrix(coeffs.RotationMatrix);

            return d; // correctedPoint
        }

        /// <summary>
        /// Runs CorrectRawPoint's steps backwards, dividing by the scales and subtracting the
        /// offsets. It recovers the raw point when the matrix is orthonormal and no scale is zero.
        /// </summary>
        public CalPoint GetRawPointFromCorrectedPoint(CalPoint correctedPoint, CalCoefficients coeffs)
        {
            var a = correctedPoint.RotateByMatrix(coeffs.RotationMatrix);
            var b = a / coeffs.SoftIronScales;
            var c = b.ReverseRotateByMatrix(coeffs.RotationMatrix);
            var d = c - coeffs.HardIronOffsets;

            return d;
        }

        // returns [-1,0,1] for [cp1<=>cp2]
        public int ComparePointsByMagnitude(CalPoint cp1, CalPoint cp2)
        {
            // Its shape matches Comparison<CalPoint>, so it can order points by length. If either
            // length is NaN, both tests fail and it returns 0.
            var a = cp1.Magnitude();
            var b = cp2.Magnitude();

            if (a < b)
                return -1;
            if (a > b)
                return 1;

            return 0;
        }
    }
}
