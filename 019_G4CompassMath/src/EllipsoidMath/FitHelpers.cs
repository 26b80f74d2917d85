namespace G4CompassMath.EllipsoidMath;

using System;
using System.Linq;
using DotNumerics.LinearAlgebra;

// implementations of the mathmatical functions used to
// fit an ellipsoidal model to a data set

// This library is broken up in three parts.
// 1 - fitting an ellipsoid
// 2 - fitting a plane
// 3 - determining intersection of 
//        a, plane and a line,
//        b, plane and a plane 
//        (not implemented b/c ended up using the SVD plane fit doesn't need it)

// To fit an ellipsoid, a matrix of detector hit points is created. Linear equations are
// used to fit an ellipsoidal model to be least squares regression.

// An ellipsoid F(X) = Q. The quadralatic expansion of the ellipsoid is
// the set of equations F(X) = Q => F(X) - Q = 0
// form Ax^2 + By^2 + Cz^2 + Dxy + Exz + Fyz + Gx + Hy + Iz + J = 0.
// the data points are fit to this equation, the linear regression equations will solve for
// the equations A, B, C, D, E, F, G, H, I, J



public static class FitHelpers
{
	private const int Xcol = 0;
	private const int Ycol = 1;
	private const int Zcol = 2;

	public static EllipseCoefficients ComputeCalCoefs2(ConicEqCoefficients conicCoefs)
	{
			double a = conicCoefs.A;
			double b = conicCoefs.B;
			double c = conicCoefs.C;
			double d = conicCoefs.D;
			double f = conicCoefs.E;
			double g = conicCoefs.F;


			// The full 3x3 conic matrix with the constant g first, and its 2x2 quadratic block
			// below. The ratio of their determinants scales the eigenvalues into squared
			// semi-axes.
			var matA  = new Matrix(new double[,] { { g, d / 2, f / 2 }, { d / 2, a, b / 2 }, { f / 2, b / 2, c } });
			var matA1 = new Matrix(new double[,] { { a, b / 2 }, { b / 2, c } });

			EigenSystem eigSys = new EigenSystem();
			ComplexMatrix eigVals = eigSys.GetEigenvalues(matA1);

			double eigenval_1, eigenval_2;

			// Pair each eigenvalue with an axis: the one nearer a goes with x, so SemiA follows
			// the x-leaning axis and SemiB the other, whatever order the solver returns them in.
			if (Math.Abs(eigVals[0, 0].Real - a) <= Math.Abs(eigVals[0, 0].Real - c))
			{
				eigenval_1 = eigVals[0, 0].Real;
				eigenval_2 = eigVals[1, 0].Real;
			}
			else
			{
				eigenval_1 = eigVals[1, 0].Real;
				eigenval_2 = eigVals[0, 0].Real;
			}

			EllipseCoefficients ecoefs;

			var matAdet = matA.Determinant();
			var matA1det = matA1.Determinant();

			// A negative or zero term under the root gives NaN. A fit that is not an ellipse shows
			// up here as NaN semi-axes.
			ecoefs.SemiA = Math.Sqrt(-matAdet / (matA1det * eigenval_1));
			ecoefs.SemiB = Math.Sqrt(-matAdet / (matA1det * eigenval_2));
			// The centre is where both gradients of the conic vanish. The denominator 4ac - b^2 is
			// positive for an ellipse and zero for a parabola, which gives an infinite or NaN
			// offset.
			ecoefs.OffsetX = ((b * f) - (2 * c * d)) / ((4 * a * c) - (b * b));
			ecoefs.OffsetY = ((b * d) - (2 * a * f)) / ((4 * a * c) - (b * b));
			// With a == c and b != 0 this gives ±pi/4. With a == c and b == 0 it is atan(NaN), so
			// Alpha is NaN for a circle.
			ecoefs.Alpha = Math.Atan(b / (a - c)) / 2;

			 return ecoefs;
	}

