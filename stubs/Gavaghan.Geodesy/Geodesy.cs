// Stand-in for the Gavaghan geodesy library (namespace Geodesy): the ellipsoidal distance between
// two positions (Vincenty's inverse formula), which the RSQ program's network RTK dialog uses to
// sort casters' mount points by distance.
using System;

namespace Geodesy
{
    public sealed class Ellipsoid
    {
        public static readonly Ellipsoid WGS84 = new Ellipsoid(6378137.0, 1 / 298.257223563);

        private Ellipsoid(double semiMajorAxis, double flattening)
        {
            SemiMajorAxis = semiMajorAxis;
            Flattening = flattening;
            SemiMinorAxis = semiMajorAxis * (1 - flattening);
        }

        public double SemiMajorAxis { get; }
        public double SemiMinorAxis { get; }
        public double Flattening { get; }
    }

    /// <summary>Latitude and longitude in degrees.</summary>
    public struct GlobalCoordinates
    {
        /// <summary>
        /// This stub keeps latitude and longitude exactly as given. Gavaghan's GlobalCoordinates
        /// brings them into the ranges -90 to 90 and -180 to 180.
        /// </summary>
        public GlobalCoordinates(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    /// <summary>
    /// This stub's curve holds only the distance. Gavaghan's GeodeticCurve also gives the azimuth
    /// and the reverse azimuth.
    /// </summary>
    public struct GeodeticCurve
    {
        public GeodeticCurve(double ellipsoidalDistance)
        {
            EllipsoidalDistance = ellipsoidalDistance;
        }

        /// <summary>Metres.</summary>
        public double EllipsoidalDistance { get; }
    }

    public sealed class GeodeticCalculator
    {
        private readonly Ellipsoid _ellipsoid;

        public GeodeticCalculator(Ellipsoid ellipsoid)
        {
            _ellipsoid = ellipsoid;
        }

        /// <summary>Vincenty's inverse formula; NaN where it does not converge (near-antipodal points).</summary>
        public GeodeticCurve CalculateGeodeticCurve(GlobalCoordinates start, GlobalCoordinates end)
        {
            double a = _ellipsoid.SemiMajorAxis, b = _ellipsoid.SemiMinorAxis, f = _ellipsoid.Flattening;
            double toRadians = Math.PI / 180;
            double l = (end.Longitude - start.Longitude) * toRadians;
            double u1 = Math.Atan((1 - f) * Math.Tan(start.Latitude * toRadians));
            double u2 = Math.Atan((1 - f) * Math.Tan(end.Latitude * toRadians));
            double sinU1 = Math.Sin(u1), cosU1 = Math.Cos(u1), sinU2 = Math.Sin(u2), cosU2 = Math.Cos(u2);

            double lambda = l, sinSigma, cosSigma, sigma, cosSqAlpha, cos2SigmaM;
            for (int iteration = 0; ; iteration++)
            {
                double sinLambda = Math.Sin(lambda), cosLambda = Math.Cos(lambda);
                sinSigma = Math.Sqrt(Math.Pow(cosU2 * sinLambda, 2) + Math.Pow(cosU1 * sinU2 - sinU1 * cosU2 * cosLambda, 2));
                if (sinSigma == 0)
                    return new GeodeticCurve(0);
                cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
                sigma = Math.Atan2(sinSigma, cosSigma);
                double sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                cosSqAlpha = 1 - sinAlpha * sinAlpha;
                cos2SigmaM = cosSqAlpha == 0 ? 0 : cosSigma - 2 * sinU1 * sinU2 / cosSqAlpha;
                double c = f / 16 * cosSqAlpha * (4 + f * (4 - 3 * cosSqAlpha));
                double previous = lambda;
                lambda = l + (1 - c) * f * sinAlpha * (sigma + c * sinSigma * (cos2SigmaM + c * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
                if (Math.Abs(lambda - previous) < 1e-12)
                    break;
                if (iteration == 200)
                    return new GeodeticCurve(double.NaN);
            }

            double uSq = cosSqAlpha * (a * a - b * b) / (b * b);
            double bigA = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
            double bigB = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));
            double deltaSigma = bigB * sinSigma * (cos2SigmaM + bigB / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)
                - bigB / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
            return new GeodeticCurve(b * bigA * (sigma - deltaSigma));
        }
    }
}
