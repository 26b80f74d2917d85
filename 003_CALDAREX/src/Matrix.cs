/*
 * Holds a rectangular array of doubles and provides element access, element-wise sums and
 * differences, matrix and scalar products, transposition, exact equality, norms and determinants
 * up to 3x3. Operators and Transpose return new matrices built from copies and leave their
 * operands unchanged. Invert runs Gauss-Jordan elimination on a copy widened with an identity
 * block. It relies on SetSize to grow and trim the storage and on PivotColumn to clear one column
 * per step.
 */
using System;

namespace CALDAREX {

// matrix class
public class Matrix
{
	/// <summary>
	/// Values whose magnitude is at most this count as zero, both when PivotColumn picks a pivot
	/// and when it skips elimination for a row.
	/// </summary>
	private const double NEAR_ZERO = 1e-30;
  
	public Matrix (int rows, int columns) {
		data = new double [rows, columns];
	}

	/// <summary>
	/// Deep copy: a new array of the same shape is filled entry by entry, so later changes to
	/// either matrix leave the other untouched.
	/// </summary>
	public Matrix (Matrix src) {	
		data = new double [src.Rows, src.Columns];
		int rowCount = Rows;
		int colCount = Columns;
		for (int r = 0; r < rowCount; r++)
			for (int c = 0; c < colCount; c++)
				data [r, c] = src.data [r, c];
	}
  
	public Matrix (double [,] src) {
		data = new double [src.GetLength (0), src.GetLength (1)];
		int rowCount = Rows;
		int colCount = Columns;
		for (int r = 0; r < rowCount; r++)
			for (int c = 0; c < colCount; c++)
				data [r, c] = src [r, c];
	}

	public void Fill (double val)
	{
		int rowCount = Rows;
		int colCount = Columns;
		for (int r = 0; r < rowCount; r++)
			for (int c = 0; c < colCount; c++)
				data [r, c] = val;
	}

	public int Rows {
	  get {
	    return data.GetLength (0);
	  }
	}
  
	public int Columns {
	  get {
	    return data.GetLength (1);
	  }
	}

	public double this [int row, int col] {
		get {
			return data [row, col];
		}

		set {
			data [row, col] = value;
		}
	}
  
	/// <summary>
	/// Returns the backing array itself, not a copy, so writes through it change this matrix.
	/// </summary>
	public double [,] Data {
		get {
			return data;
		}
	}

	public static Matrix operator + (Matrix left, Matrix right) {
		if (left.Rows != right.Rows || left.Columns != right.Columns) {
			throw new InvalidOperationException ("(+) Matrices must be the same size.");
		}
		Matrix ret = new Matrix (left);
		int rows = ret.Rows, cols = ret.Columns;
		for (int r = 0; r < rows; r++) {
			for (int c = 0; c < cols; c++) {
				ret [r, c] = ret [r, c] + right [r, c];
			}
		}
		return ret;
	}

	public static Matrix operator + (Matrix left, double right) {
		int rows = left.Rows, cols = left.Columns;
		Matrix ret = new Matrix (left);
		for (int r = 0; r < rows; r++) {
			for (int c = 0; c < cols; c++) {
				ret [r, c] = ret [r, c] + right;
			}
		}
		return ret;
	}

	public static Matrix operator - (Matrix left, Matrix right) {
		if (left.Rows != right.Rows || left.Columns != right.Columns) {
			throw new InvalidOperationException ("(-) Matrices must be the same size.");
		}
		Matrix ret = new Matrix (left);
		int rows = ret.Rows, cols = ret.Columns;
		for (int r = 0; r < rows; r++) {
			for (int c = 0; c < cols; c++) {
				ret [r, c] = ret [r, c] - right [r, c];
			}
		}
		return ret;
	}

	public static Matrix operator - (Matrix left, double right) {
		int rows = left.Rows, cols = left.Columns;
		Matrix ret = new Matrix (left);
		for (int r = 0; r < rows; r++) {
			for (int c = 0; c < cols; c++) {
				ret [r, c] = ret [r, c] - right;
			}
		}
		return ret;
	}

