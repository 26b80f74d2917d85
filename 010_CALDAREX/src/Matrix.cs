/*
 * Holds a dense rectangular grid of doubles in one two-dimensional array and supplies element and
 * block access, arithmetic, transposition, inversion, small determinants, a norm and an
 * element-wise difference measure. The arithmetic operators and Transpose build a new Matrix and
 * leave their operands unchanged. Only the indexers, Set, Fill and the array handed out by Data
 * write into an existing instance. Invert works on a widened copy: SetSize grows its storage to
 * hold an identity block beside the input, PivotColumn runs one Gauss-Jordan step per column, and
 * SetSize shrinks the copy back once the right-hand block has been moved over.
 */
using System;

namespace CALDAREX
{
    /// <summary>
    /// Simple class for manipulating matrice of doubles.
    /// </summary>
    public class Matrix
    {
        /// <summary>
        /// Allocates a rows by columns grid; the runtime zeroes every element, so a new matrix is
        /// all zeros until written.
        /// </summary>
        public Matrix(int rows, int columns)
        {
            data = new double[rows, columns];
        }

        /// <summary>
        /// Copies every element of src into newly allocated storage, so later writes to either
        /// matrix do not affect the other. The arithmetic operators rely on this to start from a
        /// private copy of the left operand.
        /// </summary>
        public Matrix(Matrix src)
        {
            this.data = new double[src.Rows, src.Columns];
            int rows = this.Rows;
            int cols = this.Columns;

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    this.data[row, col] = src.data[row, col];
                }
            }
        }

        /// <summary>
        /// Takes its shape from the two dimensions of src and copies the values, so the caller's
        /// array stays separate from this matrix.
        /// </summary>
        public Matrix(double[,] src)
        {
            this.data = new double[src.GetLength(0), src.GetLength(1)];
            int rows = this.Rows;
            int cols = this.Columns;

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    this.data[row, col] = src[row, col];
                }
            }
        }

        /// <summary>
        /// Overwrites every element with val and keeps the current shape.
        /// </summary>
        public void Fill(double val)
        {
            int rows = this.Rows;
            int cols = this.Columns;

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    this.data[row, col] = val;
                }
            }
        }

        /// <summary>
        /// Number of rows in the Matrix.
        /// </summary>
        public int Rows
        {
            get
            {
                return this.data.GetLength(0);
            }
        }

        /// <summary>
        /// Number of columns in the Matrix.
        /// </summary>
        public int Columns
        {
            get
            {
                return this.data.GetLength(1);
            }
        }

        /// <summary>
        /// Matrx indexer - gets and sets a specified element.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public double this[int row, int col]
        {
            get
            {
                return this.data[row, col];
            }
            set
            {
                this.data[row, col] = value;
            }
        }

        /// <summary>
        /// Matrx indexer - gets and sets a specified sub-Matrix.
        /// </summary>
        /// <param name="startRow"></param>
        /// <param name="startCol"></param>
        /// <param name="rowCount"></param>
        /// <param name="colCount"></param>
        /// <returns></returns>
        public Matrix this[int startRow, int startCol, int rowCount, int colCount]
        {
            // Reads a rowCount by colCount block whose top-left corner is at (startRow, startCol)
            // into a new matrix. On a 4x4 matrix, startRow 1, startCol 2, rowCount 3 and colCount
            // 2 copy rows 1 to 3 of columns 2 and 3.
            get
            {
                if (startRow < 0 || startCol < 0)
                {
                    throw new ArgumentException();
                }

                // The block must end inside this matrix. A 4-row matrix accepts startRow 1 with
                // rowCount 3, which ends at 4, and rejects rowCount 4.
                if (startRow + rowCount > this.Rows)
                {
                    throw new ArgumentException();
                }

                if (startCol + colCount > this.Columns)
                {
                    throw new ArgumentException();
                }

                Matrix Result = new Matrix(rowCount, colCount);

                for (int row = 0; row < rowCount; row++)
                {
                    for (int col = 0; col < colCount; col++)
                    {
                        // The offsets map block coordinates back into this matrix, while Result's
                        // own indices start at zero.
                        Result[row, col] = this.data[row + startRow, col + startCol];
                    }
                }

                return Result;
            }
            // Writes the top-left rowCount by colCount part of the assigned matrix into this one
            // at (startRow, startCol). The assigned matrix may be larger, and anything outside
            // that part is ignored.
            set
            {
                if (startRow < 0 || startCol < 0)
                {
                    throw new ArgumentException();
                }

                if (startRow + rowCount > this.Rows)
                {
                    throw new ArgumentException();
                }

                if (startCol + colCount > this.Columns)
                {
                    throw new ArgumentException();
                }

                // The assigned matrix must supply at least rowCount rows and colCount columns, or
                // reading value[row, col] would run past its storage.
                if (rowCount > value.Rows)
                {
                    throw new ArgumentException();
                }

                if (colCount > value.Columns)
                {
                    throw new ArgumentException();
                }

                for (int row = 0; row < rowCount; row++)
                {
                    for (int col = 0; col < colCount; col++)
                    {
                        this.data[row + startRow, col + startCol] = value[row, col];
                    }
                }
            }
        }

        /// <summary>
        /// Sets a specified sub-Matrix starting at the given position.
        /// </summary>
        /// <param name="startRow"></param>
        /// <param name="startCol"></param>
        /// <param name="value"></param>
        public void Set(int startRow, int startCol, Matrix value)
        {
            // Unlike the block setter, this method takes the block size from value itself, so all
            // of value is placed with its top-left corner at (startRow, startCol).
            int rowCount = value.Rows;
            int colCount = value.Columns;

            if (startRow < 0 || startCol < 0)
            {
                throw new ArgumentException();
            }

            if (startRow + rowCount > this.Rows)
            {
                throw new ArgumentException();
            }

            if (startCol + colCount > this.Columns)
            {
                throw new ArgumentException();
            }

            for (int row = 0; row < rowCount; row++)
            {
                for (int col = 0; col < colCount; col++)
                {
                    this.data[row + startRow, col + startCol] = value[row, col];
                }
            }
        }

        /// <summary>
        /// Get the raw matrix as a double index.
        /// </summary>
        public double[,] Data
        {
            get
            {
                // Hands out the backing array itself rather than a copy, so writes through it
                // change this matrix directly. SetSize replaces the array, so a reference taken
                // before a resize no longer tracks the matrix.
                return this.data;
            }
        }

        /// <summary>
        /// Add two Matrices.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Matrix operator +(Matrix left, Matrix right)
        {
            // Both operands must have exactly the same shape. The sum is then formed element by
            // element on a copy of left.
            if (left.Rows != right.Rows || left.Columns != right.Columns)
            {
                throw new InvalidOperationException("(+) Matrices must be the same size.");
            }

            Matrix Result = new Matrix(left);

            int rows = Result.Rows;
            int cols = Result.Columns;

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    Result[row, col] += right[row, col];
                }
            }

            return Result;
        }

        /// <summary>
        /// Adds a Matrix and a scalar.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Matrix operator +(Matrix left, double right)
        {
            // Adds right to every element of a copy, so [1, 2] + 0.5 gives [1.5, 2.5].
            int rows = left.Rows;
            int cols = left.Columns;

            Matrix Result = new Matrix(left);

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    Result[row, col] += right;
                }
            }

            return Result;
        }

        /// <summary>
        /// Subtract one matrix from another.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Matrix operator -(Matrix left, Matrix right)
        {
            // Forms the element-wise difference on a copy of left, after the same shape check as
            // addition.
            if (left.Rows != right.Rows || left.Columns != right.Columns)
            {
                throw new InvalidOperationException("(-) Matrices must be the same size.");
            }

            Matrix Result = new Matrix(left);

            int rows = Result.Rows;
            int cols = Result.Columns;

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    Result[row, col] -= right[row, col];
                }
            }

            return Result;
        }

        /// <summary>
        /// Subtract a scalar from a Matrix.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Matrix operator -(Matrix left, double right)
        {
            int rows = left.Rows;
            int cols = left.Columns;

            // Subtracts right from every element of a copy and leaves left as it was.
            Matrix Result = new Matrix(left);

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    Result[row, col] -= right;
                }
            }

            return Result;
        }

        /// <summary>
        /// Multiply one Matrix to another.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Matrix operator *(Matrix left, Matrix right)
        {
            // The product takes its row count from left and its column count from right. Each
            // element is the dot product of a row of left with a column of right, summed over
            // left.Columns terms. For [[1, 2]] times [[3], [4]], the single result element is 1*3
            // + 2*4 = 11.
            Matrix Result = new Matrix(left.Rows, right.Columns);

            for (int row = 0; row < Result.Rows; row++)
            {
                for (int col = 0; col < Result.Columns; col++)
                {
                    double ar_sum = 0.0;

                    for (int dot = 0; dot < left.Columns; dot++)
                    {
                        ar_sum += left.data[row, dot] * right.data[dot, col];
                    }

                    Result[row, col] = ar_sum;
                }
            }
            return Result;
        }

        /// <summary>
        /// Multiply a Matrix by a scalar.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Matrix operator *(Matrix left, double right)
        {
            // Scales every element of a copy of left by right.
            Matrix Result = new Matrix(left);

            for (int row = 0; row < Result.Rows; row++)
            {
                for (int col = 0; col < Result.Columns; col++)
                {
                    Result[row, col] *= right;
                }
            }

            return Result;
        }

        /// <summary>
        /// Check if two matrice are equal.
        /// 
        /// WARNING 
        /// 
        /// such comparisons are always performed on two double
        /// arrays which might never be exactly equal since double values
        /// loose some precisions along with arithmetic operations.
        /// 
        /// CAUTION
        /// 
        /// this implementation compares each and every element in the
        /// two matrice which is robust and acceptable for normal purposes,
        /// but too slow for performance sensitive calls...
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(Matrix left, Matrix right)
        {
            // Two null references compare equal, and a null against a non-null compares unequal.
            // ReferenceEquals is used so that these checks do not call back into this operator.
            bool IsLeftNull = object.ReferenceEquals(left, null);
            bool IsRightNull = object.ReferenceEquals(right, null);

            if (IsLeftNull != IsRightNull)
            {
                return false;
            }

            if (IsLeftNull)
            {
                return true;
            }

            if (left.Rows != right.Rows || left.Columns != right.Columns)
            {
                return false;
            }

            for (int row = 0; row < left.Rows; row++)
            {
                for (int col = 0; col < left.Columns; col++)
                {
                    // Elements are compared with exact double equality. Values that differ only by
                    // rounding make the matrices unequal, and a matrix that contains NaN never
                    // equals even itself.
                    if ((left.data[row, col] != right.data[row, col]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Check if two matrice are not equal.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(Matrix left, Matrix right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Provided since we overloaded ==
        /// </summary>
        public override bool Equals(object obj)
        {
            // A null or non-Matrix argument yields null here. The overloaded == reports that as
            // equal to null, so Equals returns false; any other argument is compared element by
            // element.
            Matrix objMatrix = obj as Matrix;

            if (objMatrix == null)
            {
                return false;
            }
            else
            {
                return this == objMatrix;
            }
        }

        /// <summary>
        /// Provided since we overloaded ==
        /// </summary>
        public override int GetHashCode()
        {
            return this.data.GetHashCode();
        }

        /// <summary>
        /// Transpose the Matrix.
        /// </summary>
        /// <returns></returns>
        public Matrix Transpose()
        {
            int rows = this.Rows;
            int cols = this.Columns;

            // The result swaps the dimensions, so element (row, col) lands at (col, row) and a 2x3
            // input gives a 3x2 output.
            Matrix Result = new Matrix(cols, rows);

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    Result.data[col, row] = this.data[row, col];
                }
            }

            return Result;
        }

        /// <summary>
        /// Inverts a square matrix by Gauss-Jordan elimination on the augmented matrix [A | I] and
        /// returns null when some column has no usable pivot. For A = [[2, 0], [0, 4]], the
        /// augmented rows are [2, 0, 1, 0] and [0, 4, 0, 1]. Pivoting divides them by 2 and 4,
        /// which gives [1, 0, 0.5, 0] and [0, 1, 0, 0.25], and the right half [[0.5, 0], [0, 0.25]]
        /// is returned.
        /// </summary>
        public Matrix Invert()
        {
            int rows = this.Rows;
            int cols = this.Columns;

            if (rows != cols)
            {
                throw new InvalidOperationException("Matrix must be square in order to invert.");
            }

            Matrix Result = new Matrix(this);

            // separatorCol marks where the identity block begins. Later it also gives the original
            // column count to shrink back to.
            int separatorCol = cols;

            // Extend matrix to contain 'inverted' data

            Result.SetSize(rows, (cols) * 2);

            // cols now holds the doubled width, so the loop below fills only the new right-hand
            // block.
            cols = Result.Columns;

            for (int row = 0; row < rows; row++)
            {
                for (int col = separatorCol; col < cols; col++)
                {
                    // Puts 1 on the diagonal of the right-hand block and 0 elsewhere, which forms
                    // the identity beside the copied input.
                    if ((col - separatorCol) == row)
                    {
                        Result[row, col] = 1;
                    }
                    else
                    {
                        Result[row, col] = 0;
                    }
                }
            }

            // pivot
            for (int index = 0; index < rows; index++)
            {
                // Each step leaves a 1 at (index, index) and zeros elsewhere in that column. When
                // no row from index down has an entry above NEAR_ZERO, the matrix is treated as
                // singular and null is returned.
                if (!Result.PivotColumn(index, index))
                {
                    return null;
                }
            }

            // extract extended data
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < separatorCol; col++)
                {
                    // Once the left half has become the identity, the right half holds the
                    // inverse. It is shifted into the left columns so that SetSize can drop the
                    // right half.
                    Result.data[row, col] = Result.data[row, col + separatorCol];
                }
            }

            // restore to standard size
            Result.SetSize(rows, separatorCol);

            return Result;
        }

        /// <summary>
        /// Computes the determinant of a square matrix of size 1, 2 or 3 by explicit formulas and
        /// throws for larger matrices.
        /// </summary>
        public double Det()
        {
            int rows = this.Rows;
            int cols = this.Columns;

            if (rows != cols)
            {
                throw new InvalidOperationException("Matrix must be sequare for Det");
            }

            if (rows > 3)
            {
                throw new InvalidOperationException("Matrix must be 3x3 or less for Det");
            }

            double det = 0.0;

            if (rows == 2)
            {
                // For [[1, 2], [3, 4]] this gives 1*4 - 2*3 = -2.
                det = data[0, 0] * data[1, 1] - data[0, 1] * data[1, 0];
            }
            else if (rows == 3)
            {
                // This is the rule of Sarrus: the three products along the down-right diagonals
                // are added and the three along the down-left diagonals are subtracted.
                det += data[0, 0] * data[1, 1] * data[2, 2];
                det += data[0, 1] * data[1, 2] * data[2, 0];
                det += data[0, 2] * data[1, 0] * data[2, 1];

                det -= data[0, 0] * data[1, 2] * data[2, 1];
                det -= data[0, 1] * data[1, 0] * data[2, 2];
                det -= data[0, 2] * data[1, 1] * data[2, 0];
            }
            else
            {
                // A 1x1 matrix's determinant is its single element.
                det = data[0, 0];
            }

            return det;
        }

        /// <summary>
        /// Returns the square root of the sum of squared elements, the Frobenius norm. For the 1x2
        /// matrix [3, 4] that is sqrt(9 + 16) = 5.
        /// </summary>
        public double Norm()
        {
            double ret = 0.0;

            int rows = this.Rows;
            int cols = this.Columns;

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    ret += data[row, col] * data[row, col];
                }
            }

            return Math.Sqrt(ret);
        }

        /// <summary>
        /// Returns the largest absolute element-wise difference from right, which is 0 when the
        /// matrices match exactly. Comparing [1, 5] with [1.5, 3] gives differences 0.5 and 2, so
        /// the result is 2.
        /// </summary>
        public double MaxAbsDiff(Matrix right)
        {
            Matrix left = this;

            if (left.Rows != right.Rows || left.Columns != right.Columns)
            {
                throw new InvalidOperationException("MaxAbsDiff - Matrices must be the same shape.");
            }

            double result = 0;
            for (int row = 0; row < left.Rows; row++)
            {
                for (int col = 0; col < left.Columns; col++)
                {
                    double curdiff = Math.Abs(left.data[row, col] - right.data[row, col]);
                    if (curdiff > result)
                    {
                        result = curdiff;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces the backing array with one of the new size and keeps the overlapping top-left
        /// block; cells outside it start at zero. Invert uses this both to widen a copy with room
        /// for the identity block and to cut it back.
        /// </summary>
        private void SetSize(int rows, int columns)
        {
            double[,] newdata = new double[rows, columns];

            int minRows = Math.Min(rows, this.Rows);
            int minCols = Math.Min(columns, this.Columns);

            for (int row = 0; row < minRows; row++)
            {
                for (int col = 0; col < minCols; col++)
                {
                    newdata[row, col] = this.data[row, col];
                }
            }

            this.data = newdata;
        }

        /// <summary>
        /// Performs one Gauss-Jordan step on column col. It finds a pivot at or below row, moves
        /// that row to row, scales it so the pivot becomes 1, and adds multiples of it to clear col
        /// in every other row. It returns false without changing anything if no candidate is found.
        /// </summary>
        private bool PivotColumn(int row, int col)
        {
            int rows = this.Rows;
            int cols = this.Columns;

            // Stays true until a candidate row is found, so a true value after the search means no
            // pivot exists.
            bool found = true;

            for (int currow = row; currow < rows; currow++)
            {
                // The first row whose entry exceeds NEAR_ZERO in magnitude is taken, not the
                // largest one.
                if (Math.Abs(data[currow, col]) > NEAR_ZERO)
                {
                    if (currow != row)
                    {
                        // swap rows
                        for (int curcol = 0; curcol < cols; curcol++)
                        {
                            // Whole rows are swapped, including the augmented columns, so the
                            // right-hand block undergoes the same row operations.
                            double temp = data[currow, curcol];
                            data[currow, curcol] = data[row, curcol];
                            data[row, curcol] = temp;
                        }
                    }

                    found = false;

                    break;
                }
            }

            if (found)
            {
                return false;
            }

            // After any swap the pivot sits at (row, col), and its magnitude is known to exceed
            // NEAR_ZERO.
            double pivot = data[row, col];

            for (int curcol = 0; curcol < cols; curcol++)
            {
                data[row, curcol] /= pivot;
            }

            for (int currow = 0; currow < rows; currow++)
            {
                if (currow != row)
                {
                    // rowpivot is the multiple of the normalised pivot row to remove. For an entry
                    // of 3 in this column, the pivot row times -3 is added, which leaves 0 there.
                    double rowpivot = data[currow, col];

                    // Don't zero out already zeroed out rows
                    if (!(Math.Abs(rowpivot) < NEAR_ZERO))
                    {
                        rowpivot *= -1.0;

                        for (int curcol = 0; curcol < cols; curcol++)
                        {
                            double curpivot = data[row, curcol];
                            data[currow, curcol] += curpivot * rowpivot;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Entries with a magnitude at or below this threshold count as zero, both when looking for
        /// a pivot and when skipping rows that need no elimination.
        /// </summary>
        private const double NEAR_ZERO = 0.000000000000000000000000000001;

        /// <summary>
        /// Backing store indexed [row, column]; its two dimensions define Rows and Columns.
        /// </summary>
        private double[,] data;
    }
}
