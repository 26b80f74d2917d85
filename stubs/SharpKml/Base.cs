// Stand-in for the SharpKml library (SharpKml.Base): the KML colour and coordinate values the RSQ
// program's KML export uses.
using System.Globalization;

namespace SharpKml.Base
{
    /// <summary>A KML colour, written as aabbggrr.</summary>
    public struct Color32
    {
        /// <summary>Packed as 0xAABBGGRR.</summary>
        public Color32(int abgr)
        {
            Abgr = abgr;
        }

        public Color32(byte alpha, byte blue, byte green, byte red)
        {
            Abgr = (alpha << 24) | (blue << 16) | (green << 8) | red;
        }

        public int Abgr { get; }

        public override string ToString() => unchecked((uint)Abgr).ToString("x8", CultureInfo.InvariantCulture);
    }

    /// <summary>A position: latitude and longitude in degrees.</summary>
    public sealed class Vector
    {
        public Vector(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        /// <summary>KML's "lon,lat" form.</summary>
        public override string ToString() =>
            Longitude.ToString("R", CultureInfo.InvariantCulture) + "," + Latitude.ToString("R", CultureInfo.InvariantCulture);
    }
}