	public static Matrix operator * (Matrix left, Matrix right) {
		
		// The result has left.Rows rows and right.Columns columns, and each entry sums
		// left.Columns products; a 2x3 times 3x4 product is 2x4 with three terms per entry.
		Matrix ret = new Matrix (left.Rows, right.Columns);
		
		for (int r = 0; r < ret.Rows; r++) {
			for (int c = 0; c < ret.Columns; c++) {
				double sum = 0;
				for (int n = 0; n < left.Columns; n++) {
					sum += left.data [r, n] * right.data [n, c];
				}
				ret [r, c] = sum;
			}
		}
		
		return ret;
	}

	public static Matrix operator * (Matrix left, double right) {
		Matrix ret = new Matrix (left);
		for (int r = 0; r < ret.Rows; r++) {
			for (int c = 0; c < ret.Columns; c++) {
				ret [r, c] = ret [r, c] * right;
			}
		}
		return ret;
	}

	public static bool operator == (Matrix left, Matrix right) {
		if (ReferenceEquals (left, right)) {
			return true;
		}
		// Casting to object makes these null tests plain reference comparisons rather than
		// recursive calls to this operator; two nulls were already accepted by ReferenceEquals.
		if ((object)left == null || (object)right == null) {
			return false;
		}
		if (left.Rows != right.Rows || left.Columns != right.Columns) {
			return false;
		}
		
		for (int r = 0; r < left.Rows; r++) {
			for (int c = 0; c < left.Columns; c++) {
				if (left.data [r, c] != right.data [r, c]) {
					return false;
				}
			}
		}
		
		return true;
	}

	public static bool operator != (Matrix left, Matrix right) {
		return !(left == right);
	}

	public override bool Equals (object o) {
		Matrix m = o as Matrix;
		if (m == (Matrix)null) {
			return false;
		}
		return this == m;
	}

	public override int GetHashCode () {
		return data.GetHashCode ();
	}

	public Matrix Transpose () {
		int rows = Rows;
		int cols = Columns;
		Matrix ret = new Matrix (cols, rows);
		for (int r = 0; r < rows; r++) {
			for (int c = 0; c < cols; c++) {
				ret.data [c, r] = data [r, c];
			}
		}
		return ret;
	}

/// <summary>
/// This function returns null if the matrix could not be inverted (singular matrix).
/// </summary>
	public Matrix Invert () {
		
		int rows = Rows, cols = Columns;
		
		if (rows != cols) {
			throw new InvalidOperationException ("Matrix must be square in order to invert.");
		}
		
		Matrix ret = new Matrix (this);
		int dim = cols;
		// Widening keeps the original entries in the left half and zero-fills the new right half,
		// which the loop below turns into the identity: a 2x2 becomes rows [a b 1 0] and [c d 0
		// 1].
		ret.SetSize (rows, cols * 2);
		cols = ret.Columns;
		
		for (int r = 0; r < rows; r++) {
			for (int c = dim; c < cols; c++) {
				if (c - dim == r) {
					ret [r, c] = 1; //identity
				}
				else {
					ret [r, c] = 0;
				}
			}
		}
		
		// Each pass turns column d into a unit column with its 1 on the diagonal. When all passes
		// finish, the left half is the identity and the right half holds the inverse.
		for (int d = 0; d < rows; d++) {
			if (!ret.PivotColumn (d, d)) {
				return null;
			}
		}
	
		// The inverse is moved into the left half so that the final SetSize can drop the right
		// half by trimming columns.
		for (int r = 0; r < rows; r++) {
			for (int c = 0; c < dim; c++) {
				ret.data [r, c] = ret.data [r, c + dim];
			}
		}
		
		ret.SetSize (rows, dim);
		return ret;
	}

/// <summary>
/// This function calculates the determinant of a matrix of size 3x3 or less.
/// </summary>
	public double Det () {
		int rows = Rows;
		int cols = Columns;
		
		if (rows != cols) {
			throw new InvalidOperationException ("Matrix must be sequare for Det");
		}
		
		if (rows > 3) {
			throw new InvalidOperationException ("Matrix must be 3x3 or less for Det");
		}
		
		double det = 0;
		
		if (rows == 2) {
			det = data [0, 0] * data [1, 1] - data [0, 1] * data [1, 0];
		}
		
		else if (rows == 3) {
			// Rule of Sarrus: the three down-right diagonal products are added and the three
			// down-left diagonal products are subtracted.
			det += data [0, 0] * data [1, 1] * data [2, 2];
			det += data [0, 1] * data [1, 2] * data [2, 0];
			det += data [0, 2] * data [1, 0] * data [2, 1];
			det -= data [0, 0] * data [1, 2] * data [2, 1];
			det -= data [0, 1] * data [1, 0] * data [2, 2];
			det -= data [0, 2] * data [1, 1] * data [2, 0];
		}
		
		else {
			// The remaining case is a 1x1 matrix, whose determinant is its only entry.
			det = data [0, 0];
		}
		
		return det;
	}

/// <summary> 
/// This function calculates the Euclidian norm of the matrix.
/// </summary>
	public double Norm () {
		double sum = 0;
		int rows = Rows, cols = Columns;
		
		for (int r = 0; r < rows; r++) {
			for (int c = 0; c < cols; c++) {
				// Sum of squares of every entry, so [[3, 4]] gives sqrt(25) = 5.
				sum += data [r, c] * data [r, c];
			}
		}
		return Math.Sqrt (sum);
	}
  
