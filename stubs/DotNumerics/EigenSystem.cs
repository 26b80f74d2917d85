// Stand-in for DotNumerics.LinearAlgebra.EigenSystem (DotNumerics library):
// eigenvalues and right eigenvectors of a general real square matrix, only the members this
// project calls; the work is done by MathNet.Numerics. As in the library, the matrix is treated as
// general (not assumed symmetric), the eigenvalues come back as an n x 1 complex column and the
// eigenvectors as the columns of an n x n complex matrix, each scaled to unit length with its
// largest component real.
using System.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace DotNumerics.LinearAlgebra
{
    public class EigenSystem
    {
        public ComplexMatrix GetEigenvalues(Matrix A)
        {
            ComplexMatrix eigenVectors;
            return GetEigenvalues(A, out eigenVectors);
        }

        public ComplexMatrix GetEigenvalues(Matrix A, out ComplexMatrix EigenVectors)
        {
            Evd<double> evd = A.M.Evd(Symmetricity.Asymmetric);
            int n = evd.EigenValues.Count;
            var values = Matrix<Complex>.Build.Dense(n, 1);
            var vectors = Matrix<Complex>.Build.Dense(n, n);
            Matrix<double> v = evd.EigenVectors;
            for (int j = 0; j < n; j++)
            {
                values[j, 0] = evd.EigenValues[j];
                // A complex pair lambda, conj(lambda) is held as real part and imaginary part in
                // two neighbouring columns.
                if (evd.EigenValues[j].Imaginary > 0 && j + 1 < n)
                {
                    values[j + 1, 0] = evd.EigenValues[j + 1];
                    for (int i = 0; i < n; i++)
                    {
                        vectors[i, j] = new Complex(v[i, j], v[i, j + 1]);
                        vectors[i, j + 1] = new Complex(v[i, j], -v[i, j + 1]);
                    }
                    Normalize(vectors, j);
                    Normalize(vectors, j + 1);
                    j++;
                }
                else
                {
                    for (int i = 0; i < n; i++)
                    {
                        vectors[i, j] = v[i, j];
                    }
                    Normalize(vectors, j);
                }
            }
            EigenVectors = new ComplexMatrix(vectors);
            return new ComplexMatrix(values);
        }

        private static void Normalize(Matrix<Complex> vectors, int column)
        {
            Vector<Complex> c = vectors.Column(column);
            double norm = c.L2Norm();
            if (norm == 0)
            {
                return;
            }
            int largest = c.AbsoluteMaximumIndex();
            Complex phase = Complex.Conjugate(c[largest]) / c[largest].Magnitude;
            vectors.SetColumn(column, c * (phase / norm));
        }
    }
}
