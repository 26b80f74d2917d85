using System;

namespace CALDAREX
{
    /// <summary>
    /// Simple matrix class supporting some elementary linear algebra.
    /// </summary>
    public class Matrix
    {
        /// <summary>
        /// Pivot magnitudes at or below this are treated as zero, so a column whose remaining
        /// entries are all this small makes the inversion fail.
        /// </summary>
        private const double NEAR_ZERO = 1e-30;
        private double[,] data;

        /// <summary>
        /// Constructs a matrix of the provided dimensions.
        /// </summary>
        public Matrix(int rows, int columns)
        {           
            data = new double[rows, columns];
        }
        
        /// <summary>
        /// Construct a matrix that is a deep copy of another matrix.
        /// </summary>
        public Matrix(Matrix src)
        {
            data = new double[src.Rows, src.Columns];
            int rows = this.Rows;
            int columns = this.Columns;
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    data[row, col] = src.data[row, col];
                }
            }
        }
        
        /// <summary>
        /// Construct a matrix that is a deep copy of a 2d array
        /// </summary>
        public Matrix(double[,] src)
        {
            data = new double[src.GetLength(0), src.GetLength(1)];
            int rows = this.Rows;
            int columns = this.Columns;
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    data[row, col] = src[row, col];
                }
            }
        }

        /// <summary>
        /// Fill the matrix with a value
        /// </summary>
        /// <param name="val"></param>
        public void Fill(double val)
        {
            int rows = this.Rows;
            int columns = this.Columns;
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    data[row, col] = val;
                }
            }
        }

        /// <summary>
        /// Row and column counts always come from the backing array, so they stay correct after the
        /// private resize swaps it.
        /// </summary>
        public int Rows
        {
            get { return data.GetLength(0); }
        }
        public int Columns
        {
            get { return data.GetLength(1); }
        }

        public double this[int row, int col]
        {
            get { return data[row, col]; }
            set { data[row, col] = value; }
        }
        /// <summary>
        /// Returns the live backing array, not a copy, so writes through it change this matrix.
        /// </summary>
        public double[,] Data
        {
            get { return data; }
        }

        public static Matrix operator +(Matrix left, Matrix right)
        {
            if (left.Rows != right.Rows || left.Columns != right.Columns)
            {
                throw new InvalidOperationException("(+) Matrices must be the same size.");
            }
            Matrix result = new Matrix(left);
            int rows = result.Rows;
            int columns = result.Columns;
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    result[row, col] = result[row, col] + right[row, col];
                }
            }
            return result;
        }
        public static Matrix operator +(Matrix left, double right)
        {
            int rows = left.Rows;
            int columns = left.Columns;
            Matrix result = new Matrix(left);
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    result[row, col] = result[row, col] + right;
                }
            }
            return result;
        }

        public static Matrix operator -(Matrix left, Matrix right)
        {
            if (left.Rows != right.Rows || left.Columns != right.Columns)
            {
                throw new InvalidOperationException("(-) Matrices must be the same size.");
            }
            Matrix result = new Matrix(left);
            int rows = result.Rows;
            int columns = result.Columns;
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    result[row, col] = result[row, col] - right[row, col];
                }
            }
            return result;
        }

        public static Matrix operator -(Matrix left, double right)
        {
            int rows = left.Rows;
            int columns = left.Columns;
            Matrix result = new Matrix(left);
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    result[row, col] = result[row, col] - right;
                }
            }
            return result;
        }

        /// <summary>
        /// Inner dimensions are not checked: if left.Columns exceeds right.Rows the indexing
        /// throws, and if it is smaller the extra rows of right are silently ignored.
        /// </summary>
        public static Matrix operator *(Matrix left, Matrix right)
        {
            Matrix result = new Matrix(left.Rows, right.Columns);
            for (int row = 0; row < result.Rows; row++)
            {
                for (int col = 0; col < result.Columns; col++)
                {
                    double sum = 0.0;
                    for (int i = 0; i < left.Columns; i++)
                    {
                        sum += left.data[row, i] * right.data[i, col];
                    }
                    result[row, col] = sum;
                }
            }
            return result;
        }

        public static Matrix operator *(Matrix left, double right)
        {
            Matrix result = new Matrix(left);
            for (int row = 0; row < result.Rows; row++)
            {
                for (int col = 0; col < result.Columns; col++)
                {
                    result[row, col] = result[row, col] * right;
                }
            }
            return result;
        }

        /// <summary>
        /// Compares element by element with exact floating point equality, so values that differ
        /// only by rounding are unequal. A null operand throws rather than comparing.
        /// </summary>
        public static bool operator ==(Matrix left, Matrix right)
        {
            if (left.Rows != right.Rows || left.Columns != right.Columns)
            {
                // Not the same shapes
                return false;
            }

            for (int row = 0; row < left.Rows; row++)
            {
                for (int col = 0; col < left.Columns; col++)
                {
                    if (left.data[row, col] != right.data[row, col])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public static bool operator !=(Matrix left, Matrix right)
        {
            return !(left == right);
        }

        public override bool Equals(object o)
        {
            Matrix right = o as Matrix;
            if ((object)right == null)
            {
                return false;
            }
            return this == right;
        }

        /// <summary>
        /// Hashes the array reference, not the contents.
        /// </summary>
        public override int GetHashCode()
        {
            return this.data.GetHashCode();
        }

        public Matrix Transpose()
        {
            int rows = this.Rows;
            int cols = this.Columns;
            Matrix result = new Matrix(cols, rows);
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    result.data[col, row] = this.data[row, col];
                }
            }
            return result;
        }

        /// <summary>
        /// Algorithm from Numerical Recipes
        /// </summary>
        public Matrix Invert()
        {
            int rows = this.Rows;
            int columns = this.Columns;

            // This matrix must be square
            if (rows != columns)
            {
                throw new InvalidOperationException("Matrix must be square in order to invert.");
            }

            Matrix result = new Matrix(this);
            int array_columns = columns;
            // Doubles the width in place; the original values stay in the left half and the right
            // half starts at zero before the identity is written into it.
            result.SetSize(rows, columns * 2);

            columns = result.Columns;
            for (int row = 0; row < rows; row++)
            {
                for (int col = array_columns; col < columns; col++)
                {
                    if (col - array_columns == row)
                    {
                        result[row, col] = 1.0;
                    }
                    else
                    {
                        result[row, col] = 0.0;
                    }
                }
            }

            // Pivoting column k onto row k in order leaves the left half as the identity once
            // every column has been pivoted.
            for (int col = 0; col < rows; col++)
            {
                if (!result.PivotColumn(col, col))
                {
                    return null;
                }
            }
            // Moves the right half, which now holds the inverse, into the left half so the shrink
            // that follows keeps it.
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < array_columns; col++)
                {
                    result.data[row, col] = result.data[row, col + array_columns];
                }
            }
            result.SetSize(rows, array_columns);
            return result;
        }
        
        /// <summary>
        /// Computes the determinant for up to 3x3 matrices
        /// </summary>
        public double Det()
        {
            int rows = this.Rows;
            int columns = this.Columns;
            if (rows != columns)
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
                det = this.data[0, 0] * this.data[1, 1] - this.data[0, 1] * this.data[1, 0];
            }
            else if (rows == 3)
            {
                det += this.data[0, 0] * this.data[1, 1] * this.data[2, 2];
                det += this.data[0, 1] * this.data[1, 2] * this.data[2, 0];
                det += this.data[0, 2] * this.data[1, 0] * this.data[2, 1];
                det -= this.data[0, 0] * this.data[1, 2] * this.data[2, 1];
                det -= this.data[0, 1] * this.data[1, 0] * this.data[2, 2];
                det -= this.data[0, 2] * this.data[1, 1] * this.data[2, 0];
            }
            else
            {
                det = this.data[0, 0];
            }

            return det;
        }

        /// <summary>
        /// Computes the Euclidean norm i.e. the square root of the sum of the squares of the elements.
        /// </summary>
        /// <returns></returns>
        public double Norm()
        {
            double sumOfSquares = 0.0;
            int rows = this.Rows;
            int cols = this.Columns;
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    sumOfSquares = sumOfSquares + this.data[row, col] * this.data[row, col];
                }
            }
            return Math.Sqrt(sumOfSquares);
        }

        /// <summary>
        /// Computes the largest absolute difference between two matrices of the same size.
        /// </summary>
        public double MaxAbsDiff(Matrix right)
        {
            Matrix left = this;
            if (left.Rows != right.Rows || left.Columns != right.Columns)
            {
                throw new InvalidOperationException("MaxAbsDiff - Matrices must be the same shape.");
            }

            // Starts at zero, so two empty matrices give zero.
            double absMax = 0.0;
            for (int row = 0; row < left.Rows; row++)
            {
                for(int col = 0; col < left.Columns; col++)
                {
                    double abs = Math.Abs(left.data[row, col] - right.data[row, col]);
                    if (abs > absMax)
                    {
                        absMax = abs;
                    }
                }
            }
            return absMax;
        }

        /// <summary>
        /// Resize the matrix, while preserving existing data if any (non destructive resize).
        /// </summary>
        private void SetSize(int rows, int columns)
        {
            double[,] newData = new double[rows, columns];
            int cr = Math.Min(rows, this.Rows);
            int cc = Math.Min(columns, this.Columns);
            for (int row = 0; row < cr; row++)
            {
                for (int col = 0; col < cc; col++)
                {
                    newData[row, col] = this.data[row, col];
                }
            }
            this.data = newData;
        }

        /// <summary>
        /// Scale many of a row so the column element is 1 then add multiples of that row to all other rows so the column element is zero 
        /// for all other rows. This can be done to reduce the matrix into reduced row echolon form and then you can find the 
        /// inverse of your matrix
        /// </summary>
        /// <param name="row">The row to use for pivoting onto</param>
        /// <param name="col">The column to be reduced to have all zeros or one 1. Which ever comes first going down the rows.</param>
        private bool PivotColumn(int row, int col)
        {
            int rows = this.Rows;
            int cols = this.Columns;
            bool isRowZero = true;
            int r;

            // 1) make sure diagonal element is non zero by pivoting with a lower row  if need be
            for (r = row; r < rows; r++)
            {
                if (Math.Abs(this.data[r, col]) > NEAR_ZERO)
                {
                    if (r != row)
                    {
                        // Swap
                        for (int col2 = 0; col2 < cols; col2++)
                        {
                            double temp = this.data[r, col2];
                            this.data[r, col2] = this.data[row, col2];
                            this.data[row, col2] = temp;
                        }
                    }
                    isRowZero = false;
                    break;
                }
            }

            if (isRowZero)
            {
                return false;
            }

            // 2) now the diagonal element is gutarenteed to be non-zero
            // convert it to 1 by dividing the row by the diagonal element. Lets call this D and it is non-zero
            double diag = this.data[row, col];
            for (int col2 = 0; col2 < cols; col2++)
            {
                this.data[row, col2] /= diag;
            }

            // 3) Scale rows so that the other elements in this column will be zero when the diagonal element is added to them
            for (int row2 = 0; row2 < rows; row2++)
            {
                if (row2 != row)
                {
                    // Lets call this row R. We want to scale it so that the column entry will be zero when D is added.
                    // We (possibly negate) divide it by this value and the the factor we use to do so we will call S.
                    double entry = this.data[row2, col];
                    if (Math.Abs(entry) < NEAR_ZERO)
                    {
                        continue;
                    }
                    // The pivot row has already been scaled to 1 in col, so adding minus entry
                    // times that row makes this row's col entry zero.
                    double scaleFactorS = entry * -1.0;

                    // now add all elements in row R to row D
                    for (int col2 = 0; col2 < cols; col2++)
                    {
                        double rowTmp = this.data[row, col2];
                        this.data[row2, col2] += rowTmp * scaleFactorS;
                    }
                }
                // when this is done the values in the column for all rows other than diagonal element row will be 0,
                // the diagonal element will be 1 and we will have a column in the second part of the
                // array that we can get back to make the inverse matrix
            }
            return true;
        }
    }
}