	public double MaxAbsDiff (Matrix right) {
		
		Matrix left = this;
		
		if (left.Rows != right.Rows || left.Columns != right.Columns) {
			throw new InvalidOperationException ("MaxAbsDiff - Matrices must be the same shape.");
		}
		
		double maxDiff = 0;
		double diff;
		for (int r = 0; r < left.Rows; r++) {
			for (int c = 0; c < left.Columns; c++) {
				diff = Math.Abs (left.data [r, c] - right.data [r, c]);
				if (diff > maxDiff) {
					maxDiff = diff;
				}
			}
		}
		
		return maxDiff;
	}
  
	/// <summary>
	/// Copies the overlapping top-left block into a new zero-filled array, so growing pads with
	/// zeros and shrinking drops trailing rows or columns.
	/// </summary>
	private void SetSize (int rows, int columns) {
	    double [,] newData = new double [rows, columns];
		int minRow = Math.Min (rows, Rows);
		int minCol = Math.Min (columns, Columns);
		
		for (int r = 0; r < minRow; r++) {
			for (int c = 0; c < minCol; c++) {
				newData [r, c] = data [r, c];
			}
		}
		
		data = newData;
	}

	/// <summary>
	/// Performs one Gauss-Jordan step on column col, using row as the pivot row. It returns false,
	/// leaving the matrix partly reduced, when no entry from row downward exceeds NEAR_ZERO.
	/// </summary>
	private bool PivotColumn (int row, int col) {      
		int rows = Rows, cols = Columns;
		bool allZeros = true;
		int r;
		for (r = row; r < rows; r++) {
			// The first row at or below row with a nonzero entry becomes the pivot row and is
			// swapped into place across all columns, including the augmented half.
			if (Math.Abs (data [r, col]) > NEAR_ZERO) {
				if (r != row) {
					// swap rows row and r
					for (int i = 0; i < cols; i++) {
						double temp = data [r, i];
						data [r, i] = data [row, i];
						data [row, i] = temp;
					}
				}
				allZeros = false;
				break;
			}
		}
		if (allZeros == true) {
			return false; // matrix can't be inverted
		}
		
		double pivot = data [row, col];
		
		for (int c = 0; c < cols; c++) {
			// divide entire row by the pivot
			data [row, c] = data [row, c] / pivot;
		}
		
		for (r = 0; r < rows; r++) {
			// subtract this row from all other rows to giva all zeros in the pivot column
			if (r != row) {
				double top = data [r, col];
				// Rows already zero in the pivot column are skipped, because adding a zero
				// multiple of the pivot row changes nothing.
				if (Math.Abs (top) < NEAR_ZERO) {  // top is zero check
					continue;
				}
				// The pivot row now has 1 in column col, so adding it times -top leaves 0 there;
				// with top = 3, three times the pivot row is subtracted.
				double mul = top * -1;
				for (int c = 0; c < cols; c++) {
					data [r, c] = data [r, c] + (data [row, c] * mul);
				}
			}
		}
		
		return true;
	}
  
	private double [,] data;
}
}