	public static EllipsoidCoefficients ExtractEllipsoidCeofs2(EllipsoidEqCoefficients eCoefs)
	{
		// make matrix A
		var A = new Matrix(new double[,] {{eCoefs.A, eCoefs.D, eCoefs.E, eCoefs.G},
			{eCoefs.D, eCoefs.B, eCoefs.F, eCoefs.H},
			{eCoefs.E, eCoefs.F, eCoefs.C, eCoefs.I},
			{eCoefs.G, eCoefs.H, eCoefs.I, -1}
		});

		// make matrix 3x3 A
		var A3 = new Matrix(new double[,] {{eCoefs.A, eCoefs.D, eCoefs.E},
			{eCoefs.D, eCoefs.B, eCoefs.F},
			{eCoefs.E, eCoefs.F, eCoefs.C}
		});
		// The centre satisfies A3 * x0 = -[G,H,I]. Negating A3 lets the solver take [G,H,I]
		// directly.
		A3 *= -1;
		var vec = new Matrix(3,1);
		vec[0,0] = eCoefs.G;
		vec[1,0] = eCoefs.H;
		vec[2,0] = eCoefs.I;

		var LinearSolver = new LinearEquations();
		var x0 = LinearSolver.Solve(A3, vec);

		var T = new Matrix(new double[,] {{1, 0, 0, 0},
											 {0, 1, 0, 0},
											 {0, 0, 1, 0},
											 {0, 0, 0, 1}});
		// The translation goes in the bottom row, not the last column, because the product below
		// is T * A * T^T.
		T[3,0] = x0[0,0];
		T[3,1] = x0[1,0];
		T[3,2] = x0[2,0];

		var Rm = T * A * T.Transpose();

		// Divide by -Rm[3,3] so the centred form reads x^T ARm x = 1. Each eigenvalue is then
		// 1/semi^2, so an eigenvalue of 0.25 gives a semi-axis of 2.
		var ARm = new Matrix(new double[,] {
			{ Rm[0, 0] / -Rm[3, 3], Rm[0, 1] / -Rm[3, 3], Rm[0, 2] / -Rm[3, 3] },
			{ Rm[1, 0] / -Rm[3, 3], Rm[1, 1] / -Rm[3, 3], Rm[1, 2] / -Rm[3, 3] },
			{ Rm[2, 0] / -Rm[3, 3], Rm[2, 1] / -Rm[3, 3], Rm[2, 2] / -Rm[3, 3] }
		});

		var eSys = new EigenSystem();
		ComplexMatrix rotMat = new ComplexMatrix(3, 3);
		var eigVals = eSys.GetEigenvalues(ARm, out rotMat);

		EllipsoidCoefficients ellipsoidCoefs = new EllipsoidCoefficients();
		ellipsoidCoefs.OffsetX = x0[0,0];
		ellipsoidCoefs.OffsetY = x0[1,0];
		ellipsoidCoefs.OffsetZ = x0[2,0];
		// A non-positive eigenvalue gives NaN here. Semi-axes come out in eigenvalue order, not
		// sorted.
		ellipsoidCoefs.SemiA = Math.Sqrt(1/eigVals[0,0].Real);
		ellipsoidCoefs.SemiB = Math.Sqrt(1/eigVals[1,0].Real);
		ellipsoidCoefs.SemiC = Math.Sqrt(1/eigVals[2,0].Real);

		// Eigenvectors are the columns of rotMat. Transposing makes each row of Rot one axis
		// direction.
		ellipsoidCoefs.Rot = new double[3,3] {{rotMat[0,0].Real, rotMat[1,0].Real, rotMat[2,0].Real},
											 {rotMat[0,1].Real, rotMat[1,1].Real, rotMat[2,1].Real},
											 {rotMat[0,2].Real, rotMat[1,2].Real, rotMat[2,2].Real}
		};

		return ellipsoidCoefs;

	}

