using System;
using System.Collections.Generic;
using TalteVan.Framework.HardwareDriver.Data;

namespace TalteVan.Framework.HardwareDriver.Connection
{
    /// <summary>
    /// Base of every instrument connection (Bluetooth dongle, internal Bluetooth LE, simulated).
    /// It holds the connection state, the session information of the connected instrument, the
    /// messages logged while connecting, the last GPS position seen in the samples and the
    /// network RTK corrections waiting to be sent to the instrument. The derived class opens the
    /// link and hands out the C4 connection and the sampling driver.
    /// </summary>
    public abstract class ConnectionDriver : IDisposable
    {
        private readonly object _syncRoot = new object();
        private readonly List<string> _pendingConnectionMessages = new List<string>();
        private readonly List<byte> _pendingRtkCorrections = new List<byte>();
        private ConnectionStatus _status = new ConnectionStatus(ConnectionState.Disconnected);
        private DateTime _lastGpsLocationTime = DateTime.MinValue;
        private double _lastGpsLatitude = double.NaN;
        private double _lastGpsLongitude = double.NaN;
        private string _lastGpsGgaString;

        protected ConnectionDriver(bool permitWaitingForInstrumentByUser, bool allowConnectionsInYBootMode)
        {
            PermitWaitingForInstrumentByUser = permitWaitingForInstrumentByUser;
            AllowConnectionsInYBootMode = allowConnectionsInYBootMode;
        }

        #region Properties

        /// <summary>
        /// Raised (on the connection's thread) each time Status changes.
        /// </summary>
        public event EventHandler StatusChanged;

        public bool PermitWaitingForInstrumentByUser { get; }

        /// <summary>
        /// When set, the connection is made without reading the session information, so an
        /// instrument running only its boot loader can be reached (firmware repair).
        /// </summary>
        public bool AllowConnectionsInYBootMode { get; }

        /// <summary>
        /// The instrument's serial number (upper case), or the name of the simulated device.
        /// </summary>
        public string DeviceName { get; protected set; }

        public AdcpSessionInfo AdcpSessionInfo { get; protected set; }

        /// <summary>
        /// Connected without session information: only the boot loader answered.
        /// </summary>
        public bool IsInstrumentInYBootMode => AdcpSessionInfo == null;

        /// <summary>
        /// False for connections that replay data and have no C4 link for utilities.
        /// </summary>
        public virtual bool IsC4ConnectionBased => true;

        public abstract bool IsSamplingOrUtilitiesOperationInProgress { get; }

        public ConnectionStatus Status
        {
            get
            {
                lock (_syncRoot)
                {
                    return _status;
                }
            }
            protected set
            {
                lock (_syncRoot)
                {
                    if (_status == value)
                        return;
                    _status = value;
                }
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsDisposed { get; private set; }

        #endregion

        #region Abstract members

        public abstract C4ConnectionHolder AcquireC4ConnectionHolder();

        public abstract void ReleaseC4ConnectionHolder(C4ConnectionHolder holder);

        public abstract void UpdateAdcpSessionInfo(C4ConnectionHolder c4ConnectionHolder);

        public abstract AdcpSamplingDriver CreateSamplingDriver();

        public abstract void ReleaseSamplingDriver(AdcpSamplingDriver samplingDriver);

        #endregion

        #region Connection messages

        protected void AddConnectionMessage(string message)
        {
            lock (_syncRoot)
            {
                _pendingConnectionMessages.Add(message);
            }
        }

        /// <summary>
        /// Returns the messages logged since the last call, oldest first.
        /// </summary>
        public string[] GetPendingConnectionMessages()
        {
            lock (_syncRoot)
            {
                var messages = _pendingConnectionMessages.ToArray();
                _pendingConnectionMessages.Clear();
                return messages;
            }
        }

        #endregion

        #region GPS and network RTK

        public void SetLastGpsLocationAndGgaString(double latitude, double longitude, string ggaString)
        {
            lock (_syncRoot)
            {
                _lastGpsLocationTime = DateTime.UtcNow;
                _lastGpsLatitude = latitude;
                _lastGpsLongitude = longitude;
                _lastGpsGgaString = ggaString;
            }
        }

        /// <summary>
        /// Gives the last position seen in a sample and when (UTC) it was seen; false if none
        /// was seen yet.
        /// </summary>
        public bool GetLastGpsLocation(out DateTime locationTime, out double latitude, out double longitude)
        {
            lock (_syncRoot)
            {
                locationTime = _lastGpsLocationTime;
                latitude = _lastGpsLatitude;
                longitude = _lastGpsLongitude;
                return !double.IsNaN(latitude) && !double.IsNaN(longitude);
            }
        }

        public string GetLastGpsGgaString()
        {
            lock (_syncRoot)
            {
                return _lastGpsGgaString;
            }
        }

        /// <summary>
        /// Queues RTCM correction bytes received from the NTRIP caster; the sampling driver sends
        /// them to the instrument.
        /// </summary>
        public void NetworkRtkEnqueueCorrections(byte[] corrections)
        {
            lock (_syncRoot)
            {
                _pendingRtkCorrections.AddRange(corrections);
            }
        }

        /// <summary>
        /// Takes all queued correction bytes (an empty array when none are waiting).
        /// </summary>
        public byte[] NetworkRtkGetPendingCorrections()
        {
            lock (_syncRoot)
            {
                var corrections = _pendingRtkCorrections.ToArray();
                _pendingRtkCorrections.Clear();
                return corrections;
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            if (IsDisposed)
                return;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Marks the connection disposed, which ends the derived class's connection worker, and
        /// reports it disconnected.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            IsDisposed = true;
            Status = new ConnectionStatus(ConnectionState.Disconnected);
        }

        #endregion
    }
}
