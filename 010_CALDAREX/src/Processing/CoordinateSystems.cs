/*
 * Builds 4x4 matrices that turn beam velocities into instrument x/y/z plus a fourth component, and
 * turn x/y/z into heading- and tilt-corrected coordinates. It then applies them to single
 * 4-element vectors or to the rows of a profile. SetupBeamToXyzMatrix derives its rows from the
 * beam directions and the instrument orientation. SetupXyzToEnuMatrixFromHpr or
 * SetupXyzToXyzTiltMatrixFromPr supplies the second matrix, and SetupBeamToEnuMatrix or
 * SetupBeamToXyzTiltMatrix multiplies the two so the beam conversion happens first. Both
 * TransformVelocity overloads and both TransformVelocityProfile overloads end in
 * InternalTransformVelocity, a plain matrix-times-vector product.
 */
using System;

namespace CALDAREX.Processing
{
    static public partial class CoordinateSystems
    {
        static public float DegToRad(float deg)
        {
            // Multiplies by a fixed factor; for example, 180 gives about 3.1416.
            return deg *= 0.017453293f;
        }

        static public float RadToDeg(float rad)
        {
            // Scales by 360 over 2π, so π gives 180.
            return rad * 360.0f / (float)(Math.PI * 2);
        }

        /// <summary>
        /// Rows 0-2 of the result are (AᵀA)⁻¹Aᵀ for the beam direction matrix A, the least-squares
        /// map from beam velocities to x, y, z; row 3 is filled only for four beams. Angles are in
        /// radians, with elevation measured from the z axis. beamElevation and beamAzimuth need at
        /// least beamCount entries.
        /// </summary>
        static public Matrix SetupBeamToXyzMatrix(int beamCount, float[] beamElevation, float[] beamAzimuth, SystemOrientation orientation)
        {
            if (beamCount == 1)
                throw new C4Exception(ErrorCode.ParameterOutOfRange, "1 beam is not supported");

            Matrix m = new Matrix(4, 4);
            Matrix tempM = new Matrix(beamCount, 3);

            // Create temp Matrix
            tempM.Fill(0);

            // insert beam coordinates into temp matrix (transponded)
            for (int i = 0; i < beamCount; i++)
            {
                // Row i is beam i's unit direction; for example, elevation π/6 and azimuth 0 give
                // (0.5, 0, 0.866).
                tempM[i, 0] = Math.Sin(beamElevation[i]) * Math.Cos(beamAzimuth[i]);
                tempM[i, 1] = Math.Sin(beamElevation[i]) * Math.Sin(beamAzimuth[i]);
                tempM[i, 2] = Math.Cos(beamElevation[i]);
            }

            // turn beam matrix into transformation matrix

            // transponiere Matrix (3 dims x beamCount dims)
            Matrix mT = tempM.Transpose();

            // Multiply Matrices
            Matrix mX = mT * tempM; // (3 dims x beamCount dims) * (beamCount dims x 3 dims)

            // build inverse of M
            Matrix tempM2 = mX.Invert();

            // When AᵀA is singular, for example with every beam pointing the same way, Invert
            // gives null. The method then returns a 4x4 identity without the orientation
            // adjustment applied further down.
            if (tempM2 == null)
            {
                tempM2 = new Matrix(4, 4);
                tempM2[0, 0] = 1;
                tempM2[1, 1] = 1;
                tempM2[2, 2] = 1;
                tempM2[3, 3] = 1;
                return tempM2;
            }

            // muliply inverted M und transponierte Matrix (3 dims x beamCount dims) * (3 dims x 3 dims)
            // and create tt

            Matrix tt = tempM2 * mT;

            // create tilt balance Matrix

            Matrix ttb = new Matrix(1, beamCount);
            ttb.Fill(0);
            if (beamCount == 4)
            {
                // Read the four-argument indexer as start row, start column, row count and column
                // count, as the placements into m at the end show. Aa is then the 3x3 block for
                // beams 1-3, and Ba is beam 0's direction.
                Matrix Aa = tempM[1, 0, 3, 3];
           
                Matrix Ba = tempM[0, 0, 1, 3];

                Aa = Aa.Invert();
                // Ba times the inverse of Aa gives coefficients c with c·Aa equal to beam 0's
                // direction, which writes beam 0 as a mix of beams 1-3.
                Ba *= Aa;

                // -1 weil Ttb
                Ba *= -1;

                // erweitern der Matrix zu
                // (1,-Ba,-Bb,-Bc)
                Matrix TTb = new Matrix(1, 4);
                // The row (1, -c) multiplied by the direction matrix gives zero. It therefore
                // reads zero for any velocity that is a pure x/y/z vector and is nonzero only when
                // the four beam readings disagree.
                TTb[0, 0] = 1;
                TTb[0, 1] = Ba[0, 0];
                TTb[0, 2] = Ba[0, 1];
                TTb[0, 3] = Ba[0, 2];

                // Norm
                double zaehler = 0, nenner = 0;
                int i;
                for (i = 0; i < 4; i++)
                {
                    zaehler += tt[2, i] * tt[2, i];
                    nenner += TTb[0, i] * TTb[0, i];
                }

                // Scales the row so its length is twice that of tt's z row. For example, a z-row
                // length of 0.5 and a TTb length of 2 give f = 0.25 and a ttb length of 1.
                double f = Math.Sqrt(zaehler) / Math.Sqrt(nenner);

                ttb = TTb * (2 * f);

            }



            // insert matrices TT and TTb in result matrix m

            // insert into m
            m[0, 0, 3, beamCount] = tt;
            // For beam counts other than 4, ttb stays all zero, so the fourth output component is
            // zero.
            m[3, 0, 1, beamCount] = ttb;

            AdjustMatrixForOrientation(m, orientation);

            // return
            return m;
        }

