/*
 * Parsed system info for an instrument: identity strings, firmware version, sensor status,
 * supported services and several timestamps, all set within the library and read by callers.
 * ToString turns them into a two-line summary.
 */
using System;

using CALDAREX.Yss;

namespace CALDAREX.Ycp
{
    /// <summary>
    /// Parsed results from a YCP System Info packet.
    /// </summary>
    public class YcpSystemInfo
    {
        #region properties
        public string InstrumentFamily { get; internal set; }
        public string InstrumentType { get; internal set;}
        public string InstrumentSubType { get; internal set;}
        public string InstrumentFriendlyName { get; internal set; }
        public string SerialNumber { get; internal set; }
        public ushort InstrumentVersion { get; internal set; }
        public YssStatus SensorStatus { get; internal set; }

        public YcpServiceCode[] Services { get; internal set; }

        /// <summary>
        /// Linear scan of Services for the code; Services must be set before this is called.
        /// </summary>
        public bool CheckService(YcpServiceCode code)
        {
            YcpServiceCode[] list = Services;
            for (int i = list.Length, w = 0; w < i; w++)
                if (list[w] == code)
                {
                    return true;
                }
            return false;
        }

        public DateTime ConfigTime { get; internal set; }
        public DateTime SystemTime { get; internal set; }
        public DateTime BuildTime { get; internal set; }
        public DateTime ReadTime { get; internal set; }

        public TimeSpan TimeDifference { get; internal set; }
        #endregion

        public override string ToString()
        {
            // The version is divided by 100 and shown with two decimals, so 123 prints as 1.23;
            // TimeDifference is shown in seconds with one decimal.
            string s = String.Format("{0} {1} SN={2} FW={3:N2} TimeDiff={4:N1}s {5}",
                InstrumentType, InstrumentSubType,
                SerialNumber, InstrumentVersion / 100.0,
                TimeDifference.TotalSeconds, SensorStatus);

            s += String.Format("\n   system={0:G} build={1:G} config={2:G} read={3:G} ",
                SystemTime, BuildTime, ConfigTime, ReadTime);
            return s;
        }

    }
}
