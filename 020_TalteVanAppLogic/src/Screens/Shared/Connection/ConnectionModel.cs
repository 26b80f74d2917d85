/*
 * Tracks the current hardware connection driver and exposes its status, system info and a rolling
 * log of connection-progress messages. Assigning a driver disposes the previous one, moves the
 * StatusChanged subscription to the new one and refreshes all derived state. Status events
 * arriving from any thread are marshalled to the dispatcher before UpdateStatus runs. While not
 * connected, pending driver messages are appended to the log, which is trimmed to about 1000
 * characters; once connected, the log is cleared.
 */
using System;
using System.Linq;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;

namespace TalteVan.AppLogic.Screens.Shared.Connection
{
    public class ConnectionModel : ModelBase
    {
        #region Private members

        private ConnectionDriver _connectionDriver;

        /// <summary>
        /// Starts with the same disconnected status that UpdateStatus falls back to when there is
        /// no driver.
        /// </summary>
        private ConnectionStatus _healthStatus = new ConnectionStatus(ConnectionState.Disconnected, double.NaN, ConnectionHealth.NotAvailable);
        private SystemInformation _systemInfo;

        private string _connectingMessagesLog;

        #endregion

        #region Properties

        /// <summary>
        /// Connection driver to use.
        /// </summary>
        public ConnectionDriver ConnectionDriver
        {
            get { return _connectionDriver; }
            set
            {
                if (_connectionDriver == value)
                {
                    return;
                }

                // The old driver is unsubscribed before it is disposed, so it can no longer update
                // this model.
                if (_connectionDriver != null)
                {
                    _connectionDriver.StatusChanged -= StatusChanged;
                    _connectionDriver.Dispose();
                }

                // Log messages belong to a single connection attempt, so they are dropped when the
                // driver changes.
                ConnectingMessagesLog = null;
                SetProperty(ref _connectionDriver, value);

                if (_connectionDriver != null)
                {
                    _connectionDriver.StatusChanged += StatusChanged;

                    var lastResult = AppLogicContext.LastSystemTestPerformed?.InstrumentSerialNumber;
                    var newInstrument = _connectionDriver.AdcpSessionInfo?.SystemInfo.SerialNumber;
                    // A stored system test is kept only for the same serial number; if both are
                    // null, they compare equal and nothing is reset.
                    if (lastResult != newInstrument)
                    {
                        AppLogicContext.LastSystemTestPerformed = SystemTest.Blank;
                    }
                }

                NotifyPropertyChanged(nameof(DeviceName));
                UpdateStatus();
            }
        }

        /// <summary>
        /// The name of the currently connected device.
        /// </summary>
        public string DeviceName => _connectionDriver?.DeviceName;

        /// <summary>
        /// Shortcut to <see cref="ConnectionDriver.Status"/>
        /// </summary>
        public ConnectionStatus Status
        {
            get { return _healthStatus; }
            private set { SetProperty(ref _healthStatus, value); }
        }

        /// <summary>
        /// Current system info, if a connection has been established.
        /// </summary>
        public SystemInformation SystemInfo
        {
            get { return _systemInfo; }
            private set { SetProperty(ref _systemInfo, value); }
        }

        /// <summary>
        /// Messages for a connection in progress, if any.
        /// </summary>
        public string ConnectingMessagesLog
        {
            get { return _connectingMessagesLog; }
            private set { SetProperty(ref _connectingMessagesLog, value); }
        }

        private bool _isInternalBleConnectionUsed;
        /// <summary>
        /// True if the connection is via Bluetooth over internal module
        /// </summary>
        public bool IsInternalBleConnectionUsed
        {
            get { return _isInternalBleConnectionUsed; }
            set { SetProperty(ref _isInternalBleConnectionUsed, value); }
        }

        #endregion

        private void UpdateStatus()
        {
            Status = _connectionDriver?.Status ?? new ConnectionStatus(ConnectionState.Disconnected, double.NaN, ConnectionHealth.NotAvailable);
            SystemInfo = _connectionDriver?.AdcpSessionInfo?.SystemInfo;

            // Once connected, the progress log is no longer needed; the null check avoids a
            // needless property change.
            if (Status.State == ConnectionState.Connected)
            {
                if (_connectingMessagesLog != null)
                {
                    ConnectingMessagesLog = null;
                }
            }
            else
            {
                var pending = _connectionDriver?.GetPendingConnectionMessages();
                if (pending != null && pending.Any())
                {
                    // New messages are added after the existing log, each ending in CRLF.
                    var sofar = _connectingMessagesLog ?? "";

                    foreach (var msg in pending)
                    {
                        sofar += msg + "\r\n";
                    }

                    // Whole lines are dropped from the front until at most 1000 characters remain;
                    // for example, 1030 characters with a 40-character first line become 990. A
                    // log with no separator stops the loop as it is.
                    while (sofar.Length > 1000)
                    {
                        const string sep = "\r\n";
                        var ix = sofar.IndexOf(sep, StringComparison.OrdinalIgnoreCase);
                        if (ix < 0)
                        {
                            break;
                        }
                        sofar = sofar.Substring(ix + 2);
                    }

                    ConnectingMessagesLog = sofar.EmptyToNull();
                }
            }
        }

        private void StatusChanged(object sender, EventArgs e)
        {
            // Events from drivers other than the current one, such as one just replaced, are
            // ignored.
            if (sender != _connectionDriver)
            {
                return;
            }

            if (PlatformUtilities.DispatcherCheckAccess())
            {
                UpdateStatus();
            }
            else
            {
                PlatformUtilities.DispatcherInvoke(UpdateStatus);
            }
        }
    }
}
