// Stand-in for DotNumerics.LinearAlgebra.ComplexMatrix (DotNumerics library): a dense
// complex matrix as the eigen solver hands it back, only the members this project calls; the work
// is done by MathNet.Numerics.
using System.Numerics;
using MathNet.Numerics.LinearAlgebra;

namespace DotNumerics.LinearAlgebra
{
    public class ComplexMatrix
    {
        internal Matrix<Complex> M;

        internal ComplexMatrix(Matrix<Complex> m)
        {
            M = m;
        }

        public ComplexMatrix(int rows, int columns)
        {
            M = Matrix<Complex>.Build.Dense(rows, columns);
        }

        public Complex this[int row, int column]
        {
            get { return M[row, column]; }
            set { M[row, column] = value; }
        }
    }
}
