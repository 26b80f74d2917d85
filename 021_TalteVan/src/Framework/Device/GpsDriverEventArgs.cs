/*
 * Carries one GPS driver update: a powered flag, an optional GPS time that may be null, and a
 * GpsRecord, all fixed by the constructor.
 */
using System;
using TalteVan.Framework.Data.Probe;

namespace TalteVan.Framework.Device
{
    public class GpsDriverEventArgs : EventArgs
    {
        public GpsDriverEventArgs(bool isPowered, DateTime? gpsTime, GpsRecord gpsRecord)
        {
            IsPowered = isPowered;
            GpsTime = gpsTime;
            GpsRecord = gpsRecord;
        }

        public bool IsPowered { get; private set; }

        public DateTime? GpsTime { get; private set; }

        public GpsRecord GpsRecord { get; private set; }
    }
}
