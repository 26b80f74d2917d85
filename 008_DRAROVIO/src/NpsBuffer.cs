using System;
using System.Runtime.InteropServices;

namespace DRAROVIO
{
    /// <summary>
    /// Request and answer buffer of the licence service: 1024 bytes, the size npsdll.encode and
    /// decode run over. ra carries the request code out and the result code back.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct nps_buffer
    {
        public UInt16 ra;
        public fixed byte data[1022];
    }

    /// <summary>
    /// The licence record in the data area of a GETLIC answer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct licdata
    {
        public UInt32 modules;
        public UInt32 expdate;
    }
}
