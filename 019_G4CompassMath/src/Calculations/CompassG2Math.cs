using System;
using G4CompassMath.Globals;


namespace G4CompassMath.Calculations
{
    /// <summary>
    /// Compass G2 math calculations.
    /// </summary>
    public static class CompassG2Math
    {
        private const int COVERAGE_MAP_VERTICAL_ROWS = 19;
        private const int COVERAGE_MAP_H_BAND_IN_DEGREES = 20;
        private const int COVERAGE_MAP_V_BAND_IN_DEGREES = 10;

        private const int MatrixSize = 8;
        /// <summary>
        /// 360 / 20 gives 18 columns around the horizon.
        /// </summary>
        private static int COVERAGE_MAP_HORIZONTAL_COLUMNS = 360 / COVERAGE_MAP_H_BAND_IN_DEGREES;
        /// <summary>
        /// 18 / 6 gives 3 columns per 60 degree sextant.
        /// </summary>
        private static int COVERAGE_MAP_COLUMNS_PER_SEXTANT = COVERAGE_MAP_HORIZONTAL_COLUMNS / 6;
        /// <summary>
        /// Pivots with a magnitude at or below this are treated as zero during inversion.
        /// </summary>
        private static double NearlyZero = 1e-30;

        /// <summary>
        /// Row 0 is centred at -90 degrees and each row adds 10, so rows 0..18 span -90 to +90 (row
        /// 9 is 0).
        /// </summary>
        static int GET_ROW_CENTER_DEG(int rowIndex)
        {
            return rowIndex * COVERAGE_MAP_V_BAND_IN_DEGREES - 90;
        }
        /// <summary>
        /// Column 0 is centred at 0 degrees and each column adds 20, so columns 0..17 span 0 to
        /// 340.
        /// </summary>
        static int GET_COL_CENTER_DEG(int colIndex)
        {
            return colIndex * COVERAGE_MAP_H_BAND_IN_DEGREES;
        }


        /// <summary>
        /// Computes vector product from, using double precision.
        /// </summary>
        /// <param name="a">First vector, or list of 3 elements.</param>
        /// <param name="b">Second vector, or list of 3 elements.</param>
        /// <returns>Double array with result.</returns>
        public static double[] Vect_prod(double[] a, double[] b)
        {           
            // Standard right-handed cross product a x b; both arrays must hold at least 3
            // elements. The result is zero when a and b are parallel or either is zero.
            return new double[] { a[1] * b[2] - a[2] * b[1],
                                 a[2] * b[0] - a[0] * b[2],
                                 a[0] * b[1] - a[1] * b[0]
                                 };
        }


        /// <summary>
        /// Compute the square root of the sum of vector elements squared. This could be
        /// thought of as the magnitude of a vector of size n.
        /// </summary>
        /// <param name="v">Input vector.</param>
        /// <param name="n">Number of elements to use.</param>
        /// <returns>The magnitude of the vector.</returns>
        public static double Vect_mag(double[] v, int n)
        {
            double result;
            double temp = 0;
            int i;

            // Only the first n elements are used; n of 0 gives 0.
            for (i = 0; i < n; i++)
            {
                temp = temp + v[i] * v[i];
            }

            result = Math.Sqrt(temp);
            return result;
        }

        /// <summary>
        /// Multiplies a matrix times a column vector.
        /// </summary>
        /// <param name="A">Input matrix (double).</param>
        /// <param name="x">Input column vector</param>
        /// <param name="N">Number of columns in matrix A</param>
        /// <param name="M">Number of rows in matrix A</param>
        /// <returns>Column vector, row count equal to row count of A, typed double.</returns>
        public static double[] MatVec(double[,] A, double[] x, int N, int M)
        {
            double[] y = new double[N + 1];
            // Indexing is 1-based: rows 1..N and columns 1..M are read, and index 0 is never
            // touched, so arrays must be sized at least N+1 and M+1.
            for (int i = 1; i <= N; i++)
            {
                double sum = 0.0;
                for (int j = 1; j <= M; j++)
                {
                    sum += A[i, j] * x[j];
                }

                y[i] = sum;
            }

            return y;
        }

        /// <summary>
        /// This routine divides a row of a matrix by a constant value.
        /// </summary>
        /// <param name="row1">Input matrix row.</param>
        /// <param name="div">Divide constant</param>
        /// <param name="dim">Dimension of row 1.</param>
        /// <returns>The double array after the division.</returns>
        public static double[] DivRow(ref double[] row1, double div, int dim)
        {
            // 1-based: elements 1..dim are divided and element 0 is left as is. A div of 0 yields
            // infinities or NaN, not an exception.
            for (int i = 1; i <= dim; i++)
            {
                row1[i] = row1[i] / div;
            }

            return row1;
        }

