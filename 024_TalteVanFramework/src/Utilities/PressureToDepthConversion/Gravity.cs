/*
 * Computes gravitational acceleration from latitude in degrees and altitude. It scales a
 * latitude-dependent value by an altitude correction with linear and quadratic terms. At latitude
 * 0 and altitude 0 it returns 9.7803253359. The pressure-to-depth conversion calls it with a GPS
 * or default position.
 */
using System;

namespace Taltevan.Framework.Utilities.PressureToDepthConversion
{
    public static class Gravity
    {
        public static double CalculateGravity(double latitude, double altitude)
        {
            var gsin2 =
                Math.Pow(Math.Sin((latitude * Math.PI) / 180), 2);

            var gfac = (Math.Pow(7.292115e-5, 2) * Math.Pow(6378137, 2) * 6356752.3142) /
                       3986004.418e8;

            var numerator = (1 + (0.001931852639275089 * gsin2));

            var denominator = Math.Sqrt(1 - (0.00669437999014 * gsin2));

            var glat45 = 9.7803253359 * (numerator / denominator);

            var gpress = glat45 * (1 - 3.135711885774796e-7 *
                                   (1.0033528106647476 + gfac - 0.006705621329494961 * gsin2) * altitude +
                                   (3.0 / Math.Pow(6378137, 2) * Math.Pow(altitude, 2)));

            return gpress;
        }
    }
}