        static public Matrix SetupXyzToEnuMatrixFromHpr(float headingInRad, float pitchInRad, float rollInRad)
        {
            Matrix m = new Matrix(4, 4);
            double x, y;

            // Flips the pitch sign and turns heading into an angle counted from the x axis, so
            // heading 0 gives π/2. A NaN heading is treated as angle 0, which leaves only the tilt
            // part.
            pitchInRad = -pitchInRad;

            if (float.IsNaN(headingInRad))
                headingInRad = 0;
            else
                headingInRad = (float)(Math.PI / 2) - headingInRad;

            double cos_tr = Math.Cos(rollInRad);
            double sin_tr = Math.Sin(rollInRad);

            double cos_th = Math.Cos(headingInRad);
            double sin_th = Math.Sin(headingInRad);

            double sin_pt = Math.Sin(pitchInRad);
            double cos_pt, ph1;

            // Update tilt matrix
            ph1 = sin_tr * sin_pt;
            // Corrects pitch for roll as asin(sin p·cos r / sqrt(1 − (sin r·sin p)²)); with roll 0
            // this is the pitch itself.
            ph1 = Math.Sqrt(1.0 - ph1 * ph1);
            ph1 = Math.Asin(sin_pt * cos_tr / ph1);
            cos_pt = Math.Cos(ph1);
            sin_pt = Math.Sin(ph1);

            // With heading 0 and no tilt, the rows become (0,-1,0), (1,0,0) and (0,0,1), so an
            // x-axis vector (1,0,0) maps to (0,1,0).
            x = cos_th * cos_pt;
            y = -sin_th * sin_pt * sin_tr;
            m[0, 0] = (float)(x + y);

            x = -sin_th * cos_tr;
            m[0, 1] = (float)x;

            x = cos_th * sin_pt;
            y = sin_th * cos_pt * sin_tr;
            m[0, 2] = (float)(x + y);

            x = sin_th * cos_pt;
            y = cos_th * sin_pt * sin_tr;
            m[1, 0] = (float)(x + y);
            x = cos_th * cos_tr;
            m[1, 1] = (float)(x);
            x = sin_th * sin_pt;
            y = -cos_th * cos_pt * sin_tr;
            m[1, 2] = (float)(x + y);

            x = -sin_pt * cos_tr;
            m[2, 0] = (float)(x);
            m[2, 1] = (float)(sin_tr);
            x = cos_pt * cos_tr;
            m[2, 2] = (float)(x);

            // Row and column 3 are set to the identity so the fourth component passes through
            // unchanged.
            m[0, 3] = 0;
            m[1, 3] = 0;
            m[2, 3] = 0;
            m[3, 3] = 1;
            m[3, 0] = 0;
            m[3, 1] = 0;
            m[3, 2] = 0;

            return m;
        }

        static public Matrix SetupXyzToXyzTiltMatrixFromPr(float pitchInRad, float rollInRad)
        {
            // The NaN heading selects the heading-free branch, leaving only pitch and roll.
            return SetupXyzToEnuMatrixFromHpr(float.NaN, pitchInRad, rollInRad);
        }

        static public Matrix SetupBeamToEnuMatrix(Matrix beamToXyzMatrix, Matrix xyzToEnuMatrix)
        {
            // The right-hand matrix acts first, so a beam vector becomes x/y/z before heading and
            // tilt are applied.
            return xyzToEnuMatrix * beamToXyzMatrix;
        }

        static public Matrix SetupBeamToXyzTiltMatrix(Matrix beamToXyzMatrix, Matrix xyzToXyzTiltMatrix)
        {
            return xyzToXyzTiltMatrix * beamToXyzMatrix;
        }

        static public Matrix GetReverseTransformationMatrix(Matrix transformationMatrix)
        {
            // Passes on Invert's result as it is, so a singular matrix can yield null here, the
            // case SetupBeamToXyzMatrix tests for.
            Matrix reverseMatrix = transformationMatrix.Invert();

            return reverseMatrix;
        }