        /// <summary>
        /// This routine divides a row of a matrix by a constant value.
        /// </summary>
        /// <param name="A">Input matrix.</param>
        /// <param name="row">Row to divide</param>
        /// <param name="div">Divide constant</param>
        /// <param name="dim">Dimension of row 1.</param>
        public static void DivRow(ref double[,] A, int row, double div, int dim)
        {
            // 1-based, as in the array overload; column 0 of the row is not touched.
            for (int i = 1; i <= dim; i++)
            {
                A[row, i] = A[row, i] / div;
            }
        }

        /// <summary>
        /// Swaps elements 1..dim only; element 0 stays in place.
        /// </summary>
        public static void SwitchRows(ref double[] row1, ref double[] row2, int dim)
        {
            for (int i = 1; i <= dim; i++)
            {
                double temp;
                temp = row1[i];
                row1[i] = row2[i];
                row2[i] = temp;
            }
        }

        /// <summary>
        /// Swaps columns 1..dim of the two rows; column 0 is not moved.
        /// </summary>
        public static void SwitchRows(ref double[,] A, int row1, int row2, int dim)
        {
            for (int i = 1; i <= dim; i++)
            {
                double temp;
                temp = A[row1, i];
                A[row1, i] = A[row2, i];
                A[row2, i] = temp;
            }
        }

        /// <summary>
        /// Adds mult times row1 to row2 over elements 1..dim; row1 is only read.
        /// </summary>
        public static void AddMultRow(double[] row1, ref double[] row2, double mult, int dim)
        {
            for (int i = 1; i <= dim; i++)
            {
                row2[i] = row2[i] + mult * row1[i];
            }
        }

        /// <summary>
        /// Row operation row2 += mult * row1 over columns 1..dim.
        /// </summary>
        public static void AddMultRow(ref double[,] A, int row1, int row2, double mult, int dim)
        {
            for (int i = 1; i <= dim; i++)
            {
                A[row2, i] = A[row2, i] + mult * A[row1, i];
            }
        }


        /// <summary>
        /// Searches the rows below Irow for a usable entry in column Irow. The same swap is applied
        /// to InvA, so the inverse keeps every row operation done on A. Returns 0 when a row was
        /// swapped in, or 2 when none qualifies, meaning the matrix is singular.
        /// </summary>
        public static int Pivot(ref double[,] A, ref double[,] InvA, int N, int Irow)
        {
            int j;
            int test = 2;
            j = Irow;

            // Stops at the first qualifying row or once row N has been checked.
            while ((test > 0) && (j < N))
            {
                j++;

                if (Math.Abs(A[j, Irow]) > NearlyZero)
                {
                    SwitchRows(ref A, j, Irow, N);
                    SwitchRows(ref InvA, j, Irow, N);
                    test = 0;
                }
            }

            return test;
        }

        /// <summary>
        /// Inverts an N x N matrix (1-based indexing).
        /// </summary>
        /// <param name="AA">Input matrix.</param>
        /// <param name="InvA">Receives the inverse matrix.</param>
        /// <param name="N">Dimension of the matrix.</param>
        /// <returns>0 on success, otherwise an error code.</returns>
        public static int MatInv(ref double[,] AA, ref double[,] InvA, int N)
        {
            // The working copy is MatrixSize square and used 1-based, so N must stay well inside
            // it. AA and InvA must also be at least N+1 in each dimension.
            if (N < 1 || N > 6)
            {
                // Attempt to invert matrix that is too large, or small.
                return 1;
            }

            // A single zero element has no reciprocal; return code 2 matches the singular result
            // from Pivot.
            if (N == 1 && Math.Abs(AA[1, 1]) < NearlyZero)
            {
                // Attempt to invert a matrix equal to zero.
                return 2;
            }

            if (N == 1)
            {
                // For single element matrix, the inverse is the reciprocol.
                InvA[1, 1] = 1.0 / AA[1, 1];
                return 0;
            }

            int i, j;
            int test = 0, Irow = 0;
            double temp, div;

            // AA is copied, so the caller's matrix is never changed by the elimination.
            double[,] A = new double[MatrixSize, MatrixSize];

            for (i = 1; i <= N; i++)
            {
                for (j = 1; j <= N; j++)
                {
                    A[i, j] = AA[i, j];
                }
            }

            //Initialize InvA to an identity matrix
            for (i = 1; i <= N; i++)
            {
                for (j = 1; j <= N; j++)
                {
                    InvA[i, j] = 0.00;
                }

                InvA[i, i] = 1.00;
            }

            // Gauss-Jordan elimination, one pivot column per pass. It stops at the first singular
            // column, and InvA is then left partly reduced.
            while ((test == 0) && (Irow < N))
            {
                Irow = Irow + 1;

                // A zero on the diagonal cannot be divided by, so a lower row is swapped in first.
                if (Math.Abs(A[Irow, Irow]) < NearlyZero)
                {
                    test = Pivot(ref A, ref InvA, N, Irow);
                }

                if (test == 0)
                {
                    // After this division the pivot becomes 1, so the multiplier below equals
                    // minus the entry being cleared.
                    div = A[Irow, Irow];
                    DivRow(ref A, Irow, div, N);
                    DivRow(ref InvA, Irow, div, N);

                    // Every other row, above and below, is cleared in this column, so A ends as
                    // the identity and InvA as the inverse.
                    for (i = 1; i <= N; i++)
                    {
                        if (i != Irow)
                        {
                            if (Math.Abs(A[i, Irow]) > NearlyZero)
                            {
                                temp = -A[i, Irow] / A[Irow, Irow];
                                AddMultRow(ref A, Irow, i, temp, N);
                                AddMultRow(ref InvA, Irow, i, temp, N);
                            }
                        }
                    }
                }
            }

            // 0 means InvA holds the inverse; 2 means the matrix was singular.
            return test;
        }

