// Stand-in for DotNumerics.LinearAlgebra.LinearEquations (DotNumerics library):
// solves A X = B for a square A, only the members this project calls; the work is done by
// MathNet.Numerics (LU decomposition with partial pivoting, as the library's own solver).
namespace DotNumerics.LinearAlgebra
{
    public class LinearEquations
    {
        public Matrix Solve(Matrix A, Matrix B)
        {
            return new Matrix(A.M.LU().Solve(B.M));
        }
    }
}
