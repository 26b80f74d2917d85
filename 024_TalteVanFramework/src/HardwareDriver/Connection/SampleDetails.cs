using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.HardwareDriver.Connection
{
    /// <summary>
    /// One processed sample as delivered by a sampling driver, together with the session
    /// configuration of the instrument it came from.
    /// </summary>
    [Immutable]
    public class SampleDetails
    {
        public SampleDetails(AdcpSessionInfo sessionInfo, RiverSample riverSample)
        {
            SessionInfo = sessionInfo;
            RiverSample = riverSample;
        }

        public AdcpSessionInfo SessionInfo { get; }

        public RiverSample RiverSample { get; }
    }
}