        /// <summary>
        /// 0-based and in place: each pair above the diagonal is swapped with its mirror, and the
        /// diagonal stays put.
        /// </summary>
        public static void TransposeSquare(ref double[,] matrixData, int rows)
        {
            for (int i = 0; i < (rows - 1); i++)
            {
                for (int j = (i + 1); j < rows; j++)
                {
                    double XChange = matrixData[i, j];
                    matrixData[i, j] = matrixData[j, i];
                    matrixData[j, i] = XChange;
                }
            }
        }

        /// <summary>
        /// Applies the factory calibration matrix to a raw sensor reading.
        /// </summary>
        /// <param name="rawData">A raw reading, broken down into its X, Y, Z components.</param>
        /// <param name="calMatrix">Pass in a 3x4 matrix. This matrix contains the factory coefficients.</param>
        /// <param name="correctedData">Receives the calibrated X, Y and Z values.</param>
        public static void Apply_Factory_Calibration(double[] rawData, double[,] calMatrix, ref double[] correctedData)
        {
            // We've stashed our off-axis compensators into the calibration matrix, thus
            // we must multiply the accel with the cal matrix to derive the calibrated
            // acceleration.
            for (int i = 0; i < 3; i++)
            {
                // Column 0 is the offset; columns 1..3 multiply raw X, Y, Z. Example: offset 10
                // and row (2, 0, 0) with raw X 5 gives 20.
                double temp = calMatrix[i, 0];

                // Work is through positions 1, 2, and 3.
                for (int j = 1; j < 4; j++)
                {
                    temp = temp + calMatrix[i, j] * rawData[j - 1];
                }

                // The cast drops the fraction toward zero, so the output is a whole number even
                // though the array is double.
                correctedData[i] = (short)temp;
            }
        }

        /// <summary>
        /// Applies the multi-point (offset and scale) calibration to a raw reading.
        /// </summary>
        /// <param name="Vraw">Raw X, Y, Z reading.</param>
        /// <param name="MagMpCal">Offset (column 0) and scale (column 1) per axis.</param>
        /// <param name="V">Receives the calibrated X, Y, Z values.</param>
        public static void Apply_MultiPoint_Calibration(Double[] Vraw,
                                                 Double[,] MagMpCal,
                                                 Double[] V)
        {
            // Work through each vector.
            for (int i = 0; i < 3; i++)
            {
                // Column 0 is the offset and column 1 the scale. Example: offset -3, scale 1, raw
                // 100 gives 97. V must already hold 3 elements and is written in place.
                V[i] = (short)(MagMpCal[i, 0] + MagMpCal[i, 1] * Vraw[i]);
            }
        }

        /// <summary>
        /// Pitch and roll come out in tenths of a degree. Each angle uses only one horizontal axis
        /// against Z, so the two are independent two-argument angles.
        /// </summary>
        public static void Compute_Pitch_And_Roll(Int16[] Acc, Byte SystemOrientation, ref Int16 Pitch, ref Int16 Roll)
        {
            Double AccX = Acc[0];
            Double AccY = Acc[1];
            Double AccZ = Acc[2];

            Double P;
            Double R;

            // With orientation 0, Z is negated so the reference axis flips for that mounting.
            if (SystemOrientation == 0) ///H
            {
                P = Math.Atan2(-AccX, -AccZ);
                R = Math.Atan2(-AccY, -AccZ);
            }
            else
            {
                P = Math.Atan2(-AccX, AccZ);
                R = Math.Atan2(AccY, AccZ);
            }

            // 572.9577951 is 1800 / pi, which turns radians into tenths of a degree. Example: P of
            // pi/2 gives 900. The fraction is dropped.
            Pitch = (short)(572.9577951 * P);
            Roll = (short)(572.9577951 * R);
        }

