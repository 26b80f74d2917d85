using System;
using System.Globalization;
using CALDAREX;
using TalteVan.Localization;

namespace TalteVan.Framework.Communication.Probe
{
    /// <summary>
    /// Receives status, abort checks and driver errors while probe firmware is upgraded, and
    /// reports them as system notifications.
    /// </summary>
    public sealed class ProbeUpgradeStatusHandler : IStatusHandler, IAbortHandler, IErrorHandler
    {
        private readonly ProbeCommunicator _probeCommunicator;
        private readonly IProbeCommunicatorPlatformDependencies _platformDependencies;
        private int _lastProgress;
        private DateTime _lastProgressReportTime;

        public ProbeUpgradeStatusHandler(ProbeCommunicator probeCommunicator, IProbeCommunicatorPlatformDependencies platformDependencies)
        {
            _probeCommunicator = probeCommunicator;
            _platformDependencies = platformDependencies;
        }

        public void Done(bool success)
        {
            _platformDependencies.SendSystemNotification(success ? Lang.HH_ProbeUpgrade_Success : Lang.HH_ProbeUpgrade_Fail);
        }

        public IErrorHandler ErrorHandler { get { return this; } }

        public void Progress(int current, int total)
        {
            // Percent complete in whole numbers, rounded down by integer division: 37 of 120
            // blocks gives 30. A total of zero throws DivideByZeroException.
            int memory = current * 100 / total;
            // The stall timer restarts on any change of percent, even a drop, so only a percent
            // that stays the same counts as no progress.
            if (memory != _lastProgress)
                _lastProgressReportTime = DateTime.UtcNow;

            // The shown percent never goes back, even when a later call reports a lower value.
            if (_lastProgress < memory)
                _lastProgress = memory;

            _platformDependencies.SendSystemNotification(
                Lang.HH_ProbeUpgrade_UpgradingProbeFirmware + "\r\n" +
                _lastProgress.ToString(NumberFormatInfo.InvariantInfo) + "%",
                4500);
        }

        public void StartOperation(string name)
        {
            // Do nothing
        }

        public void StatusMessage(string text)
        {
            // Do nothing
        }

        /// <summary>
        /// Requests an abort only when the probe mode is Unknown and the percent has not changed
        /// for more than 7 seconds. The time starts at its default value, so before the first
        /// Progress call only the mode check matters.
        /// </summary>
        public bool CheckAbort(int milliseconds)
        {
            return _probeCommunicator.Mode == ProbeMode.Unknown
                   && _lastProgressReportTime.AddSeconds(7) < DateTime.UtcNow;
        }

        public void Error(uint code, string message)
        {
            _platformDependencies.SendSystemNotification("ADV driver error: (" + code.ToString(NumberFormatInfo.InvariantInfo) + ") " + message);
        }
    }
}
