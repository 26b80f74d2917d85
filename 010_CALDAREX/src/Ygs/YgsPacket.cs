using Collections = System.Collections.Generic;
using CALDAREX.IO;
using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ygs
{
    internal static class YgsConstants
    {
        public const int TimeoutMs = 4000; // A fairly short timeout for ygs so the user won't have to wait a long time if the 'other end' doesn't support gate. 
        /// <summary>
        /// 0xFFFF is the largest ushort, so it can never be a real handle.
        /// </summary>
        public const ushort BadHandle = 0xFFFF;
        public const uint MaxDataSize = 1000;
        /// <summary>
        /// Negative so it cannot collide with any real rate.
        /// </summary>
        public const int BadBaudRate = -1;
    }

    /// <summary>
    /// Commands related to GATE, handled by the C4.Connect.Gate service.
    /// </summary>
    public enum YgsPacketType
    {
        Break = 11,
        SetBaud = 12,
        GetBaud = 13,
        Close = 14,
        Flush = 15,
        SendData = 21,
        SetCommOptions = 31,
        /// <summary>
        /// Responses start at 101 and data at 121, kept apart from the request codes below them.
        /// </summary>
        OK = 101,
        Fail = 102,
        Baud = 103,
        Data = 121,
    }

    // serial port settings
    public enum YgsParity
    {
        None = 0,
        Odd = 1,
        Even = 2,
        Mark = 3, // parity bit is always 1.
        Space = 4, // parity bit is always 0
    }
}
