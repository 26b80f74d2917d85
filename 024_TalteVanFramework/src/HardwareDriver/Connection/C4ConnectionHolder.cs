/*
 * Pairs an instrument connection with the ConnectionDriver that handed it out. Users of the
 * connection can refresh and read the driver's ADCP session info through it, and dispose it to
 * give it back.
 */
using System;
using TalteVan.Framework.HardwareDriver.Data;
using CALDAREX.Connect;

namespace TalteVan.Framework.HardwareDriver.Connection
{
    public class C4ConnectionHolder: IDisposable
    {
        private readonly ConnectionDriver _connectionDriver;
        public C4ConnectionHolder(ConnectionDriver connectionDriver, CALDAREX.Connect.Connection c4Connection)
        {
            _connectionDriver = connectionDriver;
            C4Connection = c4Connection;
        }

        public CALDAREX.Connect.Connection C4Connection { get; }

        public void UpdateAdcpSessionInfo()
        {
            _connectionDriver.UpdateAdcpSessionInfo(this);
        }

        public AdcpSessionInfo AdcpSessionInfo => _connectionDriver.AdcpSessionInfo;

        #region IDisposable

        public bool IsDisposed { get; private set; }
        /// <summary>
        /// Only the first call releases the holder to the driver; later calls return at once.
        /// </summary>
        public void Dispose()
        {
            if(IsDisposed){ return; }
            IsDisposed = true;
            _connectionDriver.ReleaseC4ConnectionHolder(this);
        }

        #endregion
    }
}
