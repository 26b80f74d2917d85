/*
 * Holds the YDFF format constants and a small model of the items in a YDFF stream. YdffItem
 * records an item's file offset, marker, raw header and data views and a data size. YdffHeaderItem
 * adds a name, and YdffErrorItem carries a message with no views. YdffHeader wraps an item array
 * and requires its first item to be the start section. A marker extension tests whether a value
 * falls in the accepted marker range.
 */
namespace CALDAREX.Ydff
{
    using CALDAREX.Collections;

    public class YdffConstants
    {
        public const int MaxItemSize = 0x4000000;
        public const string YDFF_HEADER_PELDETRO_DEFS_RESOURCE = "PELDETRO_DEFS_RESOURCE";
        public const string YDFF_HEADER_PELDETRO_DEFS_RESOURCE_V6 = "PELDETRO_DEFS_RESOURCE_V6";
        public const string YDFF_HEADER_SAMPLE_INFO = "SampleInfo";
        public const string YDFF_SIGNATURE_STRING = "YDFF";

        public const int YDFF_CURRENT_VERSION = 3;
        public const int startSectionSizeV3 = 76;
        public const int startSectionSizeV6 = 124;
    }

    public static class YdffMarkerExtensions
    {
        /// <summary>
        /// Accepts the twelve values 0xACA0 through 0xACAB inclusive; comparing as uint reduces the
        /// test to two bounds.
        /// </summary>
        public static bool IsValidYdffMarker(this YdffMarker val)
        {
            return ((uint)val >= 0xACA0u) && ((uint)val <= 0xACABu);
        }
    }

    public class YdffErrorItem : YdffItem
    {
        /// <summary>
        /// Error items pass null header and data views and a data size of 0, so their TotalSize and
        /// DataSize are both 0.
        /// </summary>
        internal YdffErrorItem(long fileOffset, YdffMarker marker, string message) : base(fileOffset, marker, null, null, 0, message)
        {
        }

        public override string ToString()
        {
            return string.Format("0x{0:X8}:this.Marker Error: {1}", this.fileOffset, this.ErrorMessage);
        }
    }

    public class YdffHeader
    {
        internal YdffItem[] items;

        internal YdffHeader(YdffItem[] items)
        {
            // Rejects a null or empty array, and any array whose first item is not a
            // YdffStartSection marked Virtual_StartSection; the cast in StartSection depends on
            // this check.
            if ((items == null) ||
                (items.Length < 1) || 
                (items[0].marker != YdffMarker.Virtual_StartSection) || 
                !(items[0] is YdffStartSection))
            {
                throw new System.ArgumentException();
            }

            this.items = items;
        }

        public YdffStartSection StartSection
        {
            get
            {
                return (YdffStartSection)items[0];
            }
        }

        public YdffItem[] Items
        {
            get
            {
                return this.items;
            }
        }
    }

    public class YdffHeaderItem : YdffItem
    {
        internal string name;

        public YdffHeaderItem(long fileOffset, string name, ByteArrayView rawHeader, ByteArrayView rawData) : base(fileOffset, YdffMarker.HeaderItem, rawHeader, rawData)
        {
            this.name = name;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public override string ToString()
        {
            return string.Format("0x{0:X8}:Header({1}) data={2:N0}b", this.fileOffset, this.name, this.rawData == null ? 0 : this.rawData.Length);
        }
    }

    public class YdffItem
    {
        internal long fileOffset;
        internal YdffMarker marker;
        internal ByteArrayView rawHeader;
        internal ByteArrayView rawData;
        internal int dataSize;

        /// <summary>
        /// A dataSize of 0 is replaced by rawData's length when rawData exists, so an explicit size
        /// is kept only when nonzero, and a null rawData with 0 leaves DataSize at 0.
        /// </summary>
        public YdffItem(long fileOffset, YdffMarker marker, ByteArrayView rawHeader, ByteArrayView rawData, int dataSize = 0, string errorMessage = "")
        {
            this.ErrorMessage = errorMessage;
            this.fileOffset = fileOffset;
            this.marker = marker;
            this.rawHeader = rawHeader;
            this.rawData = rawData;

            if ((dataSize == 0)&&(rawData != null))
            {
                dataSize = rawData.Length;
            }
            this.dataSize = dataSize;
        }

        public long FileOffset
        {
            get
            {
                return this.fileOffset;
            }
        }

        public YdffMarker Marker
        {
            get
            {
                return this.marker;
            }
        }

        public ByteArrayView RawHeader
        {
            get
            {
                return this.rawHeader;
            }
        }

        public ByteArrayView RawData
        {
            get
            {
                return this.rawData;
            }
        }

        /// <summary>
        /// Adds the header and data lengths, counting a null view as 0; the result can differ from
        /// DataSize when the constructor was given a nonzero size.
        /// </summary>
        public int TotalSize
        {
            get
            {
                int result = 0;
                if (this.rawHeader != null)
                {
                    result += (this.rawHeader.Length);
                }

                if (this.rawData != null)
                {
                    result += (this.rawData.Length);
                }

                return result;
            }
        }

        public int DataSize
        {
            get
            {
                return this.dataSize;
            }
        }

        public override string ToString()
        {
            return string.Format("0x{0:X8}:{1} header={2:N0}b data={3:N0}b", this.fileOffset, this.marker.ToString(), this.rawHeader == null ? 0 : this.rawHeader.Length, this.rawData == null ? 0 : this.rawData.Length);
        }

        public string ErrorMessage
        {
            get;
            set;
        }
    }
}
