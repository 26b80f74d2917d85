/*
 * Runs instrument utilities that need a real C4 connection. The constructor checks the current
 * connection and takes a C4 connection holder. Firmware upgrade and INI configuration save or load
 * then run on the thread pool against its Ycp interface while a BusyStatus block is held.
 * HardwareUtilitiesHelper turns progress reports from these operations into UI-thread updates of
 * the busy indicator, and Dispose releases the holder and may drop the connection driver.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CALDAREX.Fls;
using CALDAREX.Systems.Taltevan;
using CALDAREX.Ycp;
using TalteVan.AppLogic.Screens.Controls;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities
{
    internal static class HardwareUtilitiesHelper
    {
        /// <summary>
        /// Only progress reports are handled. The percentage is raised but never lowered, and
        /// reports are ignored once the status is no longer busy, so a late 40 arriving after 55
        /// leaves 55 shown.
        /// </summary>
        public static OperationStatusHandler GetOperationStatusHandler(BusyStatusModel busyStatus)
        {
            return new OperationStatusHandler((handler, reportType) =>
            {
                if (reportType is OperationStatusHandlerReportType.ReportProgress)
                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        if (busyStatus.IsBusy && busyStatus.ProgressPercent < handler.ReportedProgressPercent)
                            busyStatus.ProgressPercent = handler.ReportedProgressPercent;
                    });
            });
        }
    }

    public sealed class HardwareUtilitiesScreenModel : ScreenModelBase, IDisposable
    {
        private readonly C4ConnectionHolder _c4ConnectionHolder;
        private bool _isDisposed;

        public BusyStatusModel BusyStatus { get; } = new BusyStatusModel();

        public HardwareUtilitiesScreenModel() : base(Lang.HardwareUtilities_Title)
        {
            ConnectionDriver? connection = AppLogicContext.Connection.ConnectionDriver;

            // Each failed precondition throws an IOException with a localized message before any
            // connection holder is acquired.
            if (connection is null || AppLogicContext.Connection.Status.State is ConnectionState.Disconnected)
                throw new IOException(Lang.Common_InstrumentNotConnected);

            if (connection.IsSamplingOrUtilitiesOperationInProgress)
                throw new IOException(Lang.Common_InstrumentCurrentlyInUse);

            if (!connection.IsC4ConnectionBased)
                throw new IOException(Lang.Common_SimulatedConnectionDoesNotSupportUtilities);

            // The holder is kept until Dispose; the compass flag is read from its session info
            // once, here.
            _c4ConnectionHolder = connection.AcquireC4ConnectionHolder();
            HasCompass = _c4ConnectionHolder.AdcpSessionInfo.RiverSystem.HasCompass;
        }

        public C4ConnectionHolder C4ConnectionHolder => _c4ConnectionHolder;

        public bool HasCompass { get; }

        public async Task<object?> UpgradeFirmware(string firmwareFilePath)
        {
            OperationStatusHandler h = HardwareUtilitiesHelper.GetOperationStatusHandler(BusyStatus);

            // h.Abort is given to the blocking operation, tying its cancel action to the firmware
            // loader.
            using var block = new UIBlockingOperation(BusyStatus, Lang.HardwareUtilities_FirmwareUpgrade, true, h.Abort);
            // Any failure is rewrapped as an IOException whose message says whether the user
            // cancelled; the original exception is kept as the inner exception.
            try
            {
                await Task.Run(() =>
                {
                    var upgradeFirmware = new FirmwareLoader(_c4ConnectionHolder.C4Connection.Ycp);
                    upgradeFirmware.UpgradeFirmware(firmwareFilePath, h);
                    // Session info is refreshed after the upgrade because the instrument now runs
                    // new firmware.
                    _c4ConnectionHolder.UpdateAdcpSessionInfo();
                });
            }
            catch (Exception e) { throw new IOException(BusyStatus.IsCanceled ? Lang.Common_CanceledByUser : Lang.Common_OperationFailed, e); }

            return null;
        }

        public async Task<object?> SaveInstrumentConfigurationToIniFile(string configurationFilePath)
        {
            using var block = new UIBlockingOperation(BusyStatus, Lang.HardwareUtilities_SaveConfiguration);
            // Runs on the thread pool. Unlike UpgradeFirmware, exceptions reach the caller
            // unwrapped.
            await Task.Run(() => ConfigurationLoader.SaveConfigurationToIniFile(_c4ConnectionHolder.C4Connection.Ycp, configurationFilePath));
            return null;
        }

        public async Task<object?> LoadInstrumentConfigurationFromIniFile(string configurationFilePath)
        {
            using var block = new UIBlockingOperation(BusyStatus, Lang.HardwareUtilities_LoadConfiguration);
            await Task.Run(() => ConfigurationLoader.LoadConfigurationFromIniFile(_c4ConnectionHolder.C4Connection.Ycp, configurationFilePath, null));
            return null;
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            // Read before the holder is disposed. If an operation is still running when the screen
            // closes, the shared connection driver is cleared; it is also cleared when the setting
            // asks to disconnect after every operation.
            bool resetConnectionOnDispose = BusyStatus.IsBusy;
            _c4ConnectionHolder.Dispose();
            if (resetConnectionOnDispose || AppLogicSettings.DisconnectFromInstrumentAfterEachOperation)
                AppLogicContext.Connection.ConnectionDriver = null;
        }
    }
}
