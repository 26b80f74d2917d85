using System;
using System.IO;
using System.Threading;
using CALDAREX.Connect;
using TalteVan.Framework;
using TalteVan.Framework.HardwareDriver;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals;
using TalteVan.Localization;
using ConnectionState = TalteVan.Framework.HardwareDriver.Connection.ConnectionState;

namespace TalteVan.Clients.Wpf.Tools
{
    /// <summary>
    /// A connection driver using Bluetooth Gatt for serial communications.
    /// </summary>
    public class BleConnectionDriver : ConnectionDriver
    {
        #region Member variables

        private readonly long _bluetoothAddress;
        private BleGattCommunicator _gattCommunicator;
        private CALDAREX.Connect.Connection _c4Connection;
        private AdcpSamplingDriver _samplingDriver;
        private C4ConnectionHolder _c4ConnectionHolder;

        private readonly object _syncRoot = new object();

        #endregion Member variables

        /// <summary>
        /// Initializes a new instance of the <see cref="BleConnectionDriver"/> class.
        /// </summary>
        /// <param name="instrumentSerialNumber">The instrument serial number.</param>
        /// <param name="allowConnectionsInYBootMode">Whether to attempt connection in Y-Boot mode.</param>
        /// <param name="bluetoothAddress">The Bluetooth address of the instrument.</param>
        public BleConnectionDriver(string instrumentSerialNumber, bool allowConnectionsInYBootMode, long bluetoothAddress)
            : base(true, allowConnectionsInYBootMode)
        {
            DeviceName = instrumentSerialNumber.ToUpperInvariant();
            _bluetoothAddress = bluetoothAddress;

            // The worker runs as a background thread so it never keeps the process alive. It
            // starts as soon as the driver is constructed.
            new Thread(ConnectionWorker) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Gets a value indicating whether the initial connection attempt has failed.
        /// </summary>
        /// <returns>
        /// True when the initial connection attempt failed, false otherwise.
        /// </returns>
        public bool IsInitialBleConnectionFailed { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a sampling or utilities operation is in progress.
        /// </summary>
        /// <value>
        /// True if sampling or utilities operation is in progress, false otherwise.
        /// </value>
        public override bool IsSamplingOrUtilitiesOperationInProgress => _c4ConnectionHolder != null;

        #region ConnectionDriver members

        /// <summary>
        /// Acquires the <see cref="C4Connection"/> for use. Throws an exception if already in use.
        /// </summary>
        /// <returns>
        /// The acquired <see cref="C4Connection"/>.
        /// </returns>
        public override C4ConnectionHolder AcquireC4ConnectionHolder()
        {
            PlatformUtilities.DispatcherCheckAccess();

            lock (_syncRoot)
            {
                if (_c4ConnectionHolder != null)
                    throw new IOException(Lang.Common_InstrumentCurrentlyInUse);

                // At most one holder exists at a time, and it wraps whatever _c4Connection is
                // current when it is acquired.
                _c4ConnectionHolder = new C4ConnectionHolder(this, _c4Connection);
                return _c4ConnectionHolder;
            }
        }

        /// <summary>
        /// Releases the <see cref="C4Connection"/> for use by others. Throws an exception if has not been acquired.
        /// </summary>
        /// <param name="holder">The connection holder.</param>
        public override void ReleaseC4ConnectionHolder(C4ConnectionHolder holder)
        {
            PlatformUtilities.DispatcherCheckAccess();

            lock (_syncRoot)
            {
                if (_c4ConnectionHolder == null)
                    throw new IOException("Already released");

                _c4ConnectionHolder = null;
            }
        }

        /// <summary>
        /// Updates the adcp session information.
        /// </summary>
        /// <param name="c4ConnectionHolder">The c4 connection holder.</param>
        public override void UpdateAdcpSessionInfo(C4ConnectionHolder c4ConnectionHolder)
        {
            // Only the holder currently issued by this driver may refresh the session info.
            if (c4ConnectionHolder != _c4ConnectionHolder)
                throw new InvalidOperationException();

            AdcpSessionInfo = new AdcpSessionInfo(c4ConnectionHolder.C4Connection.Ycp);
        }

        /// <summary>
        /// Creates a new <see cref="AdcpSamplingDriver"/> that uses the current connection.
        /// </summary>
        /// <returns>
        /// A new sampling driver instance.
        /// </returns>
        /// <exception cref="IOException">If called while a sampling driver is already active - access current from the IMS instance.</exception>
        public override AdcpSamplingDriver CreateSamplingDriver()
        {
            PlatformUtilities.DispatcherCheckAccess();

            lock (_syncRoot)
            {
                if (_samplingDriver != null)
                    throw new IOException(Lang.Common_InstrumentCurrentlyInUse);

                // The sampling driver takes the connection holder itself. If a holder is already
                // out, AcquireC4ConnectionHolder throws and _samplingDriver stays null.
                // Re-entering _syncRoot on the same thread is allowed by lock.
                _samplingDriver = new AdcpSamplingDriver(this, AcquireC4ConnectionHolder());
                return _samplingDriver;
            }
        }

        /// <summary>
        /// Releases the sampling driver; it should no longer be used in
        /// the application. Throws an exception if the driver is not currently active.
        /// </summary>
        /// <param name="samplingDriver">The sampling driver.</param>
        /// <exception cref="System.IO.IOException"></exception>
        public override void ReleaseSamplingDriver(AdcpSamplingDriver samplingDriver)
        {
            lock (_syncRoot)
            {
                if (samplingDriver != _samplingDriver)
                    throw new IOException(Lang.Common_InstrumentCurrentlyInUse);

                // This clears only the sampling-driver slot. The connection holder is freed
                // separately through ReleaseC4ConnectionHolder.
                _samplingDriver = null;
            }
        }

        #endregion ConnectionDriver members

        private void ConnectionWorker()
        {
            try
            {
                while (!IsDisposed && Status.State == ConnectionState.Disconnected)
                {
                    // Attempt to establish initial connection:
                    try
                    {
                        AddConnectionMessage(Lang.Enum_ConnectionStatus_AttemptingToEstablishConnection);
                        // Disposal is checked again after each step that can block, so a disposed
                        // driver never publishes a new status.
                        if (IsDisposed)
                            return;

                        EstablishInitialConnection(false);
                        if (IsDisposed)
                            return;

                        // A null connection here means the very first attempt failed before any
                        // connection object existed. The worker then exits for good, and the
                        // finally block disposes the communicator, so there are no further
                        // retries.
                        if (_c4Connection == null)
                        {
                            // special case condition set only on the first connection failure
                            IsInitialBleConnectionFailed = true;
                            return;
                        }

                        // We have a connection, but if we are not allowed to work with instruments in Y-Boot mode,
                        // then we need to enter the session and check the mode; if not in estimator mode, shutdown:
                        if (!AllowConnectionsInYBootMode)
                        {
                            AddConnectionMessage(Lang.Connect_IdentifyingSystem);
                            AdcpSessionInfo = new AdcpSessionInfo(_c4Connection.Ycp);
                        }

                        AddConnectionMessage(Lang.Enum_ConnectionStatus_Connected);
                        Status = new ConnectionStatus(ConnectionState.Connected, double.NaN, ConnectionHealth.Good);
                    }
                    catch (Exception ex) when (C4Helper.IsCommonOrC4Exception(ex))
                    {
                        // Worker can't do anything about some type of exceptions; normally thrown by its
                        // methods when its connection or such is disposed.
                        AddConnectionMessage(FrameworkUtilities.GetUserFriendlyMessage(ex));
                        AddConnectionMessage("");

                        // dispose of the communicator:
                        _gattCommunicator.Dispose();
                    }
                    // Wait one second between connection attempts and between health checks.
                    Thread.Sleep(1000);
                }

                while (!IsDisposed)
                {
                    // Reconnect when either the link or the GATT service is lost. Reconnect reuses
                    // the same communicator and _c4Connection, and
                    // EstablishInitialConnection(true) keeps retrying until it succeeds or the
                    // driver is disposed.
                    if (!_gattCommunicator.IsConnected || !_gattCommunicator.IsGattDeviceServiceAvailable)
                    {
                        Status = new ConnectionStatus(ConnectionState.Connecting, double.NaN, ConnectionHealth.Good);
                        EstablishInitialConnection(true);
                    }
                    else
                        Status = new ConnectionStatus(ConnectionState.Connected, double.NaN, ConnectionHealth.Good);
                    Thread.Sleep(1000);
                }
            }
            finally
            {
                // This runs on every exit from the worker, including the early returns, and
                // tolerates a communicator that was never created.
                _gattCommunicator?.Dispose();
            }
        }

        /// <summary>
        /// Attempts to establish initial connection.
        /// </summary>
        private void EstablishInitialConnection(bool reconnect)
        {
            while (!IsDisposed)
            {
                try
                {
                    // Open the Bluetooth connection:
                    AddConnectionMessage(Lang.Enums_ConnectionState_Connecting);

                    if (reconnect)
                        _gattCommunicator.Reconnect(_bluetoothAddress);
                    else
                    {
                        _gattCommunicator = new BleGattCommunicator(_bluetoothAddress);
                        // The C4 connection runs over the communicator's stream and is addressed
                        // as a serial connection by the upper-cased serial number.
                        _c4Connection = CALDAREX.Connect.Connection.Create(_gattCommunicator.CommunicationStream, new ConnectionAddress(ConnectionType.Serial, DeviceName));
                    }
                    break;
                }
                catch (Exception ex) when (C4Helper.IsCommonOrC4Exception(ex))
                {
                    AddConnectionMessage(ex.Message);
                    // Use a short pause between retries inside a single establishing attempt.
                    Thread.Sleep(100);
                    // Keep retrying only when reconnecting or when a connection object already
                    // exists. On a first attempt with no connection, break so the caller sees a
                    // null _c4Connection.
                    if (reconnect || _c4Connection != null)
                        continue;

                    break;
                }
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
        }
    }
}
