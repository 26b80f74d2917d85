/*
 * Classifies one sample into the indicators of the status window: battery band, depth source,
 * bottom track and GPS quality, data collection frame, system and PCM state, and wireless link.
 * UpdateStatus runs the public classifiers and stores each result in a property that raises change
 * notification through SetProperty. The classifiers read only the sample and its raw river sample,
 * never the stored properties. QC warnings can therefore call them on any sample without touching
 * what the window shows. A null sample or missing raw data gives NotAvailable or the fallback
 * state rather than an exception.
 */
using System.Linq;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.StatusWindow
{
    /// <summary>
    /// Status indicators of the selected sample: instrument, battery, depth, bottom track, GPS and
    /// wireless link. The classification methods are also used by the parameters and QC warnings.
    /// </summary>
    public class MovingBoatStatusWindowModel : ModelBase
    {
        /// <summary>
        /// The usable range is 2.5 V wide, so each volt above empty adds 40 percentage points.
        /// </summary>
        private const double BatteryEmptyVoltage = 10.5;
        private const double BatteryFullVoltage = 13.0;

        private BatteryVoltageStatusType _batteryVoltageStatus;
        private BottomTrackStatusType _bottomTrackStatus;
        /// <summary>
        /// Waiting is the starting state and the state whenever no real-time run is in progress.
        /// </summary>
        private DataCollectionStatusType _dataCollectionStatus = DataCollectionStatusType.Waiting;
        private DepthStatusType _depthStatus;
        private GpsGgaStatusType _gpsGgaStatus;
        private GpsVtgStatusType _gpsVtgStatus;
        private PcmStatusType _pcmStatus;
        private SystemStatusType _systemStatus;
        private WirelessConnectionStatusType _wirelessConnectionStatus;

        public BatteryVoltageStatusType BatteryVoltageStatus { get => _batteryVoltageStatus; private set => SetProperty(ref _batteryVoltageStatus, value); }
        public BottomTrackStatusType BottomTrackStatus { get => _bottomTrackStatus; private set => SetProperty(ref _bottomTrackStatus, value); }
        public DataCollectionStatusType DataCollectionStatus { get => _dataCollectionStatus; private set => SetProperty(ref _dataCollectionStatus, value); }
        public DepthStatusType DepthStatus { get => _depthStatus; private set => SetProperty(ref _depthStatus, value); }
        public GpsGgaStatusType GpsGgaStatus { get => _gpsGgaStatus; private set => SetProperty(ref _gpsGgaStatus, value); }
        public GpsVtgStatusType GpsVtgStatus { get => _gpsVtgStatus; private set => SetProperty(ref _gpsVtgStatus, value); }
        public PcmStatusType PcmStatus { get => _pcmStatus; private set => SetProperty(ref _pcmStatus, value); }
        public SystemStatusType SystemStatus { get => _systemStatus; private set => SetProperty(ref _systemStatus, value); }
        public WirelessConnectionStatusType WirelessConnectionStatus { get => _wirelessConnectionStatus; private set => SetProperty(ref _wirelessConnectionStatus, value); }

        public void UpdateStatus(MovingBoatSampleModel sample, AdcpSessionRawDataFormat rawDataFormat, bool isRealTime, bool isRunning, bool isInternalBleConnectionUsed)
        {
            // rawSample is null both for a null sample and for a sample without raw data; every
            // later use is null-conditional.
            var rawSample = sample?.GetRiverSample();

            BatteryVoltageStatus = GetBatteryVoltageStatus(sample);
            BottomTrackStatus = GetBottomTrackStatus(sample);
            DepthStatus = GetDepthStatus(sample);
            GpsGgaStatus = GetGpsGgaStatus(sample);
            GpsVtgStatus = GetGpsVtgStatus(sample);

            // While a real-time measurement runs the indicator steps through its six frames, one per
            // sample.
            DataCollectionStatus = isRealTime && isRunning && sample != null
                ? (DataCollectionStatusType)(sample.SampleNumber % 6)
                : DataCollectionStatusType.Waiting;

            // Missing system status counts as OK, so only a nonzero status code shows a fault.
            var systemOk = rawSample?.SystemStatus == null || rawSample.SystemStatus.SystemStatusCode == 0;
            // The raw data format chooses the icon family, RiverSurveyor or the Sp5 variants, and
            // systemOk chooses OK or fault within it.
            SystemStatus = rawDataFormat == AdcpSessionRawDataFormat.RiverSurveyor
                ? (systemOk ? SystemStatusType.RsOk : SystemStatusType.RsFault)
                : (systemOk ? SystemStatusType.Sp5Ok : SystemStatusType.Sp5Fault);
            // Only PCM code 2 selects Pcm2; any other code, or no status, shows Pcm1.
            PcmStatus = rawSample?.SystemStatus?.PcmStatusCode == 2 ? PcmStatusType.Pcm2 : PcmStatusType.Pcm1;

            // The checks are ordered: playback shows NotAvailable, the internal BLE link overrides
            // the instrument's report, and only then is the reported connect state used, with
            // nonzero meaning connected.
            if (!isRealTime)
                WirelessConnectionStatus = WirelessConnectionStatusType.NotAvailable;
            else if (isInternalBleConnectionUsed)
                WirelessConnectionStatus = WirelessConnectionStatusType.ConnectInternalBle;
            else if (rawSample?.SystemStatus == null)
                WirelessConnectionStatus = WirelessConnectionStatusType.Unknown;
            else
                WirelessConnectionStatus = rawSample.SystemStatus.WirelessConnectState != 0
                    ? WirelessConnectionStatusType.Connect
                    : WirelessConnectionStatusType.Disconnect;
        }

        /// <summary>
        /// The battery is taken as empty at 10.5 V and full at 13 V.
        /// </summary>
        public BatteryVoltageStatusType GetBatteryVoltageStatus(MovingBoatSampleModel sample)
        {
            var voltage = sample?.GetRiverSample()?.Sensors?.BatteryVoltage ?? double.NaN;
            // NaN, zero and negative voltages, as well as a missing sample, raw sample or sensor
            // block, all give NotAvailable.
            if (double.IsNaN(voltage) || voltage <= 0)
                return BatteryVoltageStatusType.NotAvailable;
            // 11.0 V gives 100 × 0.5 / 2.5 = 20, which is Percent20. 10.7 V gives 8, which is
            // Percent10.
            var percent = 100 * (voltage - BatteryEmptyVoltage) / (BatteryFullVoltage - BatteryEmptyVoltage);
            // Voltages below 10.5 V give a negative percent and still land in Percent10. Above 13
            // V the percent exceeds 100 and falls through to Percent100.
            if (percent <= 10)
                return BatteryVoltageStatusType.Percent10;
            if (percent <= 20)
                return BatteryVoltageStatusType.Percent20;
            if (percent <= 40)
                return BatteryVoltageStatusType.Percent40;
            if (percent <= 60)
                return BatteryVoltageStatusType.Percent60;
            if (percent <= 80)
                return BatteryVoltageStatusType.Percent80;
            return BatteryVoltageStatusType.Percent100;
        }

        /// <summary>
        /// The vertical beam is the depth source whenever it has a depth; bottom track only otherwise.
        /// </summary>
        public DepthStatusType GetDepthStatus(MovingBoatSampleModel sample)
        {
            var result = sample?.RiverData?.RiverMoving.PResult;
            // A depth is reported only if the sample also has raw river data.
            if (result == null || sample.GetRiverSample() == null)
                return DepthStatusType.NotAvailable;
            // A vertical-beam depth wins even when a bottom-track depth exists. Zero or negative
            // depths count as absent, so both being absent gives Invalid.
            if (result.VbDepthInM > 0)
                return DepthStatusType.VerticalBeam;
            if (result.BtDepthInM > 0)
                return DepthStatusType.BottomTrack;
            return DepthStatusType.Invalid;
        }

        /// <summary>
        /// Valid when the sample's own bottom track measured a velocity on at least three beams; a
        /// bottom-track depth alone gives ValidDepthOnly.
        /// </summary>
        public BottomTrackStatusType GetBottomTrackStatus(MovingBoatSampleModel sample)
        {
            var rawSample = sample?.GetRiverSample();
            if (rawSample?.Bt == null || sample.RiverData == null)
                return BottomTrackStatusType.NotAvailable;
            // Both a good ping and at least three non-NaN beam velocities are needed. Velocities
            // 0.1, NaN, 0.2 and 0.3 give three, which is Valid; with a second NaN the result drops
            // to the depth check.
            if (rawSample.Bt.GoodPingCount > 0 && rawSample.Bt.Velocity.Count(v => !double.IsNaN(v)) >= 3)
                return BottomTrackStatusType.Valid;
            if (sample.RiverData.RiverMoving.PResult.BtDepthInM > 0)
                return BottomTrackStatusType.ValidDepthOnly;
            return BottomTrackStatusType.Invalid;
        }

        /// <summary>
        /// Follows the GGA fix quality: 0 invalid, 2 differential, 4 and 5 RTK, any other fix
        /// uncorrected.
        /// </summary>
        public GpsGgaStatusType GetGpsGgaStatus(MovingBoatSampleModel sample)
        {
            var gga = sample?.GetRiverSample()?.Gga;
            if (gga == null)
                return GpsGgaStatusType.NotAvailable;
            // Only 0, 2, 4 and 5 have their own case, so codes such as 1 or 3 show as Uncorrected.
            switch (gga.FixQuality)
            {
                case 0:
                    return GpsGgaStatusType.Invalid;
                case 2:
                    return GpsGgaStatusType.Differential;
                case 4:
                case 5:
                    return GpsGgaStatusType.RealTimeKinematic;
                default:
                    return GpsGgaStatusType.Uncorrected;
            }
        }

        /// <summary>
        /// Follows the VTG FAA mode letter: A autonomous, D differential, E estimated.
        /// </summary>
        public GpsVtgStatusType GetGpsVtgStatus(MovingBoatSampleModel sample)
        {
            var vtg = sample?.GetRiverSample()?.Vtg;
            if (vtg == null)
                return GpsVtgStatusType.NotAvailable;
            // FaaMode is compared as a character. Any letter other than A, D or E gives Invalid.
            switch ((char)vtg.FaaMode)
            {
                case 'A':
                    return GpsVtgStatusType.Autonomous;
                case 'D':
                    return GpsVtgStatusType.Differential;
                case 'E':
                    return GpsVtgStatusType.Estimated;
                default:
                    return GpsVtgStatusType.Invalid;
            }
        }
    }
}
