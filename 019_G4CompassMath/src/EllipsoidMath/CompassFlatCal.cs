/*
 * Fits ellipses, ellipsoids, spheres and planes to magnetometer samples and turns each fit into
 * two outputs the caller preallocates: MagMpCal, where column 0 holds negated centre offsets and
 * column 1 holds per-axis scale factors for rows X, Y and Z, and MagMpCalRot, a 3x3 rotation.
 * Every fit copies the first np entries of the parallel mx/my/mz arrays into a DotNumerics Matrix,
 * passes it to FitHelpers and writes the centre, semi-axes and angle it returns. The flat variants
 * fit a plane first and rotate the points into that plane's frame. They then fit a 2D ellipse to
 * the first two coordinates and compose the plane rotation with the ellipse angle.
 * Fit2dPlaneAndRotateAroundCenter followed by FitEllipse2d splits Ellipsoid2DFitAroundCenter into
 * two calls, passing the rewritten samples and plane rotation between them.
 * ProjectPointsHorizontal does the flattening for both of those paths.
 */
using DotNumerics.LinearAlgebra;
using G4CompassMath.Enums;
using Math = System.Math;

namespace G4CompassMath.EllipsoidMath
{
    public static class CompassFlatCal
    {
        /// <summary>
        /// Both output arrays are written in place and need at least 3x2 and 3x3 elements. Only the
        /// X and Y rows come from the fit, and the Z row stays neutral (offset 0, scale 1, identity
        /// in the rotation).
        /// </summary>
        public static void Ellipse2DFit(double[] mx, double[] my, int np, double[,] MagMpCal, double[,] MagMpCalRot)
        {
            // One row per sample. mx and my must hold at least np entries or the copy throws.
            Matrix xyzMagData = new Matrix(np, 2);
            for (int i = 0; i < np; i++)
            {
                xyzMagData[i, 0] = mx[i];
                xyzMagData[i, 1] = my[i];
            }

            // ComputeCalCoefs2 turns the raw ellipse fit into a centre (OffsetX, OffsetY),
            // semi-axes SemiA and SemiB, and a tilt angle Alpha.
            EllipseCoefficients coefs = FitHelpers.ComputeCalCoefs2(FitHelpers.FitEllipse(xyzMagData));
            
            MagMpCal[0, 0] = -coefs.OffsetX;
            MagMpCal[1, 0] = -coefs.OffsetY;
            MagMpCal[2, 0] = 0;
            MagMpCal[0, 1] = 1;
            // The Y scale is SemiA/SemiB, which stretches the Y axis to the X semi-axis length.
            // For example, SemiA 40 and SemiB 32 give 1.25, while X keeps scale 1.
            MagMpCal[1, 1] = 1.0 / (coefs.SemiB / coefs.SemiA);
            MagMpCal[2, 1] = 1;

            // This is a plane rotation by Alpha with row 0 = (cos, sin, 0) and row 1 = (-sin, cos,
            // 0). Z maps to itself.
            MagMpCalRot[0, 0] = Math.Cos(coefs.Alpha);
            MagMpCalRot[0, 1] = Math.Sin(coefs.Alpha);
            MagMpCalRot[0, 2] = 0;
            MagMpCalRot[1, 0] = -Math.Sin(coefs.Alpha);
            MagMpCalRot[1, 1] = Math.Cos(coefs.Alpha);
            MagMpCalRot[1, 2] = 0;
            MagMpCalRot[2, 0] = 0;
            MagMpCalRot[2, 1] = 0;
            MagMpCalRot[2, 2] = 1;
        }