	public static EllipsoidCoefficients ExtractEllipsoidNoRotCoefs(EllipsoidEqCoefficients eCoefs)
	{
		EllipsoidCoefficients ecoefs = new EllipsoidCoefficients();
		// Completing the square on Ax^2 + 2Gx + ... = 1. For example, A = 1 and G = -2 give x^2 -
		// 4x = 1, which is (x - 2)^2 = 5: offset 2, k = 1 + 4 = 5, semi-axis sqrt(5).
		ecoefs.OffsetX = -eCoefs.G / eCoefs.A;
		ecoefs.OffsetY = -eCoefs.H / eCoefs.B;
		ecoefs.OffsetZ = -eCoefs.I / eCoefs.C;

		double k = 1 + ((eCoefs.G * eCoefs.G / eCoefs.A)
					  + (eCoefs.H * eCoefs.H / eCoefs.B)
					  + (eCoefs.I * eCoefs.I / eCoefs.C));

		ecoefs.SemiA = Math.Sqrt(k / eCoefs.A);
		ecoefs.SemiB = Math.Sqrt(k / eCoefs.B);
		ecoefs.SemiC = Math.Sqrt(k / eCoefs.C);

		// The fit has no cross terms, so the axes are the coordinate axes and Rot is the identity.
		ecoefs.Rot[0, 0] = 1;
		ecoefs.Rot[1, 0] = 0;
		ecoefs.Rot[2, 0] = 0;

		ecoefs.Rot[0, 1] = 0;
		ecoefs.Rot[1, 1] = 1;
		ecoefs.Rot[2, 1] = 0;

		ecoefs.Rot[0, 2] = 0;
		ecoefs.Rot[1, 2] = 0;
		ecoefs.Rot[2, 2] = 1;

		return ecoefs;
	}

	public static Vector PlaneLineIntersectNonWorking(Vector p0, Vector p1, Vector p_co, Vector p_no, double epsilon)
	{
		// ref: https://rosettacode.org/wiki/Find_the_intersection_of_a_line_with_a_plane#Python
		var u = p1 - p0;
		var w = p0 - p_co;
		double D = p_no.DotProduct(u);
		double N = -p_no.DotProduct(w);

		Vector I = new Vector(VectorType.Row, 3);

		// check to see if line is not parrallel to plane
		if ( Math.Abs(D) > epsilon)
		{
			double sI = N / D;
			u *= sI;
			I = p0 + u;
		}
		return I;
	}

