/*
 * Plain value type that describes one NTRIP caster: its endpoint, identifier, operator, NMEA flag,
 * country, coordinates and fallback host name.
 */
using System.Net;

namespace TalteVan.AppLogic.Ntrip
{
    public struct NtripCaster
    {
        public IPEndPoint Host { get; set; }

        public string Identifier { get; set; }

        public string Operator { get; set; }

        public bool NMEA { get; set; }

        public string Country { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string FallbackHost { get; set; }
    }
}