        /// <summary>
        /// type picks one of three fits. All three axes get offsets, and the X and Y scales are
        /// normalised to the Z semi-axis.
        /// </summary>
        public static void EllipsoidFit(EllipsoidFitType type, double[] mx, double[] my, double[] mz, int np, ref double[,] MagMpCal, ref double[,] MagMpCalRot)
        {
            Matrix xyzMagData = new Matrix(np, 3);
            for (int i = 0; i < np; i++)
            {
                xyzMagData[i, 0] = mx[i];
                xyzMagData[i, 1] = my[i];
                xyzMagData[i, 2] = mz[i];
            }
            
            // If type matches none of the branches, these defaults survive. The offsets become 0,
            // both scale ratios are 0/0, so the X and Y scales come out NaN, and Rot is the
            // identity.
            EllipsoidCoefficients coefs = new EllipsoidCoefficients();
            if (type == EllipsoidFitType.kEllipsoidFit_Ellipsoid)
            {
                coefs = FitHelpers.ExtractEllipsoidCeofs2(FitHelpers.FitEllipsoid(xyzMagData));
            }
            else if (type == EllipsoidFitType.kEllipsoidFit_EllipsoidNoRotation)
            {
                // The no-rotation fit and the sphere fit share ExtractEllipsoidNoRotCoefs, so both
                // produce coefficients in the same form.
                coefs = FitHelpers.ExtractEllipsoidNoRotCoefs(FitHelpers.FitEllipsoidNoRot(xyzMagData));
            }
            else if (type == EllipsoidFitType.kEllipsoidFit_Sphere)
            {
                coefs = FitHelpers.ExtractEllipsoidNoRotCoefs(FitHelpers.FitSphere(xyzMagData));
            }

            MagMpCal[0, 0] = -coefs.OffsetX;
            MagMpCal[1, 0] = -coefs.OffsetY;
            MagMpCal[2, 0] = -coefs.OffsetZ;
            // X scale = SemiC/SemiA. For example, SemiA 50 and SemiC 40 give 0.8, and Z keeps
            // scale 1.
            MagMpCal[0, 1] = 1.0 / (coefs.SemiA / coefs.SemiC);
            MagMpCal[1, 1] = 1.0 / (coefs.SemiB / coefs.SemiC);
            MagMpCal[2, 1] = 1;
            // This assigns the coefficients' own array to the caller's ref variable, so the array
            // originally passed in is left unwritten.
            MagMpCalRot = coefs.Rot;
        }

