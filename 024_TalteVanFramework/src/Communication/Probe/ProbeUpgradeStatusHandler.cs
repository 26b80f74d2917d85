using System;
using System.Globalization;
using System.Threading;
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

        public ErrorHandler ErrorHandler { get { return errorInfo => Error(errorInfo.ErrorCode, errorInfo.ErrorMessage); } }

        /// <summary>
        /// The firmware loader polls this handle (WaitOne(0)); it reads as set when CheckAbort
        /// asks to abort.
        /// </summary>
        public WaitHandle AbortEvent { get { return new AbortCheckWaitHandle(this); } }

        private sealed class AbortCheckWaitHandle : WaitHandle
        {
            private readonly IAbortHandler _abortHandler;

            public AbortCheckWaitHandle(IAbortHandler abortHandler)
            {
                _abortHandler = abortHandler;
            }

            public override bool WaitOne(int millisecondsTimeout)
            {
                return _abortHandler.CheckAbort(millisecondsTimeout);
            }
        }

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
        /// Requests an abort only when the probe is no longer wanted (mode Off) and the percent has not changed
        /// for more than 7 seconds. The time starts at its default value, so before the first
        /// Progress call only the mode check matters.
        /// </summary>
        public bool CheckAbort(int milliseconds)
        {
            return _probeCommunicator.Mode == ProbeOperationMode.Off
                   && _lastProgressReportTime.AddSeconds(7) < DateTime.UtcNow;
        }

        public void Error(uint code, string message)
        {
            _platformDependencies.SendSystemNotification("ADV driver error: (" + code.ToString(NumberFormatInfo.InvariantInfo) + ") " + message);
        }
    }
}
