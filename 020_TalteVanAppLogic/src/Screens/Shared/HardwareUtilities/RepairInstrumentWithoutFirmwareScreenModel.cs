/*
 * Drives a screen that reinstalls firmware on an instrument, chosen by a typed serial number, from
 * a file chosen by its path. Edits to the serial number and path fields raise property-changed
 * events that refresh the derived file name and the IsReadyToStart flag. RepairFirmware gets a
 * connection driver for the serial number from the injected function and waits on a worker thread
 * for it to connect. It then runs the firmware loader over that connection and reports progress
 * and cancellation through BusyStatus. Dispose sets a flag that the worker polls, so disposing the
 * screen ends a pending connect wait.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CALDAREX.Fls;
using TalteVan.AppLogic.Screens.Controls;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities
{
    public class RepairInstrumentWithoutFirmwareScreenModel : ScreenModelBase, IDisposable
    {
        /// <summary>
        /// Maps a serial number to a connection driver; RepairFirmware disposes the returned driver
        /// when the attempt ends.
        /// </summary>
        private readonly Func<string, ConnectionDriver> _getConnectionDriverFunc;

        private bool _isReadyToStart;

        private bool _isDisposed;

        public StringTextField FirmwareFileName { get; }

        public StringTextField FirmwareFilePath { get; }

        public StringTextField SerialNumber { get; }

        public bool IsReadyToStart
        {
            get => _isReadyToStart;
            private set => SetProperty(ref _isReadyToStart, value);
        }

        public BusyStatusModel BusyStatus { get; }

        /// <summary>
        /// True only when all three text fields are non-empty; both field listeners call it.
        /// </summary>
        private void UpdateIsReadyToStart()
        {
            IsReadyToStart = !string.IsNullOrEmpty(SerialNumber.Text)
                && !string.IsNullOrEmpty(FirmwareFilePath.Text)
                && !string.IsNullOrEmpty(FirmwareFileName.Text);
        }

        public async Task<object> RepairFirmware()
        {
            // The values are captured up front so the worker thread uses what was entered at
            // start, even if the fields change later.
            string firmwareFilePathCached = FirmwareFilePath.Text;

            if (string.IsNullOrEmpty(firmwareFilePathCached))
            {
                throw new InvalidOperationException("Empty FirmwareFilePath");
            }

            string serialNumberCached = SerialNumber.Text;

            if (string.IsNullOrEmpty(serialNumberCached))
            {
                throw new InvalidOperationException("Empty SerialNumber");
            }

            OperationStatusHandler operationStatusHandler = HardwareUtilitiesHelper.GetOperationStatusHandler(BusyStatus);

            try
            {
                // The abort callback ties the busy UI to the same status handler that the firmware
                // loader receives.
                using var _ = new UIBlockingOperation(
                    BusyStatus,
                    Lang.Common_Connecting,
                    true,
                    operationStatusHandler.Abort);

                await Task.Run(() =>
                {
                    // Wait for driver instance
                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        BusyStatus.SetMessage(Lang.Common_Connecting);
                    });

                    ConnectionDriver connectionDriver = _getConnectionDriverFunc(serialNumberCached);

                    try
                    {
                        // Polls every 100 ms while the driver is connecting. Disposal or user
                        // cancellation ends the wait with an IOException, which the outer catch
                        // wraps.
                        while (
                            connectionDriver.Status.State == ConnectionState.Connecting)
                        {
                            Thread.Sleep(100);

                            if (_isDisposed || BusyStatus.IsCanceled)
                            {
                                throw new IOException(Lang.Common_CanceledByUser);
                            }

                            foreach (string message in connectionDriver.GetPendingConnectionMessages())
                            {
                            }
                        }

                        // Any state other than Connected after the wait counts as a failed
                        // operation.
                        if (connectionDriver.Status.State != ConnectionState.Connected)
                        {
                            throw new IOException(Lang.Common_OperationFailed);
                        }

                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            BusyStatus.SetMessage(Lang.HardwareUtilities_FirmwareUpgrade);
                        });

                        using C4ConnectionHolder c4ConnectionHolder = connectionDriver.AcquireC4ConnectionHolder();

                        // The holder from the using declaration above is disposed at the end of
                        // this try block, before the finally disposes the driver.
                        var firmwareLoader = new FirmwareLoader(c4ConnectionHolder.C4Connection.Ycp);

                        firmwareLoader.UpgradeFirmware(firmwareFilePathCached, operationStatusHandler);

                        c4ConnectionHolder.UpdateAdcpSessionInfo();

                        if (_isDisposed || BusyStatus.IsCanceled)
                        {
                            throw new IOException(Lang.Common_CanceledByUser);
                        }

                        // An instrument still in boot mode after the upgrade is reported as a
                        // failure.
                        if (connectionDriver.IsInstrumentInYBootMode)
                        {
                            throw new IOException(Lang.Common_OperationFailed);
                        }
                    }
                    finally
                    {
                        connectionDriver.Dispose();
                    }
                });
            }
            catch (Exception e)
            {
                // Every failure, including the IOExceptions above, reaches the caller as an
                // InvalidOperationException. Its message depends only on whether the user
                // cancelled, and the original exception is kept as the inner exception.
                throw new InvalidOperationException(BusyStatus.IsCanceled ? Lang.Common_CanceledByUser : Lang.Common_OperationFailed, e);
            }
            finally
            {
                BusyStatus.FinishUIBlockingOperation();
            }

            // No value is produced; the object return type only gives the method its Task<object>
            // shape.
            return null;
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            // Clears the shared connection driver when an operation is still running or the
            // settings require disconnecting after each operation.
            if (BusyStatus.IsBusy || AppLogicSettings.DisconnectFromInstrumentAfterEachOperation)
            {
                AppLogicContext.Connection.ConnectionDriver = null;
            }
        }

        private void ListenFirmwareFilePathChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName.IsNullOrValue(nameof(InputField<string>.Text)))
            {
                // Derives the file name field from the path, so a path ending in "fw.bin" yields
                // "fw.bin"; an empty path clears the field.
                FirmwareFileName.SetNativeValue(string.IsNullOrEmpty(FirmwareFilePath.Text) ? "" : Path.GetFileName(FirmwareFilePath.Text));

                UpdateIsReadyToStart();
            }
        }

        private void ListenSerialNumberChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName.IsNullOrValue(nameof(InputField<string>.Text)))
            {
                UpdateIsReadyToStart();
            }
        }

        public RepairInstrumentWithoutFirmwareScreenModel(Func<string, ConnectionDriver> getConnectionDriverFunc)
            : base(Lang.HardwareUtilities_RepairInstrument)
        {
            SerialNumber = new StringTextField(Lang.InstrumentInfo_SerialNumber, 1);

            FirmwareFilePath = new StringTextField(Lang.HardwareUtilities_FirmwareFile, 1);

            FirmwareFileName = new StringTextField(Lang.HardwareUtilities_FirmwareFileName);

            BusyStatus = new BusyStatusModel();

            // The subscriptions are made after all three fields exist, because each listener reads
            // those fields through UpdateIsReadyToStart.
            SerialNumber.PropertyChanged += ListenSerialNumberChanged;
            FirmwareFilePath.PropertyChanged += ListenFirmwareFilePathChanged;

            _getConnectionDriverFunc = getConnectionDriverFunc;
        }
    }
}