        /// <summary>
        /// Works with samples relative to centerXYZ. It fits a plane, rotates the points into it
        /// and fits a 2D ellipse there. It then maps the ellipse centre back to 3D and, when
        /// findArtificalElliposiodCenter is set, replaces it with a line-plane intersection.
        /// </summary>
        public static void Ellipsoid2DFit(double[] mx, double[] my, double[] mz, int np, double[] centerXYZ, ref double[,] MagMpCal, ref double[,] MagMpCalRot, bool findArtificalElliposiodCenter)
        {
            Matrix xyzMagData = new Matrix(np, 3);
            for (int i = 0; i < np; i++)
            {
                // This first pass removes only centerXYZ, so the plane fit sees points relative to
                // the given centre.
                xyzMagData[i, 0] = (mx[i]) - centerXYZ[0];
                xyzMagData[i, 1] = (my[i]) - centerXYZ[1];
                xyzMagData[i, 2] = (mz[i]) - centerXYZ[2];
            }

            var planeCoeffs = FitHelpers.FitPlane3(xyzMagData, 1e-7);

            for (int i = 0; i < np; i++)
            {
                // The second pass also removes the plane centre, so after rotation the points sit
                // around the origin of the plane frame and the third coordinate can be dropped.
                xyzMagData[i, 0] = mx[i] - centerXYZ[0] - planeCoeffs.Center[0];
                xyzMagData[i, 1] = my[i] - centerXYZ[1] - planeCoeffs.Center[1];
                xyzMagData[i, 2] = mz[i] - centerXYZ[2] - planeCoeffs.Center[2];
            }

            Matrix rot = new Matrix(3, 3);
            rot[0, 0] = planeCoeffs.Rot[0, 0];
            rot[0, 1] = planeCoeffs.Rot[0, 1];
            rot[0, 2] = planeCoeffs.Rot[0, 2];
            rot[1, 0] = planeCoeffs.Rot[1, 0];
            rot[1, 1] = planeCoeffs.Rot[1, 1];
            rot[1, 2] = planeCoeffs.Rot[1, 2];
            rot[2, 0] = planeCoeffs.Rot[2, 0];
            rot[2, 1] = planeCoeffs.Rot[2, 1];
            rot[2, 2] = planeCoeffs.Rot[2, 2];

            // Points are row vectors, so right-multiplying by rot expresses each one in the plane
            // frame. Only columns 0 and 1 go into the ellipse fit.
            xyzMagData *= rot;
            Matrix data2D = new Matrix(np, 2);
            for (int i = 0; i < np; i++)
            {
                data2D[i, 0] = xyzMagData[i, 0];
                data2D[i, 1] = xyzMagData[i, 1];
            }

            EllipseCoefficients coefs2D = FitHelpers.ComputeCalCoefs2(FitHelpers.FitEllipse(data2D));
            Matrix rotT = rot.Transpose();

            // The ellipse centre (OffsetX, OffsetY, 0) in the plane frame goes back through the
            // transpose of rot, and the plane centre is added back. This gives the centre relative
            // to centerXYZ.
            Matrix center = new Matrix(new double[,] { { coefs2D.OffsetX, coefs2D.OffsetY, 0 } }) * rotT;
            center[0, 0] += planeCoeffs.Center[0];
            center[0, 1] += planeCoeffs.Center[1];
            center[0, 2] += planeCoeffs.Center[2];
            // Despite its name, this row becomes a second point: the centre plus the plane normal.
            // Together with center it defines a line through the ellipse centre along the normal.
            Matrix normal = new Matrix(new double[,] { { center[0, 0], center[0, 1], center[0, 2] } });
            normal[0, 0] += planeCoeffs.Normal[0];
            normal[0, 1] += planeCoeffs.Normal[1];
            normal[0, 2] += planeCoeffs.Normal[2];

            // Q has a zero first column followed by the first two columns of the plane rotation.
            Matrix Q = new Matrix(new double[,]
                    {
                {0, planeCoeffs.Rot[0,0], planeCoeffs.Rot[0,1]},
                {0, planeCoeffs.Rot[1,0], planeCoeffs.Rot[1,1]},
                {0, planeCoeffs.Rot[2,0], planeCoeffs.Rot[2,1]}
                    });

            // The line is given as two column points: the ellipse centre and that centre shifted
            // by the normal.
            Matrix lne = new Matrix(new double[,]
                    {
                {center[0,0], normal[0,0]},
                {center[0,1], normal[0,1]},
                {center[0,2], normal[0,2]}
                    });

            Matrix intersection = FitHelpers.PlaneLineIntersect(Q, lne);

            // Only column 0 of the intersection result is read. centerXYZ is subtracted because
            // the samples were shifted by it at the start.
            MagMpCal[0, 0] = -intersection[0, 0] - centerXYZ[0];
            MagMpCal[1, 0] = -intersection[1, 0] - centerXYZ[1];
            MagMpCal[2, 0] = -intersection[2, 0] - centerXYZ[2];

            Matrix cosSinAlphaRot = new Matrix(new double[,]
            {
                { Math.Cos(coefs2D.Alpha), Math.Sin(coefs2D.Alpha), 0},
                { -Math.Sin(coefs2D.Alpha), Math.Cos(coefs2D.Alpha), 0},
                { 0, 0, 1} });

            // calRot combines the plane rotation with the transposed Alpha rotation. The lines
            // after it store the transpose of calRot in MagMpCalRot.
            Matrix calRot = rot * cosSinAlphaRot.Transpose();
            MagMpCalRot[0, 0] = calRot[0, 0];
            MagMpCalRot[0, 1] = calRot[1, 0];
            MagMpCalRot[0, 2] = calRot[2, 0];
            MagMpCalRot[1, 0] = calRot[0, 1];
            MagMpCalRot[1, 1] = calRot[1, 1];
            MagMpCalRot[1, 2] = calRot[2, 1];
            MagMpCalRot[2, 0] = calRot[0, 2];
            MagMpCalRot[2, 1] = calRot[1, 2];
            MagMpCalRot[2, 2] = calRot[2, 2];

            MagMpCal[0, 1] = 1;
            // This is the same ratio as in Ellipse2DFit: SemiA/SemiB scales Y, while X and Z keep
            // 1.
            MagMpCal[1, 1] = 1.0 / (coefs2D.SemiB / coefs2D.SemiA);
            MagMpCal[2, 1] = 1;

            // When the flag is false, the intersection offsets are replaced by the mapped-back
            // ellipse centre. The intersection is still computed either way.
            if (!findArtificalElliposiodCenter)
            {
                MagMpCal[0, 0] = -center[0, 0] - centerXYZ[0];
                MagMpCal[1, 0] = -center[0, 1] - centerXYZ[1];
                MagMpCal[2, 0] = -center[0, 2] - centerXYZ[2];
            }
        }

        /// <summary>
        /// Euclidean length of (x, y, z).
        /// </summary>
        public static double Magnitude(double x, double y, double z)
        {
            return Math.Sqrt(x * x + y * y + z * z);
        }

