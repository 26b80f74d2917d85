/*
 * Holds one ADCP session's configuration together with its river samples; the samples collection
 * is null when a reader loads only the session header.
 */
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Tools;

namespace TalteVan.Framework.HardwareDriver.Data
{
    public class AdcpData
    {
        public AdcpData(AdcpSessionInfo adcpSessionInfo,
            ObservableAppendOnlyThreadSafeCollection<RiverSample> samples)
        {
            this.AdcpSessionInfo = adcpSessionInfo;
            Samples = samples;
        }

        public AdcpSessionInfo AdcpSessionInfo { get; }

        public ObservableAppendOnlyThreadSafeCollection<RiverSample> Samples { get; }
    }
}
