/*
 * Runs a background thread that scans over Bluetooth LE for an RS2 instrument with a given serial
 * number, connects through the modem, and then polls the modem every second to publish Status. The
 * thread starts in the constructor, so callers see Status and connection messages change over time
 * and do not wait for a connection. Once connected, exclusive use of the connection is handed out
 * as a single C4ConnectionHolder or a single AdcpSamplingDriver, both guarded by _syncRoot.
 * CreateSamplingDriver takes the holder itself, so an outstanding holder also blocks sampling.
 */
using CALDAREX.Connect;
using CALDAREX.Connect.Modems;
using CALDAREX.Connect.Scanners;
using CALDAREX.Ycp;
using TalteVan.Framework;
using TalteVan.Framework.HardwareDriver;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals;
using TalteVan.Localization;
using System;
using System.IO;
using System.Threading;
using ConnectionState = TalteVan.Framework.HardwareDriver.Connection.ConnectionState;

namespace TalteVan.Clients.Wpf.Tools
{
    public class TalteVanBleDongleConnectionDriver : ConnectionDriver
    {
        #region Fields

        /// <summary>
        /// A blank or whitespace value leaves the scanner's default modem lookup in place. Any
        /// other value forces the scanner onto this serial port.
        /// </summary>
        private readonly string _optionalWindows7DongleSerialPort;

        /// <summary>
        /// Guards _c4ConnectionHolder and _samplingDriver so that check-then-assign stays atomic
        /// across callers.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Assigned only after a connection attempt fully succeeds, and closed in the worker's
        /// finally block.
        /// </summary>
        private Connection _c4Connection;

        private TaltevanBleModem _bleModem;

        private AdcpSamplingDriver _samplingDriver;

        /// <summary>
        /// Non-null while one caller has exclusive use. A second acquire fails until it is
        /// released.
        /// </summary>
        private C4ConnectionHolder _c4ConnectionHolder;

        #endregion Fields

        #region Constructor, destructor

        /// <summary>
        /// instrumentSerialNumber must not be null because ToUpperInvariant is called on it. The
        /// worker starts at once, so the constructor returns before any scan has run.
        /// </summary>
        public TalteVanBleDongleConnectionDriver(string instrumentSerialNumber, bool allowConnectionsInYBootMode, string windows7DongleSerialPort)
            : base(permitWaitingForInstrumentByUser: true, allowConnectionsInYBootMode)
        {
            _optionalWindows7DongleSerialPort = windows7DongleSerialPort;
            DeviceName = instrumentSerialNumber.ToUpperInvariant();

            Thread connectionThread = new Thread(ConnectionWorker);
            // A background thread does not keep the process alive on shutdown.
            connectionThread.IsBackground = true;
            connectionThread.Start();
        }

        #endregion Constructor, destructor

        #region Public overrides

        public override bool IsSamplingOrUtilitiesOperationInProgress => (_c4ConnectionHolder != null);

        public override C4ConnectionHolder AcquireC4ConnectionHolder()
        {
            PlatformUtilities.DispatcherCheckAccess();

            lock (_syncRoot)
            {
                // The holder captures _c4Connection as it is now, which stays null until the
                // worker has connected.
                if (_c4ConnectionHolder != null)
                    throw new IOException(Lang.Common_InstrumentCurrentlyInUse);

                _c4ConnectionHolder = new C4ConnectionHolder(this, _c4Connection);
                return _c4ConnectionHolder;
            }
        }

        public override void ReleaseC4ConnectionHolder(C4ConnectionHolder holder)
        {
            PlatformUtilities.DispatcherCheckAccess();

            lock (_syncRoot)
            {
                // Clears the single holder slot. Calling this when nothing is held throws.
                if (_c4ConnectionHolder == null)
                    throw new IOException("Already released");

                _c4ConnectionHolder = null;
            }
        }

        public override void UpdateAdcpSessionInfo(C4ConnectionHolder c4ConnectionHolder)
        {
            // Only the holder currently handed out may refresh the session info, which is read
            // over that holder's Ycp channel.
            if (c4ConnectionHolder != _c4ConnectionHolder)
                throw new InvalidOperationException();
            AdcpSessionInfo = new AdcpSessionInfo(c4ConnectionHolder.C4Connection.Ycp);
        }