        /// <summary>
        /// Moves each point to height newZ while keeping its distance R from centerXYZ, by scaling
        /// its horizontal offset to r = sqrt(R² − deltaZ²). For example, with centre (0,0,0), point
        /// (3,0,4) and newZ 0: R = 5, r = 5, rx_ry = 3 and f = 5/3, giving (5,0,0). If |deltaZ|
        /// exceeds R, r is NaN and so are that point's x and y.
        /// </summary>
        public static void ProjectPointsHorizontal(ref Matrix xyzMagData, int np, double[] centerXYZ, double newZ)
        {
            double deltaZ = newZ - centerXYZ[2];
            for (int i = 0; i < np; i++)
            {
                double x = xyzMagData[i, 0];
                double y = xyzMagData[i, 1];
                double z = xyzMagData[i, 2];
                double R = Magnitude(x - centerXYZ[0], y - centerXYZ[1], z - centerXYZ[2]);
                double r = Math.Sqrt(R * R - deltaZ * deltaZ);
                z = newZ;
                double rx_ry = Magnitude(x - centerXYZ[0], y - centerXYZ[1], 0.0);
                // A point within 0.1 of the centre horizontally keeps its x and y and only gets
                // its new z. This avoids dividing by a near-zero radius.
                if (rx_ry > 0.1)
                {
                    double f = r / rx_ry;
                    x = x - centerXYZ[0];
                    y = y - centerXYZ[1];
                    x *= f;
                    y *= f;
                    x = x + centerXYZ[0];
                    y = y + centerXYZ[1];
                }

                xyzMagData[i, 0] = x;
                xyzMagData[i, 1] = y;
                xyzMagData[i, 2] = z;
            }
        }

        /// <summary>
        /// Overwrites the first np entries of mx, my and mz with the rotated, flattened points. It
        /// returns the flattening height in outPlaneZ and copies the plane rotation into the
        /// preallocated 3x3 out_plane_rot_uvw2xyz. FitEllipse2d takes those outputs to finish what
        /// Ellipsoid2DFitAroundCenter does in one call.
        /// </summary>
        public static void Fit2dPlaneAndRotateAroundCenter(ref double[] mx, ref double[] my, ref double[] mz, int np, double[] centerXYZ, ref double outPlaneZ, ref double[,] out_plane_rot_uvw2xyz)
        {

            Matrix xyzMagData = new Matrix(np, 3);
            for (int i = 0; i < np; i++)
            {
                xyzMagData[i, 0] = (mx[i]) - centerXYZ[0];
                xyzMagData[i, 1] = (my[i]) - centerXYZ[1];
                xyzMagData[i, 2] = (mz[i]) - centerXYZ[2];
            }

            Matrix rot = new Matrix(3, 3);
            var planeCoeffs = FitHelpers.FitPlane3(xyzMagData, 1e-7);
            rot[0, 0] = planeCoeffs.Rot[0, 0];
            rot[0, 1] = planeCoeffs.Rot[0, 1];
            rot[0, 2] = planeCoeffs.Rot[0, 2];
            rot[1, 0] = planeCoeffs.Rot[1, 0];
            rot[1, 1] = planeCoeffs.Rot[1, 1];
            rot[1, 2] = planeCoeffs.Rot[1, 2];
            rot[2, 0] = planeCoeffs.Rot[2, 0];
            rot[2, 1] = planeCoeffs.Rot[2, 1];
            rot[2, 2] = planeCoeffs.Rot[2, 2];

            // The rotation is applied to centre-relative points and centerXYZ is added back
            // afterwards, so the samples turn about centerXYZ rather than about the origin.
            xyzMagData *= rot;
            for (int i = 0; i < np; i++)
            {
                xyzMagData[i, 0] += centerXYZ[0];
                xyzMagData[i, 1] += centerXYZ[1];
                xyzMagData[i, 2] += centerXYZ[2];
            }

            // The rotated points are refitted only to get the z of the new plane's centre, which
            // becomes the flattening height.
            var planeCoeffs2 = FitHelpers.FitPlane3(xyzMagData, 1e-7);

            ProjectPointsHorizontal(ref xyzMagData, np, centerXYZ, planeCoeffs2.Center[2]);
            outPlaneZ = planeCoeffs2.Center[2];
            for (int i = 0; i < np; i++)
            {
                mx[i] = xyzMagData[i, 0];
                my[i] = xyzMagData[i, 1];
                mz[i] = xyzMagData[i, 2];
            }

            out_plane_rot_uvw2xyz[0, 0] = rot[0, 0];
            out_plane_rot_uvw2xyz[0, 1] = rot[0, 1];
            out_plane_rot_uvw2xyz[0, 2] = rot[0, 2];
            out_plane_rot_uvw2xyz[1, 0] = rot[1, 0];
            out_plane_rot_uvw2xyz[1, 1] = rot[1, 1];
            out_plane_rot_uvw2xyz[1, 2] = rot[1, 2];
            out_plane_rot_uvw2xyz[2, 0] = rot[2, 0];
            out_plane_rot_uvw2xyz[2, 1] = rot[2, 1];
            out_plane_rot_uvw2xyz[2, 2] = rot[2, 2];
        }