	public static ConicEqCoefficients FitEllipse(Matrix points)
	{

		// fitting an ellipse to a set of points using a linearEquations approximation

		ConicEqCoefficients conicCoefs = new ConicEqCoefficients();

		var A = new Matrix(points.RowCount, 3);
		var B = new Matrix(points.RowCount, 3);

		for (int i = 0; i < points.RowCount; i++)
		{
			A[i, 0] = points[i, 0] * points[i, 0];
			A[i, 1] = points[i, 0] * points[i, 1];
			A[i, 2] = points[i, 1] * points[i, 1];

			B[i, 0] = points[i, 0];
			B[i, 1] = points[i, 1];
			B[i, 2] = 1;
		}

		// These are the partitioned scatter blocks of quadratic terms [x^2, xy, y^2] and linear
		// terms [x, y, 1]. S21 expresses the best linear part in terms of the quadratic part, so M
		// is the reduced scatter for the quadratic part alone.
		var A1 = A.Transpose() * A;
		var S11 = A.Transpose() * B;
		var S22 = B.Transpose() * B;
		// S22 must be invertible. Fewer than three points, or all points on a line, make it
		// singular.
		var S21 = -1 * (S22.Inverse() * S11.Transpose());
		var M = A1 + (S11 * S21);

		var MM = new Matrix(M.RowCount, 3);

		for (int i = 0; i < M.RowCount; i++)
		{
			// This multiplies by the inverse of the constraint matrix for 4ac - b^2 = 1, which
			// swaps rows 0 and 2, halves them and negates row 1. M is 3x3, so RowCount is 3.
			MM[0, i] = M[2, i] / 2;
			MM[1, i] = -M[1, i];
			MM[2, i] = M[0, i] / 2;
		}

		var eigSys = new EigenSystem();
		var V1 = new ComplexMatrix(3, 3);

		// If M holds NaN, the eigen solve is skipped. V1 stays zero and every returned coefficient
		// is then zero.
		if (!double.IsNaN(MM.Trace))
		{
			eigSys.GetEigenvalues(MM, out V1);
		}


		var md1 = new Matrix(1, 3);
		var md2 = new Matrix(1, 3);
		var md3 = new Matrix(1, 3);
		for (int i = 0; i < 3; i++)
		{
			md1[0, i] = V1[0, i].Real; //v is a 3x3 vector of v[rows][columns]
			md2[0, i] = V1[1, i].Real;
			md3[0, i] = V1[2, i].Real;
		}

		var con = new Matrix(1,3);
		// Only an eigenvector with 4ac - b^2 > 0 describes an ellipse.
		con[0, 0] = 4 * ((md1[0, 0]) * (md3[0, 0])) - (md2[0, 0]) * (md2[0, 0]); //finding conditions such the linearEquation is postive definite
		con[0, 1] = 4 * ((md1[0, 1]) * (md3[0, 1])) - (md2[0, 1]) * (md2[0, 1]);
		con[0, 2] = 4 * ((md1[0, 2]) * (md3[0, 2])) - (md2[0, 2]) * (md2[0, 2]);

		int k = 0;

		// Columns 1 and 2 are tested first. If neither passes, column 0 is used without being
		// checked.
		if (con[0, 1] > 0)
		{
			k = 1;
		}
		else if (con[0, 2] > 0)
		{
			k = 2;
		}

		var eVec = new Matrix(3, 1);


		for (int i = 0; i < 3; i++)
		{
			eVec[i, 0] = V1[i,k].Real; //v is a 3x3 vector of v[rows][columns]
		}

		// This recovers the linear and constant coefficients that match the chosen quadratic part.
		var eVal = S21 * eVec;

		conicCoefs.A = eVec[0, 0];
		conicCoefs.B = eVec[1, 0];
		conicCoefs.C = eVec[2, 0];
		conicCoefs.D = eVal[0, 0];
		conicCoefs.E = eVal[1, 0];
		conicCoefs.F = eVal[2, 0];

		return conicCoefs;
	}

	public static EllipsoidEqCoefficients FitEllipsoid(Matrix points)
	{

		// Fit an ellispoid using the algebraic equation linearEquation:
		// ax^2 + by^2 + cz^2 + 2dxy + 2exz + 2fyz + 2gx + 2hy + 2Iz = 1
		// Taken from http://mathworld.wolfram.com/Ellipsoid.html
		//
		// [nx3] points is the set of points that the ellipsoid is computed from in the form
		//
		// points = | x0 y0 z0 |
		//          | x1 y1 z1 |
		//          | .. .. .. |
		//          | xn yn zn |
		//
		// Return the parameters [a, b, c, d, e, f, g, h, i] that define the returned ellipsoid
		//

		Matrix A = new Matrix(points.RowCount, 9);
		Matrix B = new Matrix(points.RowCount, 1);

		for (int i = 0; i < points.RowCount; i++)
		{
			// The factors of 2 match the 2dxy and 2gx form, and every row is set equal to 1. At
			// least nine points, not all on one quadric, are needed or A1 is singular.
			A[i, 0] = points[i, 0] * points[i, 0];
			A[i, 1] = points[i, 1] * points[i, 1];
			A[i, 2] = points[i, 2] * points[i, 2];
			A[i, 3] = points[i, 0] * points[i, 1] * 2;
			A[i, 4] = points[i, 0] * points[i, 2] * 2;
			A[i, 5] = points[i, 1] * points[i, 2] * 2;
			A[i, 6] = points[i, 0] * 2;
			A[i, 7] = points[i, 1] * 2;
			A[i, 8] = points[i, 2] * 2;

			B[i, 0] = 1;
		}

		var A1 = A.Transpose() * A;

		var B1 = A.Transpose() * B;

		var LinearSolver = new LinearEquations();
		var coefs = LinearSolver.Solve(A1, B1); //coefs is the vector of variables for the eqaution fit to the points

		var paraEllipsoid = new EllipsoidEqCoefficients();

		paraEllipsoid.A = coefs[0, 0];
		paraEllipsoid.B = coefs[1, 0];
		paraEllipsoid.C = coefs[2, 0];
		paraEllipsoid.D = coefs[3, 0];
		paraEllipsoid.E = coefs[4, 0];
		paraEllipsoid.F = coefs[5, 0];
		paraEllipsoid.G = coefs[6, 0];
		paraEllipsoid.H = coefs[7, 0];
		paraEllipsoid.I = coefs[8, 0];

		return paraEllipsoid;
	}