        /// <summary>
        /// Computes heading data.
        /// </summary>
        /// <param name="Acc">Accelerometer values.</param>
        /// <param name="Mag">Magnetometer values.</param>
        /// <param name="systemOrientationInput">(0 == UP, 1 == Down)</param>
        /// <param name="hx">x coordinate of compass heading.</param>
        /// <param name="hy">y coordinate of compass heading (used in atan2).</param>
        /// <param name="xyz2enuMatrix">XYZ to EUN matrix of compass readings.</param>
        public static void Compute_Heading_And_Matrix(Int16[] Acc, Int16[] Mag, Byte systemOrientationInput, ref Double hx, ref Double hy, ref Int16[,] xyz2enuMatrix)
        {
            // Unit vectors are stored as fixed point with 1.0 as 16384, so a component of 1 or -1
            // still fits in Int16.
            const int TAG_SCALE_FACTOR = (1 << 14); // 16384
            Double[] AccDouble = new Double[3];
            Double[] MagDouble = new Double[3];
            Double[] MxA = new Double[3];
            Double[] MagNorm = new Double[3];
            Double[] MxAN = new Double[3];
            Double[] MxAN2 = new Double[3];
            Double[] HeadingXYZ = new Double[3];
            Double HeadingAmplitude = 0;
            Double MxAAmplitude = 0;
            Double AccAmplitude = 0;

            // Convert to double. Convert to negative for accel reading to vector.
            for (int i = 0; i < 3; i++)
            {
                AccDouble[i] = Acc[i];
                MagDouble[i] = Mag[i];
                MxA[i] = -AccDouble[i];
            }

            // Compute cross-product of mag vs. accel vectors.
            HeadingXYZ = Vect_prod(AccDouble, MagDouble);
            // The second row is perpendicular to both the up vector and the first row, which
            // completes an orthogonal frame.
            MxAN2 = Vect_prod(MxA, HeadingXYZ);

            // Compute the magnitude of a vector.
            HeadingAmplitude = Vect_mag(MxAN2, 3);
            MxAAmplitude = Vect_mag(HeadingXYZ, 3);
            AccAmplitude = Vect_mag(AccDouble, 3);

            // Normalize heading and MxA vectors. Also, set up z vector as acccel.
            for (int i = 0; i < 3; i++)
            {
                // A zero magnitude occurs when mag is parallel to acc or acc is zero. The division
                // then yields NaN or infinity, which the Int16 casts below carry into the matrix.
                MagNorm[i] = HeadingXYZ[i] / MxAAmplitude;
                MxAN2[i] = MxAN2[i] / HeadingAmplitude;
                MxAN[i] = -AccDouble[i] / AccAmplitude;
            }

            // The rows are the first cross product, its completion, and the negated accel, each
            // scaled to fixed point.
            for (int i = 0; i < 3; i++)
            {
                xyz2enuMatrix[0, i] = (Int16)(MagNorm[i] * TAG_SCALE_FACTOR);
                xyz2enuMatrix[1, i] = (Int16)(MxAN2[i] * TAG_SCALE_FACTOR);
                xyz2enuMatrix[2, i] = (Int16)(MxAN[i] * TAG_SCALE_FACTOR);
            }

            // This will be the y coordinate for a two argument arc tan function.
            if (systemOrientationInput == 1)
            {
                // Only the sign of hy depends on orientation; hx is negated in both branches.
                hy = -HeadingXYZ[1];

                // This will be the X coordinate for a two argument arc tan function.
                hx = -HeadingXYZ[0];
            }
            else
            {
                hy = HeadingXYZ[1];

                // This will be the X coordinate for a two argument arc tan function.
                hx = -HeadingXYZ[0];
            }
        }



        /// <summary>
        /// Computes the compass heading in degrees.
        /// </summary>
        /// <param name="Acc">Accelerometer values.</param>
        /// <param name="Mag">Magnetometer values.</param>
        /// <param name="systemOrientationInput">(0 == UP, 1 == Down)</param>
        /// <param name="Heading">Compass heading in degrees.</param>
        public static void Compute_HeadingDegrees(Int16[] Acc, Int16[] Mag, Byte systemOrientationInput, ref Double Heading)
        {
            // Same method as the Int16 overloads, but the result is double degrees and not
            // truncated.
            Double[] AccDouble = new Double[3];
            Double[] MagDouble = new Double[3];
            Double hx = 0;
            Double hy = 0;

            #region Double conversion of accelerometer
            // Convert to double.
            for (int i = 0; i < 3; i++)
            {
                AccDouble[i] = Acc[i];
                MagDouble[i] = Mag[i];
            }
            #endregion

            // So our signum for heading is y
            // Compute cross-product of mag vs. accel vectors.
            double[] vectProd = Vect_prod(AccDouble, MagDouble);

            // With orientation 1 both coordinates are negated, which turns the heading by 180
            // degrees compared with the other branch.
            if (systemOrientationInput == 1)
            {
                hy = -vectProd[1];
                hx = -vectProd[0];
            }
            else
            {
                // systemOrientationInput == UP
                hy = vectProd[1];
                hx = -vectProd[0];
            }


            // Compute r0, heading in radians.(taking arc tan, where yPrime is orietation specific,
            // and xprime is the vector computed orientation specific.
            double r0 = Math.Atan2(hy, hx);

            // Convert to degrees, in the range 0 to 360.
            Heading = -90 + GlobalConstants.Rad2Deg * r0;

            // Atan2 returns -180..180, so after -90 the value lies in -270..90, and one +360
            // brings it into 0..360.
            if (Heading < 0)
            {
                Heading = Heading + 360;                
            }
        }

