/*
 * Carries one GPS driver notification: whether the receiver is powered, the GPS time if known, and
 * the GPS record. All three are fixed by the constructor.
 */
using System;
using TalteVan.Framework.Data.Probe;

namespace TalteVan.Framework.Device
{
    public class GpsDriverEventArgs : EventArgs
    {
        #region Constructor

        public GpsDriverEventArgs(bool isPowered, DateTime? gpsTime, GpsRecord gpsRecord)
        {
            IsPowered = isPowered;
            GpsTime = gpsTime;
            GpsRecord = gpsRecord;
        }

        #endregion

        #region Properties

        public Boolean IsPowered { get; private set; }

        public DateTime? GpsTime { get; private set; }

        public GpsRecord GpsRecord { get; private set; }

        #endregion
    }
}