	public static EllipsoidEqCoefficients FitSphere(Matrix points)
	{
		Matrix A = new Matrix(points.RowCount, 4);
		Matrix B = new Matrix(points.RowCount, 1);

		for (int i = 0; i < points.RowCount; i++)
		{
			// A sphere shares one squared coefficient, so only four unknowns are fitted. At least
			// four points not on one plane are needed.
			A[i, 0] = points[i, 0]*points[i,0] + points[i, 1]*points[i,1] + points[i, 2]*points[i,2];
			A[i, 1] = points[i, 0] * 2;
			A[i, 2] = points[i, 1] * 2;
			A[i, 3] = points[i, 2] * 2;
			B[i,0] = 1;
		}

		var A1 = A.Transpose() * A;

		var B1 = A.Transpose() * B;

		var LinearSolver = new LinearEquations();
		var coefs = LinearSolver.Solve(A1, B1); //coefs is the vector of variables for the eqaution fit to the points

		var paraEllipsoid = new EllipsoidEqCoefficients();

		paraEllipsoid.A = coefs[0, 0];
		paraEllipsoid.B = coefs[0, 0];
		paraEllipsoid.C = coefs[0, 0];
		paraEllipsoid.D = 0;
		paraEllipsoid.E = 0;
		paraEllipsoid.F = 0;
		paraEllipsoid.G = coefs[1, 0];
		paraEllipsoid.H = coefs[2, 0];
		paraEllipsoid.I = coefs[3, 0];

		return paraEllipsoid;
	}

	public static EllipsoidEqCoefficients FitEllipsoidNoRot(Matrix points)
	{
		Matrix A = new Matrix(points.RowCount, 6);
		Matrix B = new Matrix(points.RowCount, 1);

		for (int i = 0; i < points.RowCount; i++)
		{
			// With the cross terms dropped, six unknowns need at least six points.
			A[i, 0] = points[i, 0] * points[i, 0];
			A[i, 1] = points[i, 1] * points[i, 1];
			A[i, 2] = points[i, 2] * points[i, 2];
			A[i, 3] = points[i, 0] * 2;
			A[i, 4] = points[i, 1] * 2;
			A[i, 5] = points[i, 2] * 2;
			B[i, 0] = 1;
		}

		var A1 = A.Transpose() * A;

		var B1 = A.Transpose() * B;

		var LinearSolver = new LinearEquations();
		var coefs = LinearSolver.Solve(A1, B1); //coefs is the vector of variables for the eqaution fit to the points

		var paraEllipsoid = new EllipsoidEqCoefficients();

		paraEllipsoid.A = coefs[0, 0];
		paraEllipsoid.B = coefs[1, 0];
		paraEllipsoid.C = coefs[2, 0];
		paraEllipsoid.D = 0;
		paraEllipsoid.E = 0;
		paraEllipsoid.F = 0;
		paraEllipsoid.G = coefs[3, 0];
		paraEllipsoid.H = coefs[4, 0];
		paraEllipsoid.I = coefs[5, 0];

		return paraEllipsoid;
	}