        /// <summary>
        /// Down negates the y and z rows. Side moves the z row into y and puts the negated old y
        /// row into z. Any other orientation leaves the matrix unchanged, and the change is made in
        /// place on the caller's matrix.
        /// </summary>
        static private void AdjustMatrixForOrientation(Matrix matrix4x4, SystemOrientation systemOrientation)
        {
            if (systemOrientation == SystemOrientation.Down)
            {
                for (int i = 0; i < 4; i++)
                {
                    matrix4x4[1, i] *= -1;
                    matrix4x4[2, i] *= -1;
                }
            }
            else if (systemOrientation == SystemOrientation.Side)
            {
                // exchange 2. and 3. row of matrix and invert new 2. row
                for (int i = 0; i < 4; i++)
                {
                    double swap = matrix4x4[1, i];
                    matrix4x4[1, i] = matrix4x4[2, i];
                    matrix4x4[2, i] = -swap;
                }
            }
        }

        static public unsafe void TransformVelocity(float[] inputVelocity, Matrix transformMatrix4x4, float[] outputVelocity)
        {
            // Both arrays must hold exactly 4 values; a null array or any other length throws
            // ArgumentException before anything is pinned.
            if (inputVelocity == null || inputVelocity.Length != 4)
                throw new ArgumentException();
            if (outputVelocity == null || outputVelocity.Length != 4)
                throw new ArgumentException();

            // Pinning gives InternalTransformVelocity raw pointers. Input and output must be
            // different arrays, because each output element is written before later rows read all
            // four inputs.
            fixed (float* input4 = inputVelocity, output4 = outputVelocity)
                InternalTransformVelocity(input4, transformMatrix4x4, output4);
        }

        static public float[] TransformVelocity(float[] inputVelocity, Matrix transformMatrix4x4)
        {
            float[] outputVelocity = new float[4];
            TransformVelocity(inputVelocity, transformMatrix4x4, outputVelocity);
            return outputVelocity;
        }

        /// <summary>
        /// Each row (cell) of the profile holds 4 values and is transformed like TransformVelocity;
        /// both profiles must have 4 columns and the same number of rows.
        /// </summary>
        static public unsafe void TransformVelocityProfile(float[,] inputVelocity, Matrix transformMatrix4x4, float[,] outputVelocity)
        {
            if (inputVelocity == null || inputVelocity.GetLength(1) != 4)
                throw new ArgumentException();
            if (outputVelocity == null || outputVelocity.GetLength(1) != 4 || outputVelocity.GetLength(0) != inputVelocity.GetLength(0))
                throw new ArgumentException();

            int rows = inputVelocity.GetLength(0);
            // An empty profile returns early, because taking the address of element [0, 0] of an
            // empty array would throw.
            if (rows == 0)
                return;
            // Rectangular arrays are stored row-major, so row i starts 4·i floats after [0, 0].
            fixed (float* input = &inputVelocity[0, 0], output = &outputVelocity[0, 0])
                for (int i = 0; i < rows; i++)
                    InternalTransformVelocity(input + 4 * i, transformMatrix4x4, output + 4 * i);
        }

        static public float[,] TransformVelocityProfile(float[,] inputVelocity, Matrix transformMatrix4x4)
        {
            float[,] outputVelocity = new float[inputVelocity.GetLength(0), 4];
            TransformVelocityProfile(inputVelocity, transformMatrix4x4, outputVelocity);
            return outputVelocity;
        }

        static public float GetVelocityDirection2d(float[] velocityVector)
        {
            // Returns the angle in radians from the x axis toward y, in (-π, π]; (0, 1) gives π/2.
            return (float)Math.Atan2(velocityVector[1], velocityVector[0]);
        }

        static public float GetVelocitySpeed2d(float[] velocityVector)
        {
            // Uses only the first two components; (3, 4, …) gives 5.
            return (float)Math.Sqrt(velocityVector[0] * velocityVector[0] + velocityVector[1] * velocityVector[1]);
        }

        static public float GetVelocitySpeed3d(float[] velocityVector)
        {
            return (float)Math.Sqrt(velocityVector[0] * velocityVector[0] + velocityVector[1] * velocityVector[1] + velocityVector[2] * velocityVector[2]);
        }

        /// <summary>
        /// Computes out[row] = Σ M[row, k]·in[k], casting the matrix entries to float and summing
        /// in float.
        /// </summary>
        static private unsafe void InternalTransformVelocity(float* inputVelocity4, Matrix transformMatrix4x4, float* outputVelocity4)
        {
            for (int row = 0; row < 4; row++)
            {
                float sum = 0;
                sum += (float)transformMatrix4x4[row, 0] * inputVelocity4[0];
                sum += (float)transformMatrix4x4[row, 1] * inputVelocity4[1];
                sum += (float)transformMatrix4x4[row, 2] * inputVelocity4[2];
                sum += (float)transformMatrix4x4[row, 3] * inputVelocity4[3];
                outputVelocity4[row] = sum;
            }
        }
    }
}
