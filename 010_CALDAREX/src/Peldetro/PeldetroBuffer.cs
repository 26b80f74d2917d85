using CALDAREX;
using CALDAREX.Collections;
using CALDAREX.IO;

namespace CALDAREX.Peldetro
{
    internal class PeldetroBuffer : BinaryStreamBuffer
    {
        /// <summary>
        /// The position in the buffer where strings start
        /// </summary>
        /// <remarks>
        /// -1 means the string area is read only
        /// </remarks>
        private int stringBufferPos = -1;

        private PeldetroBuffer(int size) : base(size)
        {
        }

        private PeldetroBuffer(byte[] buf) : base(buf, 0, buf.Length)
        {
        }

        internal PeldetroBuffer(ByteArrayView buffer) : base(buffer)
        {
            // Buffers built this way are read-only for names; WriteName throws on them.
            this.stringBufferPos = -1;
        }

        internal PeldetroBuffer(ByteArrayView buffer, int stringPos) : base(buffer)
        {
            this.stringBufferPos = stringPos;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        internal PeldetroBuffer()
        {
        }

        /// <summary>
        /// Takes a 16 bit string offset and returns the name stored at
        /// that relative offest
        /// </summary>
        internal string ReadName()
        {
            BinaryStreamBuffer @this = this;

            // Each name is stored as a 16-bit offset to its string entry, which is a length byte
            // followed by the text.
            ushort nameOffset = @this.Read<ushort>();

            // The length byte includes one extra byte, as written by WriteName.
            int strSize = @this[nameOffset];

            return @this.Data.ReadFixedStringAt(nameOffset + 1, strSize);
        }

        /// <summary>
        /// Converts a name to a 16 bit offset and writes it to the
        /// element data area.
        /// </summary>
        internal void WriteName(string name)
        {
            // A negative stringBufferPos marks the string area as read-only.
            if (stringBufferPos < 0)
            {
                throw new C4Exception(ErrorCode.Peldetro_BufferIsReadOnly);
            }

            // Limited to 255 characters so that the stored length fits in one byte.
            if (name.Length > 255)
            {
                throw new C4Exception(ErrorCode.Peldetro_NameTooLong);
            }

            // write the offset portion which is considered as an element
            this.Write<ushort>((ushort)stringBufferPos);

            // The stored length is the text length plus one, so the fixed-size write below has
            // room for one trailing byte.
            this[stringBufferPos] = (byte)(name.Length + 1);

            stringBufferPos++;
            Data.WriteFixedStringAt(stringBufferPos, name, name.Length + 1);
            // Moves past the text so the next name is appended straight after this one.
            stringBufferPos += name.Length + 1;
        }
    }
}