        /// <summary>
        /// Computes the compass heading in degrees.
        /// </summary>
        /// <param name="acc">Accelerometer values.</param>
        /// <param name="mag">Magnetometer values.</param>
        /// <param name="systemOrientationInput">(0 == UP, 1 == Down)</param>
        /// <returns>Compass heading in degrees.</returns>
        public static double Compute_HeadingDegrees(short[] acc, short[] mag, byte systemOrientationInput)
        {
            // Only mag is checked; a null acc still fails at the first index with
            // NullReferenceException.
            if (mag == null)
                throw new ArgumentNullException("mag");

            Double hx = 0;
            Double hy = 0;

            Double[] accDouble = new Double[3];
            Double[] magDouble = new Double[3];

            #region Double conversion of accelerometer
            // Convert to double.
            for (int ndx = 0; ndx < 3; ndx++)
            {
                accDouble[ndx] = acc[ndx];
                magDouble[ndx] = mag[ndx];
            }

            #endregion

            // So our signum for heading is y
            // Compute cross-product of mag vs. accel vectors.
            double[] vectorProduct = Vect_prod(accDouble,magDouble);

            // The result is identical to the void overload for the same inputs.
            if (systemOrientationInput == 1) // H(UP) and G(DOWN)
            {
                hy = -vectorProduct[1];
                hx = -vectorProduct[0];
            }
            else
            {
                hy =  vectorProduct[1];
                hx = -vectorProduct[0];
            }

            // Compute r0, heading in radians.(taking arc tan, where yPrime is orietation specific,
            // and xprime is the vector computed orientation specific.
            double r0 = Math.Atan2(hy, hx);

            // Convert to degrees, in the range 0 to 360.
            double heading = -90 + GlobalConstants.Rad2Deg * r0;

            // A single wrap suffices because the shifted angle is never below -270.
            if (heading < 0)
            {
                heading += 360;
            }

            return heading;
        }




        /// <summary>
        /// Computes the compass heading in tenths of a degree.
        /// </summary>
        /// <param name="Acc">Accelerometer values.</param>
        /// <param name="Mag">Magnetometer values.</param>
        /// <param name="systemOrientationInput">(0 == UP, 1 == Down)</param>
        /// <param name="heading">Compass heading in tenths of a degree.</param>
        public static void Compute_Heading(Int16[] Acc, Int16[] Mag, Byte systemOrientationInput, ref Int16 heading)
        {
            Double[] AccDouble = new Double[3];
            Double[] MagDouble = new Double[3];
            Double hx = 0;
            Double hy = 0;

            #region Double conversion of accelerometer
            // Convert to double.
            for (int i = 0; i < 3; i++)
            {
                AccDouble[i] = Acc[i];
                MagDouble[i] = Mag[i];
            }
            #endregion

            // So our signum for heading is y
            // Compute cross-product of mag vs. accel vectors.
            double[] vectProd = Vect_prod(AccDouble, MagDouble);

            if (systemOrientationInput == 1)
            {
                hy = -vectProd[1];
                hx = -vectProd[0];
            }
            else
            {
                // systemOrientationInput == UP
                hy = vectProd[1];
                hx = -vectProd[0];
            }


            // Compute r0, heading in radians.(taking arc tan, where yPrime is orietation specific,
            // and xprime is the vector computed orientation specific.
            double r0 = Math.Atan2(hy, hx);

            // Convert to tenths of a degree, in the range 0 to 3600.
            heading = (Int16)(-900 + 572.9577951 * r0);

            if (heading < 0)
            {
                // The sum is int in C#, so an explicit cast back to Int16 is needed.
                heading = (Int16)(heading + 3600);
            }
        }

        /// <summary>
        /// Computes the compass heading in tenths of a degree.
        /// </summary>
        /// <param name="Acc">Accelerometer values.</param>
        /// <param name="Mag">Magnetometer values.</param>
        /// <param name="systemOrientationInput">(0 == UP, 1 == Down)</param>
        /// <returns>Compass heading in tenths of a degree.</returns>
        public static Int16 Compute_Heading(Int16[] Acc, Int16[] Mag, Byte systemOrientationInput)
        {
            Double[] AccDouble = new Double[3];
            Double[] MagDouble = new Double[3];
            Double hx = 0;
            Double hy = 0;

            #region Double conversion of accelerometer
            // Convert to double.
            for (int i = 0; i < 3; i++)
            {
                AccDouble[i] = Acc[i];
                MagDouble[i] = Mag[i];
            }

            #endregion

            // So our signum for heading is y
            // Compute cross-product of mag vs. accel vectors.
            double[] vectProd = Vect_prod(AccDouble, MagDouble);

            if (systemOrientationInput == 1)
            {
                hy = -vectProd[1];
                hx = -vectProd[0];
            }
            else
            {
                // systemOrientationInput == UP
                hy = vectProd[1];
                hx = -vectProd[0];
            }


            // Compute r0, heading in radians.(taking arc tan, where yPrime is orietation specific,
            // and xprime is the vector computed orientation specific.
            double r0 = Math.Atan2(hy, hx);

            // Convert to tenths of a degree, in the range 0 to 3600.
            Int16 heading = (Int16)(-900 + 572.9577951 * r0);

            if (heading < 0)
            {
                // Compound assignment casts the int sum back to Int16 implicitly.
                heading += (Int16)3600;
            }

            return heading;
        }

