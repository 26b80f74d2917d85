/*
 * Holds an item read at a file offset together with a type code, a timestamp and a size value. The
 * constructor stores these unchanged, and always passes the HeaderItem marker, the raw header and
 * the data views to the base item.
 */
using System;
using CALDAREX.Collections;

namespace CALDAREX.Ydff
{
    /// <summary>
    /// YdffItem with extra type, time and size info.
    /// </summary>
    internal class YdffOtherItemEx : YdffItem
    {
        private ushort type;
        private DateTime time;
        private ushort itemSize;

        public YdffOtherItemEx(long fileOffset, ushort type, DateTime time, ushort itemSize,
         ByteArrayView rawHeader, ByteArrayView rawData)
         : base(fileOffset, YdffMarker.HeaderItem, rawHeader, rawData)
        {
            this.type = type;
            this.time = time;
            this.itemSize = itemSize;
        }

        public ushort Type
        {
            get { return this.type; }
        }

        public DateTime Time
        {
            get { return this.time; }
        }

        public ushort ItemSize
        {
            get { return this.itemSize; }
        }
    }
} // End of namespace