        public override AdcpSamplingDriver CreateSamplingDriver()
        {
            PlatformUtilities.DispatcherCheckAccess();

            lock (_syncRoot)
            {
                // The lock is re-entrant, so the nested AcquireC4ConnectionHolder can take it
                // again. If that call throws, _samplingDriver stays null.
                if (_samplingDriver != null)
                    throw new IOException(Lang.Common_InstrumentCurrentlyInUse);

                _samplingDriver = new AdcpSamplingDriver(this, AcquireC4ConnectionHolder());
                return _samplingDriver;
            }
        }

        public override void ReleaseSamplingDriver(AdcpSamplingDriver samplingDriver)
        {
            lock (_syncRoot)
            {
                // Passing any driver other than the current one throws. This clears only the
                // driver slot, not _c4ConnectionHolder.
                if (samplingDriver != _samplingDriver)
                    throw new IOException(Lang.Common_InstrumentCurrentlyInUse);

                _samplingDriver = null;
            }
        }

        #endregion Public overrides


        #region Private methods

        private void ConnectionWorker()
        {
            try
            {
                // A successful EstablishInitialConnection sets Status to Connected, which ends
                // this retry loop.
                while (!IsDisposed && Status.State == ConnectionState.Disconnected)
                {
                    try
                    {
                        EstablishInitialConnection();
                    }
                    catch (Exception error) when (C4Helper.IsCommonOrC4Exception(error))
                    {
                        AddConnectionMessage(error.GetUserFriendlyMessage());
                        Thread.Sleep(3000);
                        AddConnectionMessage("");
                    }

                    Thread.Sleep(1000);
                }

                // Reached only after a connection was made or after disposal. It polls until the
                // driver is disposed.
                while (!IsDisposed)
                {
                    TaltevanBleModem.BleModemStats modemStats = _bleModem.ModemStats;

                    // Stats older than 2.5 seconds or an RSSI of 0 count as no reading. The link
                    // is reported as disconnected and is never reconnected from here.
                    if (_bleModem.State.ModemState != TaltevanBleModem.ModemState.Connected ||
                        modemStats.updateTime.AddSeconds(2.5) < DateTime.Now || modemStats.rssiDbm == 0)
                    {
                        // Example: stats last updated 3 seconds ago fail the 2.5-second check and
                        // give Disconnected. A fresh RSSI of -80 gives Connected with Good.
                        Status = new ConnectionStatus(ConnectionState.Disconnected, double.NaN, ConnectionHealth.NotAvailable);
                    }
                    else
                    {
                        Status = new ConnectionStatus(ConnectionState.Connected, modemStats.rssiDbm, GetConnectionHealthFromRssi(modemStats.rssiDbm));
                    }

                    Thread.Sleep(1000);
                }
            }
            finally
            {
                try
                {
                    // Errors from closing are swallowed so the thread ends quietly.
                    _c4Connection?.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Only intended to be used from ConnectionWorker() thread. MUST leave driver in a fully usable state.
        /// </summary>
        private void EstablishInitialConnection()
        {
            AddConnectionMessage(Lang.Enum_ConnectionStatus_AttemptingToEstablishConnection);

            BluetoothLeScanner scanner = new BluetoothLeScanner();
            if (!string.IsNullOrWhiteSpace(_optionalWindows7DongleSerialPort))
            {
                // There is no windows API to use to enumerate the potential matching ports. This method is intended for
                // use in Windows 7 until Win7 support is git rid of, so basic forced Windows 7 friendly prop seems adequate
                scanner.ModemAddress = new ConnectionAddress(ConnectionType.Serial, _optionalWindows7DongleSerialPort, 0, 0, "", false);
            }

            ConnectionInfo foundConnectionInfo = null;
            // The handler can run many times during a scan. Only the first matching result is
            // kept, and later ones are ignored.
            scanner.ScanConnectionHandler += delegate (ConnectionInfo connectionInfo)
            {
                if (foundConnectionInfo != null)
                    return;

                // If the instrument just disconnected, it's bluetooth stack might still report it as available, even
                // if open is attempted, it will fail, so we need to state State == ConnectionState.SensorFound (not just
                // having been discovered)
                if (connectionInfo.State != CALDAREX.Connect.ConnectionState.SensorFound)
                    return;

                // Filter row by model name and serial number
                // Make sure we are only attempting to connect to what the UI expical us to connect to
                if (connectionInfo.InstrumentType != "RS2")
                    return;
                // DeviceName is already upper case, and the comparison ignores case anyway.
                if (!connectionInfo.SerialNumber.Equals(DeviceName, StringComparison.OrdinalIgnoreCase))
                    return;

                foundConnectionInfo = connectionInfo;
            };

            scanner.Start();
            try
            {
                // Polls every 100 ms for up to 10 seconds. It stops early on disposal, on a
                // scanner error, or once a match is found.
                DateTime scanEnd = DateTime.UtcNow.AddSeconds(10);
                while (!IsDisposed && DateTime.UtcNow < scanEnd && scanner.Error == null && foundConnectionInfo == null)
                {
                    Thread.Sleep(100);
                }

                // The scan is stopped before connecting. The finally block repeats the stop for
                // paths that throw earlier.
                scanner.Stop();
                scanner.WaitStopped();

                if (IsDisposed)
                {
                    throw new IOException(Lang.Common_CanceledByUser);
                }
                // Only this message text is mapped to a missing dongle. Any other scanner error
                // without a match is reported as instrument not found below.
                if (scanner.Error != null && scanner.Error.Message.Contains("modem not found"))
                {
                    throw new IOException(Lang.Connect_TalteVanBleModemNotFound);
                }

                if (foundConnectionInfo == null)
                {
                    throw new IOException(Lang.Connect_InstrumentNotFound);
                }

                AddConnectionMessage(Lang.Connect_InstrumentFound);

                // Once found, attempt the connection
                Connection connection = Connection.Connect(foundConnectionInfo.ConnectionAddress, foundConnectionInfo.ModemAddress);

                try
                {
                    TaltevanBleModem bleModem = connection.Modem as TaltevanBleModem;
                    if (bleModem == null)
                        throw new IOException("TalteVan BLE modem identification failed");
                    // This snapshot supplies the RSSI for the first Connected status.
                    TaltevanBleModem.BleModemState modemState = bleModem.State;

                    if (bleModem.State.ModemState != TaltevanBleModem.ModemState.Connected)
                        throw new IOException(Lang.Common_OperationFailed);

                    if (!AllowConnectionsInYBootMode)
                    {
                        AddConnectionMessage(Lang.Connect_IdentifyingSystem);

                        // Unless Y-boot connections are allowed, the code sends STOP, waits on one
                        // reply line with a limit of 350, then reads the session info.
                        connection.Ycp.WriteLine("STOP");
                        connection.Ycp.ReadLine(350);
                        AdcpSessionInfo = new AdcpSessionInfo(connection.Ycp);
                    }

                    // The fields are set only after every check has passed, so a failed attempt
                    // leaves the driver unchanged. Setting Status to Connected also ends the
                    // worker's retry loop.
                    _c4Connection = connection;
                    _bleModem = bleModem;
                    Status = new ConnectionStatus(ConnectionState.Connected,
                        modemState.RssiDbm, GetConnectionHealthFromRssi(modemState.RssiDbm));

                    AddConnectionMessage(Lang.Enum_ConnectionStatus_Connected);
                }
                catch (Exception error) when (C4Helper.IsCommonOrC4Exception(error))
                {
                    try
                    {
                        // The failed connection is closed before rethrowing, so the worker can
                        // retry cleanly. Exceptions outside the filter skip this close.
                        connection.Close();
                    }
                    catch (Exception)
                    { }

                    throw;
                }
            }
            finally
            {
                scanner.Stop();
                scanner.WaitStopped();
            }
        }

        /// <summary>
        /// Example: -70 gives Excellent, -71 and -85 give Good, -86 gives Poor. 0 is treated as no
        /// reading.
        /// </summary>
        private ConnectionHealth GetConnectionHealthFromRssi(int rssi)
        {
            if (rssi == 0)
                return ConnectionHealth.NotAvailable;
            if (rssi >= -70)
                return ConnectionHealth.Excellent;
            if (rssi >= -85)
                return ConnectionHealth.Good;
            return ConnectionHealth.Poor;
        }

        protected override void Dispose(bool isDisposing)
        {
            // The worker checks IsDisposed in its loops and closes the connection in its finally
            // block as it exits.
            base.Dispose(isDisposing);
        }

        #endregion Private methods
    }
}