        /// <summary>
        /// This method is C# version of C routine: // Compute_XYZ2ENUMatrix( double Acc[], double Mag[], double xyz2EUN[3][3] )
        /// </summary>
        /// <param name="acc">Accelerometer reading.</param>
        /// <param name="mag">Magnetic reading.</param>
        /// <param name="xyz2EnuMatrix">Matrix of sin and cosines.</param>
        public static void ComputeXYZ2ENUMatrix(double[] acc, double[] mag, ref double[,] xyz2EnuMatrix)
        {
            // Same construction as Compute_Heading_And_Matrix but kept in double with no
            // fixed-point scaling.
            Double[] Acc, Mag, Mx, MagNorm, Mx_n, Mx_n2, XYZ;

            Double XYZAmplitude, MxAmplitude, AccAmplitude;

            Acc = new Double[3];
            Mag = new Double[3];
            Mx = new Double[3];
            MagNorm = new Double[3];
            Mx_n = new Double[3];
            Mx_n2 = new Double[3];
            XYZ = new Double[3];

            // Convert to doubles.
            for (int i = 0; i < 3; i++)
            {
                Acc[i] = acc[i];
                Mag[i] = mag[i];

                // Accel vector points in opposite direction of gravity.
                Mx[i] = -Acc[i];
            }

            /* XYZ = Acc X Mag */
            XYZ = Vect_prod(Acc, Mag);

            /* Mx_n2 = Mx X XYZ */
            Mx_n2 = Vect_prod(Mx, XYZ);

            /* Compute the magnitude of a vector */
            XYZAmplitude = Vect_mag(Mx_n2, 3);
            // This is zero when acc and mag are parallel, and the normalisation below then yields
            // NaN.
            MxAmplitude = Vect_mag(XYZ, 3);

            AccAmplitude = Vect_mag(Acc, 3);

            /* MagNorm = XYZ / MxAmplitude */
            /* inline the vector computation */
            for (int i = 0; i < 3; i++)
            {
                MagNorm[i] = XYZ[i] / MxAmplitude;
                Mx_n2[i] = Mx_n2[i] / XYZAmplitude;
                Mx_n[i] = -Acc[i] / AccAmplitude;
            }


            /* Build the XYZ2MagTagNormalMatrix */
            for (int i = 0; i < 3; i++)
            {
                // Row 0 is mag norm, row 1 completes the frame, row 2 is the negated normalised
                // accel. ComputeHPR flattens these rows in this order.
                xyz2EnuMatrix[0, i] = MagNorm[i]; // East
                xyz2EnuMatrix[1, i] = Mx_n2[i]; // North
                xyz2EnuMatrix[2, i] = Mx_n[i]; // Up
            }
        }




        /* multiply two matrices */
        public static void MatMat(int m1Rows, int m1Cols, int m2Rows, int m2Cols, double[] m1, double[] m2, ref double[] mo)
        {
            // Matrices are flat row-major arrays: element (r, c) sits at r * cols + c. mo must
            // hold m1Rows * m2Cols elements.
            int r, c, i;

            /* check for conformability */
            if (m1Cols != m2Rows)
            {
                // On a shape mismatch mo is left untouched and nothing signals it.
                return;
            }

            /* multiply the two matrices */
            for (r = 0; r < m1Rows; ++r)
            {
                for (c = 0; c < m2Cols; ++c)
                {
                    Double sum = 0;
                    for (i = 0; i < m1Cols; ++i)
                    {
                        sum += m1[r * m1Cols + i] * m2[i * m2Cols + c];
                    }
                    mo[r * m2Cols + c] = sum;
                }
            }
        }



        /// <summary>
        /// enuMatrix3x3 is a flat row-major 3x3; elements 0 and 3 are never read. All outputs are
        /// in radians.
        /// </summary>
        public static void ComputeHprFromEnu(Byte systemOrientation, Double[] enuMatrix3x3, ref Double heading, ref Double pitch, ref Double roll)
        {
            Double
                 r00 = enuMatrix3x3[1],
                 r01 = enuMatrix3x3[2],
                 r11 = enuMatrix3x3[4],
                 r12 = enuMatrix3x3[5];

            Double
                 r20 = enuMatrix3x3[6],
                 r21 = enuMatrix3x3[7],
                 r22 = enuMatrix3x3[8];

            // With orientation 0 all used elements except r20 change sign, so pitch keeps its sign
            // and roll and heading follow the flipped axes.
            if (systemOrientation == 0) ///H
            {
                r00 = -r00;
                r01 = -r01;
                r11 = -r11;
                r12 = -r12;
                r21 = -r21;
                r22 = -r22;

            }
            Double
                p2 = r20 * r20,
                r21r21 = r21 * r21,
                r22r22 = r22 * r22;
            Double
                 sqrt_p1 = Math.Sqrt(r22r22 + r21r21),
                 sqrt_r1 = Math.Sqrt(r22r22 + p2);

            // Negating both roots moves atan2 into the other half-plane, so pitch and roll can go
            // past +/-90 degrees when upside down.
            if (r22 < 0) /* Pitch is past vertical? */
            {
                sqrt_r1 = -sqrt_r1;
                sqrt_p1 = -sqrt_p1;
            }

            pitch = Math.Atan2(r20, sqrt_p1);
            roll = Math.Atan2(r21, sqrt_r1);

            Double
                hnumer = r22 * r00 - r21 * r01,
                hdenom = r22 * r11 - r21 * r12;

            // Adding pi moves atan2's -pi..pi range to 0..2pi.
            heading = Math.PI + Math.Atan2(-hdenom, hnumer);
        }

