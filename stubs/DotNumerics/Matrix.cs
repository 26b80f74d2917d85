// Stand-in for DotNumerics.LinearAlgebra.Matrix (DotNumerics library):
// a dense real matrix, only the members this project calls; the work is done by MathNet.Numerics.
using System;
using MathNet.Numerics.LinearAlgebra;

namespace DotNumerics.LinearAlgebra
{
    public class Matrix
    {
        internal Matrix<double> M;

        internal Matrix(Matrix<double> m)
        {
            M = m;
        }

        public Matrix(int rows, int columns)
        {
            M = Matrix<double>.Build.Dense(rows, columns);
        }

        public Matrix(double[,] data)
        {
            M = Matrix<double>.Build.DenseOfArray(data);
        }

        public double this[int row, int column]
        {
            get { return M[row, column]; }
            set { M[row, column] = value; }
        }

        public int RowCount
        {
            get { return M.RowCount; }
        }

        public double Trace
        {
            get { return M.Trace(); }
        }

        public Matrix Transpose()
        {
            return new Matrix(M.Transpose());
        }

        public Matrix Inverse()
        {
            return new Matrix(M.Inverse());
        }

        public double Determinant()
        {
            return M.Determinant();
        }

        public double[] GetColumnArray(int column)
        {
            return M.Column(column).ToArray();
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return new Matrix(a.M * b.M);
        }

        public static Matrix operator *(double s, Matrix a)
        {
            return new Matrix(s * a.M);
        }

        public static Matrix operator *(Matrix a, double s)
        {
            return new Matrix(a.M * s);
        }

        public static Matrix operator +(Matrix a, Matrix b)
        {
            return new Matrix(a.M + b.M);
        }
    }
}
