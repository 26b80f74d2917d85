/*
 * Keeps the CPU speed driver's SlowOperationNoWaitIcon client switched on while at least one
 * instance is alive. A process-wide count under a lock switches the client on when the first
 * instance is created and off when the last is disposed, so an instance that is never disposed
 * leaves it on.
 */
using System;
using TalteVan.Framework.Device;

namespace TalteVan.UI.Core
{
    public class SlowOperationNoWaitIcon : IDisposable
    {
        #region -Data Members-
        private static readonly object SyncLock = new object();
        private static int _count;
        private bool _isDisposed;
        #endregion -Data Members

        #region -Constructor-
        public SlowOperationNoWaitIcon()
        {
            lock (SyncLock)
            {
                if (_count == 0) AppContext.HardwareManager.CpuSpeedDriver.ClientOn(CpuSpeedDriverClient.SlowOperationNoWaitIcon);
                _count++;
            }
        }
        #endregion -Constructor-

        #region -Methods-
        public void Dispose()
        {
            // Avoid double disposing
            if (_isDisposed) return;
            _isDisposed = true;

            lock (SyncLock)
            {
                // A negative or zero count here means disposals outran constructions; the
                // per-instance flag above keeps one object from causing that twice.
                if (_count <= 0) throw new InvalidOperationException();
                _count--;
                if (_count == 0) AppContext.HardwareManager.CpuSpeedDriver.ClientOff(CpuSpeedDriverClient.SlowOperationNoWaitIcon);
            }
        }
        #endregion -Methods-
    }
}