        /// <summary>
        /// Computes heading, pitch and roll in degrees from accelerometer and magnetometer readings.
        /// </summary>
        /// <param name="ax">Accelerometer X.</param>
        /// <param name="ay">Accelerometer Y.</param>
        /// <param name="az">Accelerometer Z.</param>
        /// <param name="mx">Magnetometer X.</param>
        /// <param name="my">Magnetometer Y.</param>
        /// <param name="mz">Magnetometer Z.</param>
        /// <param name="alignmentMatrix">3x3 alignment matrix.</param>
        /// <param name="systemOrientation">HUP is 0, GRAV_DOWN is 1</param>
        /// <param name="headingDeg">Heading in degrees.</param>
        /// <param name="pitchDeg">Pitch in degrees.</param>
        /// <param name="rollDeg">Roll in degrees.</param>
        public static void ComputeHPR(double ax, double ay, double az, // accelerometer reading
                                     double mx, double my, double mz, // magnetometer reading
                                    double[,] alignmentMatrix,
                                    Byte systemOrientation,
                                    ref double headingDeg, ref double pitchDeg, ref double rollDeg)
        {
                double[] acc = { ax, ay, az };
                double[] mag = { mx, my, mz };

                double[,] xyz2EnuMatrix = new double[3, 3];
            // Any NaN from parallel or zero vectors here flows through to all three angles.
            CompassG2Math.ComputeXYZ2ENUMatrix(acc, mag, ref xyz2EnuMatrix);

            double[] compassDoubles = new double[9];
            double[] cal2EnuMatrixDoubles = new double[9];
            double[] enuCal = new double[9];


            compassDoubles[0] = xyz2EnuMatrix[0, 0];
            compassDoubles[1] = xyz2EnuMatrix[0, 1];
            compassDoubles[2] = xyz2EnuMatrix[0, 2];

            compassDoubles[3] = xyz2EnuMatrix[1, 0];
            compassDoubles[4] = xyz2EnuMatrix[1, 1];
            compassDoubles[5] = xyz2EnuMatrix[1, 2];

            compassDoubles[6] = xyz2EnuMatrix[2, 0];
            compassDoubles[7] = xyz2EnuMatrix[2, 1];
            compassDoubles[8] = xyz2EnuMatrix[2, 2];

            cal2EnuMatrixDoubles[0] = alignmentMatrix[0, 0];
            cal2EnuMatrixDoubles[1] = alignmentMatrix[0, 1];
            cal2EnuMatrixDoubles[2] = alignmentMatrix[0, 2];

            cal2EnuMatrixDoubles[3] = alignmentMatrix[1, 0];
            cal2EnuMatrixDoubles[4] = alignmentMatrix[1, 1];
            cal2EnuMatrixDoubles[5] = alignmentMatrix[1, 2];

            cal2EnuMatrixDoubles[6] = alignmentMatrix[2, 0];
            cal2EnuMatrixDoubles[7] = alignmentMatrix[2, 1];
            cal2EnuMatrixDoubles[8] = alignmentMatrix[2, 2];

            // enuCal = xyz2Enu * alignment, so an identity alignment leaves the frame unchanged.
            MatMat(3, 3, 3, 3,
                           compassDoubles,
                           cal2EnuMatrixDoubles,
                           ref enuCal);

            ComputeHprFromEnu(systemOrientation, enuCal, ref headingDeg, ref pitchDeg, ref rollDeg);


            // Rad2Deg is 180 / pi; heading ends in 0..360 degrees.
            headingDeg = GlobalConstants.Rad2Deg * headingDeg;
            pitchDeg = GlobalConstants.Rad2Deg * pitchDeg;
            rollDeg = GlobalConstants.Rad2Deg * rollDeg;
        }