        /// <summary>
        /// mx and my are used as given, with no centring or rotation. The Z offset comes from
        /// centerXYZ[2], not from a plane height.
        /// </summary>
        public static void FitEllipse2d(double[] mx, double[] my, int np, double[] centerXYZ, double[,] in_plane_rot_uvw2xyz, ref double[,] MagMpCal, ref double[,] MagMpCalRot)
        {
            Matrix xyzMagData = new Matrix(np, 2);
            for (int i = 0; i < np; i++)
            {
                xyzMagData[i, 0] = mx[i];
                xyzMagData[i, 1] = my[i];
            }

            EllipseCoefficients coefs2D = FitHelpers.ComputeCalCoefs2(FitHelpers.FitEllipse(xyzMagData));
            Matrix planeRotUVW2XYZ = new Matrix(3, 3);
            planeRotUVW2XYZ[0, 0] = in_plane_rot_uvw2xyz[0, 0];
            planeRotUVW2XYZ[0, 1] = in_plane_rot_uvw2xyz[0, 1];
            planeRotUVW2XYZ[0, 2] = in_plane_rot_uvw2xyz[0, 2];
            planeRotUVW2XYZ[1, 0] = in_plane_rot_uvw2xyz[1, 0];
            planeRotUVW2XYZ[1, 1] = in_plane_rot_uvw2xyz[1, 1];
            planeRotUVW2XYZ[1, 2] = in_plane_rot_uvw2xyz[1, 2];
            planeRotUVW2XYZ[2, 0] = in_plane_rot_uvw2xyz[2, 0];
            planeRotUVW2XYZ[2, 1] = in_plane_rot_uvw2xyz[2, 1];
            planeRotUVW2XYZ[2, 2] = in_plane_rot_uvw2xyz[2, 2];

            Matrix cosSinAlphaRot = new Matrix(new double[,]
            {
                { Math.Cos(coefs2D.Alpha), Math.Sin(coefs2D.Alpha), 0},
                { -Math.Sin(coefs2D.Alpha), Math.Cos(coefs2D.Alpha), 0},
                { 0, 0, 1}});

            // As in the other flat fits, MagMpCalRot receives the transpose of the combined plane
            // and Alpha rotation.
            Matrix calRot = planeRotUVW2XYZ * cosSinAlphaRot.Transpose();
            MagMpCalRot[0, 0] = calRot[0, 0];
            MagMpCalRot[0, 1] = calRot[1, 0];
            MagMpCalRot[0, 2] = calRot[2, 0];
            MagMpCalRot[1, 0] = calRot[0, 1];
            MagMpCalRot[1, 1] = calRot[1, 1];
            MagMpCalRot[1, 2] = calRot[2, 1];
            MagMpCalRot[2, 0] = calRot[0, 2];
            MagMpCalRot[2, 1] = calRot[1, 2];
            MagMpCalRot[2, 2] = calRot[2, 2];

            MagMpCal[0, 1] = 1;
            MagMpCal[1, 1] = 1.0 / (coefs2D.SemiB / coefs2D.SemiA);
            MagMpCal[2, 1] = 1;

            MagMpCal[0, 0] = -coefs2D.OffsetX;
            MagMpCal[1, 0] = -coefs2D.OffsetY;
            MagMpCal[2, 0] = -centerXYZ[2];
        }