	public static PlaneCoefficients FitPlane(Matrix points)
	{
		// computed using the eigenvectors of the covariance of the centered points

		PlaneCoefficients planeParas = new PlaneCoefficients();

		// Centering on the mean makes the fitted plane pass through the centroid.
		planeParas.Center[0] = points.GetColumnArray(0).Average();
		planeParas.Center[1] = points.GetColumnArray(1).Average();
		planeParas.Center[2] = points.GetColumnArray(2).Average();

		var offSetPoints = new Matrix(points.RowCount, 3);

		for (var i = 0; i < points.RowCount; i++)
		{
			offSetPoints[i, 0] = points[i, 0] - planeParas.Center[0];
			offSetPoints[i, 1] = points[i, 1] - planeParas.Center[1];
			offSetPoints[i, 2] = points[i, 2] - planeParas.Center[2];
		}

		var eSys = new EigenSystem();
		var rot = new ComplexMatrix(3, 3);
		var eVals = eSys.GetEigenvalues(offSetPoints.Transpose() * offSetPoints, out rot);

		int n = 0;
		for (int j = 1; j < 3; j++)
		{
			if (eVals[j, 0].Real < eVals[n, 0].Real)
			{
				n = j;
			}
		}

		for (int i = 0; i < 3; i++)
		{
			// The eigenvector of the smallest eigenvalue is taken as the normal and placed in the
			// last column of Rot, with the other two columns in cyclic order.
			planeParas.Normal[i] = rot[i, n].Real;
			planeParas.Rot[i, 0] = rot[i, (n + 1) % 3].Real;
			planeParas.Rot[i, 1] = rot[i, (n + 2) % 3].Real;
			planeParas.Rot[i, 2] = rot[i, n].Real;
		}

		return planeParas;
	}

	public static PlaneCoefficients FitPlane2(Matrix points)
	{
		PlaneCoefficients planeParas = new PlaneCoefficients();

		planeParas.Center[0] = points.GetColumnArray(0).Average();
		planeParas.Center[1] = points.GetColumnArray(1).Average();
		planeParas.Center[2] = points.GetColumnArray(2).Average();

		var offSetPoints = new Matrix(points.RowCount, 3);

		for (var i = 0; i < points.RowCount; i++)
		{
			offSetPoints[i, 0] = points[i, 0] - planeParas.Center[0];
			offSetPoints[i, 1] = points[i, 1] - planeParas.Center[1];
			offSetPoints[i, 2] = points[i, 2] - planeParas.Center[2];
		}

		var svd = new SingularValueDecomposition();
		Matrix s;
		Matrix u;
		Matrix vt;
		svd.ComputeSVD(offSetPoints, out s, out u, out vt);
		var v = vt.Transpose();

		for (int i = 0; i < 3; i++)
		{
			planeParas.Normal[i] = v[i, 2];
			planeParas.Rot[i, 0] = -1 * v[i, 0];
			planeParas.Rot[i, 1] = v[i, 1];
			planeParas.Rot[i, 2] = v[i, 2];
		}

		return planeParas;
	}