        /// <summary>
        /// Same as ComputeHPR, plus a combined tilt in degrees.
        /// </summary>
        public static void ComputeHPR_withTilt(double ax, double ay, double az, // accelerometer reading
                                    double mx, double my, double mz, // magnetometer reading
                                    double[,] alignmentMatrix,
                                    Byte systemOrientation,
                                    ref double headingDeg, ref double pitchDeg, ref double rollDeg,
                                    ref double tiltDeg)
        {
            ComputeHPR(ax, ay, az,
                       mx, my, mz,
                        alignmentMatrix,
                        systemOrientation,
                        ref headingDeg, ref pitchDeg, ref rollDeg);

            double sumPitchRoll = pitchDeg + rollDeg;

            // Tilt is the magnitude of pitch and roll, signed by their sum. Example: pitch 3 and
            // roll 4 give 5; pitch -3 and roll -4 give -5.
            tiltDeg = Math.Sqrt(pitchDeg * pitchDeg + rollDeg * rollDeg);
            if (sumPitchRoll < 0) //direction
                tiltDeg = -tiltDeg;

        }

        /// <summary>
        /// Gauss-Newton fit of a sphere to np magnetometer samples. Offsets lX, lY, lZ move the
        /// points so that their length matches radius H0. Returns true and writes MagMpCal only on
        /// success; otherwise MagMpCal is unchanged.
        /// </summary>
        public static bool Compute_Hard_Iron_Calibration_Coeffs_V2(Double[] mx, Double[] my, Double[] mz,
                                 Int32 np,
                                 ref Double[,] MagMpCal)
        {
            var Hl = new DotNumerics.LinearAlgebra.Matrix(4,4);  // kAccMxNxOCoefficientsCount (4x4)
            var Hlinv = new DotNumerics.LinearAlgebra.Matrix(4,4);
            var dPdl = new DotNumerics.LinearAlgebra.Matrix(4,1);
            Double[] e = new Double[4];
            Double H0 = 0;
            // The starting radius is the RMS sample magnitude. np of 0 makes it NaN.
            for (int i = 0; i < np; i++)
                H0 += mx[i] * mx[i] + my[i] * my[i] + mz[i] * mz[i];
            H0 = Math.Sqrt(H0 / (Double)np);
            Double lX, lY, lZ;
            lX = lY = lZ = 0;
            Double dp = 999999;
            Double pPrime = dp;
            int tracker = 0;
            bool f = true;
            // Iterates until the step length is at most 0.1.
            while (dp > ((Double)0.1))
            {
                tracker++;
                const int ROW = 0;
                const int COL = 0;

                // Normal matrix and right-hand side are rebuilt from zero on each pass.
                for (int i = 0; i < 4; i++)
                {
                    dPdl[i,COL] = 0;
                    for (int j = 0; j < 4; j++)
                        Hl[i,j] = 0;
                }



                for (int i = 0; i < np; i++)
                {
                    // The current offset is applied to each sample before its residual is
                    // measured.
                    Double hx = 1 * mx[i] + lX;  // m_hx = 1 (in C code)
                    Double hy = 1 * my[i] + lY;
                    Double hz = 1 * mz[i] + lZ;
                    // e holds the partial derivatives of |h|^2 - H0^2 with respect to lX, lY, lZ
                    // and H0.
                    e[ROW] = 2 * hx;
                    e[ROW+1] = 2 * hy;
                    e[ROW+2] = 2 * hz;
                    e[ROW+3] = -2 * H0;
                    // p is the negated residual, so the step solved below is added and not
                    // subtracted.
                    Double p = H0 * H0 - (hx * hx + hy * hy + hz * hz);
                    for (int j = 0; j < 4; j++)
                    {
                        dPdl[j,COL] += p * e[j];
                        for (int k = 0; k < 4; k++)
                            Hl[j,k] += e[j] * e[k];
                    }
                }

                Hlinv = Hl.Inverse();
                var Pdl = Hlinv * dPdl;
                lX += Pdl[0,0];
                lY += Pdl[1,0];
                lZ += Pdl[2,0];
                H0 += Pdl[3,0];
                // The step length is the Euclidean norm of all four updates.
                pPrime = Math.Sqrt(Pdl[0,0] * Pdl[0,0] + Pdl[1,0] * Pdl[1,0] + Pdl[2,0] * Pdl[2,0] + Pdl[3,0] * Pdl[3,0]);
                // A step larger than the last one, apart from a small tolerance, is treated as
                // divergence and stops the fit.
                if (!(pPrime < dp + 0.0001f))
                {
                    // failure
                    f = false;
                    break;
                }
            
                dp = pPrime;

                // At most 10 passes are made; hitting the limit counts as failure even when the
                // steps were shrinking.
                if (tracker >= 10) // COVERAGE_MAP_V_BAND_IN_DEGREES= 10
                {
                    f = false;
                    break;
                }
            }
            if(f)
            {
                // Scale is set to 1 so that Apply_MultiPoint_Calibration only adds the fitted
                // offset.
                MagMpCal[0,0] = lX;
                MagMpCal[0,1] = 1;
                MagMpCal[1,0] = lY;
                MagMpCal[1,1] = 1;
                MagMpCal[2,0] = lZ;
                MagMpCal[2,1] = 1;
            }
            return f;
        }

    }
}
