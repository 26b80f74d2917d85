// Stand-in for DotNumerics.LinearAlgebra.SingularValueDecomposition (DotNumerics library):
// A = U * S * VT with the singular values in descending order, only the
// members this project calls; the work is done by MathNet.Numerics.
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace DotNumerics.LinearAlgebra
{
    public class SingularValueDecomposition
    {
        public void ComputeSVD(Matrix A, out Vector S)
        {
            S = new Vector(VectorType.Column, A.M.Svd(false).S);
        }

        public void ComputeSVD(Matrix A, out Matrix S, out Matrix U, out Matrix VT)
        {
            Svd<double> svd = A.M.Svd(true);
            S = new Matrix(svd.W);
            U = new Matrix(svd.U);
            VT = new Matrix(svd.VT);
        }
    }
}