	public static PlaneCoefficients FitPlane3(Matrix points, double epsilon)
	{
		PlaneCoefficients planeParas = new PlaneCoefficients();

		planeParas.Center[0] = points.GetColumnArray(0).Average();
		planeParas.Center[1] = points.GetColumnArray(1).Average();
		planeParas.Center[2] = points.GetColumnArray(2).Average();

		var offSetPoints = new Matrix(points.RowCount, 3);

		for (var i = 0; i < points.RowCount; i++)
		{
			offSetPoints[i, 0] = points[i, 0] - planeParas.Center[0];
			offSetPoints[i, 1] = points[i, 1] - planeParas.Center[1];
			offSetPoints[i, 2] = points[i, 2] - planeParas.Center[2];
		}

		Matrix V = new Matrix(3, 3);

		try
		{
			var svd = new SingularValueDecomposition();

			Matrix A;
			Matrix S;
			Matrix d;
			svd.ComputeSVD(offSetPoints, out A, out S, out d);

			V = d.Transpose();
		}
		catch (Exception)
		{
			// If the SVD throws, V is zero except V[2,2], so the normal becomes (0, 0, -1).
			V[2, 2] = -1;
		}

		double sum = 0;
		for (int i = 0; i < 3; i++)
		{
			planeParas.Normal[i] = V[i, 2];
			sum += planeParas.Normal[i] * planeParas.Normal[i];
		}

		double sq = Math.Sqrt(sum);
		// sq1 is the length of the normal projected on x-y. The normal need not be unit length, so
		// theta is taken from ratios.
		double sq1 = Math.Sqrt(planeParas.Normal[0] * planeParas.Normal[0] + planeParas.Normal[1] * planeParas.Normal[1]);
		double cosTheta = planeParas.Normal[2] / sq;
		double sinTheta = sq1 / sq;

		double cosPhi;
		double sinPhi;

		// For a normal within epsilon of the z axis, phi is undefined, so phi is set to 0.
		if (sq1 > epsilon)
		{
			cosPhi = planeParas.Normal[0] / sq1;
			sinPhi = planeParas.Normal[1] / sq1;
		}
		else
		{
			cosPhi = 1;
			sinPhi = 0;
		}

		var A1 = new Matrix(new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } });
		var A2 = new Matrix(new double[,] { { cosTheta, 0, -sinTheta }, { 0, 1, 0 }, { sinTheta, 0, cosTheta } });
		var A3 = new Matrix(new double[,] { { cosPhi, sinPhi, 0 }, { -sinPhi, cosPhi, 0 }, { 0, 0, 1 } });

		// A1 is the identity. The product rotates by phi about z, then by theta about y. Rot
		// stores its transpose.
		var A123 = A1 * A2 * A3;

		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				planeParas.Rot[i, j] = A123[j, i];
			}
		}

		return planeParas;
	}

	public static Matrix PlaneLineIntersect(Matrix p, Matrix l)
	{
		// p is a 3x3 matrix of the planes points
		// l is a 3x2 matrix of the line points

		var mat1 = new Matrix(new double[,] {{ 1, 1, 1, 1},
											   {p[0, 0], p[0, 1], p[0, 2], l[0,0]},
											   {p[1, 0], p[1, 1], p[1, 2], l[1, 0]},
											   {p[2, 0], p[2, 1], p[2, 2], l[2, 0]}});

		var mat2 = new Matrix(new double[,] { { 1, 1, 1, 0 },
											   {p[0, 0], p[0, 1], p[0, 2], l[0, 1] - l[0, 0]},
											   {p[1, 0], p[1, 1], p[1, 2], l[1, 1] - l[1, 0] },
											   {p[2, 0], p[2, 1], p[2, 2], l[2, 1] - l[2, 0] } });

		// The line is l0 + s(l1 - l0): s = 0 is the first column of l and s = 1 the second. For a
		// line parallel to the plane, mat2's determinant is 0 and s becomes infinite or NaN.
		var s = -(mat1.Determinant() / mat2.Determinant());

		var pointIntercect = new Matrix(3, 1);

		pointIntercect[0, 0] = l[0, 0] + (l[0, 1] - l[0, 0]) * s;
		pointIntercect[1, 0] = l[1, 0] + (l[1, 1] - l[1, 0]) * s;
		pointIntercect[2, 0] = l[2, 0] + (l[2, 1] - l[2, 0]) * s;

		return pointIntercect;
	}


}
