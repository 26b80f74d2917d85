/*
 * Settable holder for an instrument type, subtype and serial number.
 */
namespace CALDAREX.Connect
{
    public class ConnectionFilter
    {
        public string InstrumentType { get; set; }

        public string InstrumentSubType { get; set; }

        public string SerialNumber { get; set; }
    }
}