        /// <summary>
        /// Single-call form of Fit2dPlaneAndRotateAroundCenter followed by FitEllipse2d. Unlike
        /// that pair, it leaves mx, my and mz unchanged, because the transformed points live only
        /// in local matrices.
        /// </summary>
        public static void Ellipsoid2DFitAroundCenter(double[] mx, double[] my, double[] mz, int np, double[] centerXYZ, ref double[,] MagMpCal, ref double[,] MagMpCalRot)
        {
            Matrix xyzMagData = new Matrix(np, 3);
            for (int i = 0; i < np; i++)
            {
                xyzMagData[i, 0] = (mx[i]) - centerXYZ[0];
                xyzMagData[i, 1] = (my[i]) - centerXYZ[1];
                xyzMagData[i, 2] = (mz[i]) - centerXYZ[2];
            }

            Matrix rot = new Matrix(3, 3);
            var planeCoeffs = FitHelpers.FitPlane3(xyzMagData, 1e-7);
            rot[0, 0] = planeCoeffs.Rot[0, 0];
            rot[0, 1] = planeCoeffs.Rot[0, 1];
            rot[0, 2] = planeCoeffs.Rot[0, 2];
            rot[1, 0] = planeCoeffs.Rot[1, 0];
            rot[1, 1] = planeCoeffs.Rot[1, 1];
            rot[1, 2] = planeCoeffs.Rot[1, 2];
            rot[2, 0] = planeCoeffs.Rot[2, 0];
            rot[2, 1] = planeCoeffs.Rot[2, 1];
            rot[2, 2] = planeCoeffs.Rot[2, 2];

            xyzMagData *= rot;
            for (int i = 0; i < np; i++)
            {
                xyzMagData[i, 0] += centerXYZ[0];
                xyzMagData[i, 1] += centerXYZ[1];
                xyzMagData[i, 2] += centerXYZ[2];
            }

            var planeCoeffs2 = FitHelpers.FitPlane3(xyzMagData, 1e-7);

            ProjectPointsHorizontal(ref xyzMagData, np, centerXYZ, planeCoeffs2.Center[2]);

            // Only x and y of the flattened points are fitted. Their shared z is dropped.
            Matrix xy = new Matrix(np, 2);
            for (int i = 0; i < np; i++)
            {
                xy[i, 0] = xyzMagData[i, 0];
                xy[i, 1] = xyzMagData[i, 1];
            }

            EllipseCoefficients coefs2D = FitHelpers.ComputeCalCoefs2(FitHelpers.FitEllipse(xy));

            MagMpCal[0, 0] = -coefs2D.OffsetX;
            MagMpCal[1, 0] = -coefs2D.OffsetY;
            MagMpCal[2, 0] = -centerXYZ[2];

            Matrix cosSinAlphaRot = new Matrix(new double[,]
            {
                { Math.Cos(coefs2D.Alpha), Math.Sin(coefs2D.Alpha), 0},
                { -Math.Sin(coefs2D.Alpha), Math.Cos(coefs2D.Alpha), 0},
                { 0, 0, 1}
            });

            Matrix calRot = rot * cosSinAlphaRot.Transpose();
            MagMpCalRot[0, 0] = calRot[0, 0];
            MagMpCalRot[0, 1] = calRot[1, 0];
            MagMpCalRot[0, 2] = calRot[2, 0];
            MagMpCalRot[1, 0] = calRot[0, 1];
            MagMpCalRot[1, 1] = calRot[1, 1];
            MagMpCalRot[1, 2] = calRot[2, 1];
            MagMpCalRot[2, 0] = calRot[0, 2];
            MagMpCalRot[2, 1] = calRot[1, 2];
            MagMpCalRot[2, 2] = calRot[2, 2];

            MagMpCal[0, 1] = 1;
            MagMpCal[1, 1] = 1.0 / (coefs2D.SemiB / coefs2D.SemiA);
            MagMpCal[2, 1] = 1;
        }
    }

    /// <summary>
    /// Holds an ellipsoid fit's result. The identity Rot and zero fields are what EllipsoidFit
    /// keeps when no fit branch runs.
    /// </summary>
    public class EllipsoidCoefficients
    {
        public double[,] Rot = new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        public double SemiA = 0;
        public double SemiB = 0;
        public double SemiC = 0;
        public double OffsetX = 0;
        public double OffsetY = 0;
        public double OffsetZ = 0;
    }
}
