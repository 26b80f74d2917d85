using System;
using System.Windows;

namespace Talrarel.Ctd.Map.CoordinateConversions
{
    public static class WebMercator
    {
        /// <summary>The latitude where the square web mercator map ends, in degrees.</summary>
        public const double MaxLatitude = 85.0511287798066;
    }

    /// <summary>
    /// The map's y coordinate: the mercator projection of the latitude, scaled so that
    /// <see cref="WebMercator.MaxLatitude"/> stays where it is; x is the longitude.
    /// </summary>
    public static class D3Mercator
    {
        private static readonly double MaxMercatorY = MercatorY(WebMercator.MaxLatitude);

        private static double MercatorY(double latitude)
        {
            return Math.Log(Math.Tan(Math.PI / 4 + latitude * Math.PI / 360));
        }

        public static double LatitudeToD3Mercator(double latitude)
        {
            return MercatorY(latitude) / MaxMercatorY * WebMercator.MaxLatitude;
        }

        public static double D3MercatorToLatitude(double y)
        {
            return (2 * Math.Atan(Math.Exp(y / WebMercator.MaxLatitude * MaxMercatorY)) - Math.PI / 2) * 180 / Math.PI;
        }

        /// <summary>Point(longitude, latitude) to map coordinates.</summary>
        public static Point GeographicToD3Mercator(Point location)
        {
            return new Point(location.X, LatitudeToD3Mercator(location.Y));
        }

        /// <summary>Map coordinates to Point(longitude, latitude).</summary>
        public static Point D3MercatorToGeographic(Point point)
        {
            return new Point(point.X, D3MercatorToLatitude(point.Y));
        }
    }
}
