/*
 * Computes normal gravity in m/s² from a latitude in degrees and an altitude in meters. It first
 * finds the surface gravity on the ellipsoid in closed form, then applies a second-order height
 * correction. At latitude 0 and altitude 0 the result is GE; at latitude 90 the surface formula
 * reduces exactly to GP.
 */
using System;

// ReSharper disable InconsistentNaming
#pragma warning disable 169

namespace Talrarel.Globals.Math
{
    public static class Gravity
    {

        public static double CalculateGravity(double Latitude, double Altitude)
        {
            var XSIN2 = System.Math.Pow(System.Math.Sin((Latitude*System.Math.PI)/180.0), 2);

            double A = 6378137;
            double B = 6356752.3142;
            double GE = 9.7803253359;
            double GP = 9.8321849378;
            var ESQR = 0.00669437999014;
            var FBG = (A - B)/A;
            var OMEGA = 7.292115E-05;
            var GM = 3.986004418E+14;
            var XM = System.Math.Pow(OMEGA, 2)*System.Math.Pow(A, 2)*B/GM;
            var MU = B*GP/(A*GE) - 1;
            var GS = GE*((1 + MU*XSIN2)/System.Math.Sqrt(1 - ESQR*XSIN2));

            // Gravity falls almost linearly with height, plus a small quadratic term; negative
            // altitudes raise it.
            var GI1 = GS*(1 - (2/A)*(1 + FBG + XM - 2*FBG*XSIN2)*Altitude + (3/System.Math.Pow(A, 2))*System.Math.Pow(Altitude, 2));

            return GI1;
        }
    }
}
