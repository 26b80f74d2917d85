/*
 * Serializes and deserializes values through a cursor over a ByteArrayView: cursor-based reads and
 * writes start at curPos and move it forward by the bytes used. length marks the end of the bytes
 * counted as present. Writes go through EnsureExtraCapacity, which raises length. When the
 * parameterless constructor made the buffer, it also grows the view in 1024-byte steps; every
 * other constructor fixes length, so overflowing it throws. Fixed-size values use ByteArrayView's
 * typed read and write. Strings use a 2-byte prefix plus a terminating zero, and each typed write
 * also updates peldetroDataType.
 */
namespace CALDAREX.Collections
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using CALDAREX;
    using CALDAREX.Peldetro;

    public class BinaryStreamBuffer
    {
        private const int RESIZE_STEP = 1024;
        private ByteArrayView data;
        /// <summary>
        /// Cursor: byte offset within data where the next read or write happens.
        /// </summary>
        internal int curPos;
        /// <summary>
        /// Logical end of the contents; ReadArray and Skip check against it, and writes raise it.
        /// </summary>
        internal int length;
        internal PeldetroDataType peldetroDataType;
        /// <summary>
        /// True only for the parameterless constructor; every other constructor clears it, so
        /// length becomes a hard limit.
        /// </summary>
        internal bool autoExpand = true;

        /// <summary>
        /// Starts with 1024 bytes allocated but length 0, so it is an empty, growable write buffer.
        /// </summary>
        public BinaryStreamBuffer()
        {
            this.data = new ByteArrayView(1024);
        }

        /// <summary>
        /// The whole size counts as contents from the start and cannot grow, so writing past size
        /// bytes throws Buffer_OutOfBounds.
        /// </summary>
        public BinaryStreamBuffer(int size)
        {
            this.data = new ByteArrayView(size);
            this.length = size;
            this.autoExpand = false;
        }

        /// <summary>
        /// Wraps size bytes of the source starting at offset as a fixed-length buffer with the
        /// cursor at its start.
        /// </summary>
        public BinaryStreamBuffer(byte[] sourceBuffer, int offset, int size)
        {
            this.data = new ByteArrayView(sourceBuffer, offset, size);
            this.length = size;
            this.autoExpand = false;
            this.curPos = 0;
        }

        /// <summary>
        /// Same as the byte[] constructor, but over a view.
        /// </summary>
        public BinaryStreamBuffer(ByteArrayView sourceBuffer, int offset, int size)
        {
            this.data = new ByteArrayView(sourceBuffer, offset, size);
            this.length = size;
            this.autoExpand = false;
            this.curPos = 0;
        }

        /// <summary>
        /// Uses the given view itself, so writes land in it and its Length is the fixed limit.
        /// </summary>
        public BinaryStreamBuffer(ByteArrayView data)
        {
            this.data = data;
            this.length = data.Length;
            this.autoExpand = false;
            this.curPos = 0;
        }

        /// <summary>
        /// Reserves count bytes past the cursor. If that end passes length, a non-growable buffer
        /// throws; otherwise length is raised to it, and data is first grown if the allocation is
        /// too small. Example: curPos 1000 and count 100 give num 1100; with data.Length 1024,
        /// newSize is (1100 &amp; -1024) + 1024 = 2048.
        /// </summary>
        private void EnsureExtraCapacity(int count)
        {
            if ((this.curPos + count) > this.length)
            {
                if (!this.autoExpand)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                int num = this.curPos + count;
                if (num > this.data.Length)
                {
                    // Rounds num down to a multiple of 1024 and adds 1024, so the new size always
                    // exceeds num; an exact multiple such as 2048 still yields 3072.
                    int newSize = (num & -1024) + 1024;
                    ByteArrayView.Resize(ref this.data, newSize);
                }
                // length only grows here, since this runs only when num is past it.
                this.length = num;
            }
        }

        /// <summary>
        /// Advances by ln whatever ReadFixedStringAt returns.
        /// </summary>
        public string ReadFixedString(int ln)
        {
            string str = this.data.ReadFixedStringAt(this.curPos, ln);
            this.curPos += ln;
            return str;
        }

        /// <summary>
        /// Keeps the allocation; on a non-growable buffer, length 0 makes every later write of one
        /// or more bytes throw.
        /// </summary>
        public void Reset()
        {
            this.length = this.curPos = 0;
        }

        /// <summary>
        /// Keeps length, so written contents can be read back from the start.
        /// </summary>
        public void Rewind()
        {
            this.curPos = 0;
        }

        /// <summary>
        /// Reserves before copying, so a failed reservation leaves data and the cursor untouched.
        /// </summary>
        internal unsafe void Write(void* pSource, int size)
        {
            this.EnsureExtraCapacity(size);
            this.data.Write(this.curPos, pSource, size);
            this.curPos += size;
        }

        internal unsafe void Read(void* pDest, int size)
        {
            this.data.Read(this.curPos, pDest, size);
            this.curPos += size;
        }

        /// <summary>
        /// An empty request returns an empty array without reading, since pinning &amp;result[0] of
        /// an empty array would throw.
        /// </summary>
        public unsafe byte[] ReadByteArray(int size)
        {
            byte[] result = new byte[size];
            if (size > 0)
            {
                fixed (byte* pResult = &result[0])
                {
                    this.Read(pResult, size);
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the destination range first. When T has no binary size (BinarySizeOf gives 0), it
        /// reads element by element; otherwise it copies all bytes in one Buffer.BlockCopy from the
        /// raw array.
        /// </summary>
        public void ReadArray<T>(T[] destArray, int startIndex, int count) where T : struct
        {
            if ((startIndex + count) > destArray.Length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            int byteCount = ByteArrayView.BinarySizeOf<T>() * count;
            if (byteCount == 0)
            {
                int end = startIndex + count;
                for (int i = startIndex; i < end; i++)
                {
                    destArray[i] = this.Read<T>();
                }
                return;
            }
            if ((this.curPos + byteCount) > this.length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            byte[] rawBuffer;
            int rawOffset, rawLength;
            this.data.GetRawBuffer(out rawBuffer, out rawOffset, out rawLength);
            // The source offset adds the view's start in the raw array to the cursor, and the
            // destination offset is in bytes. Example: int elements with startIndex 2 and count 3
            // copy byteCount 12 to byte offset 8.
            Buffer.BlockCopy(rawBuffer, rawOffset + this.curPos, destArray, startIndex * ByteArrayView.BinarySizeOf<T>(), byteCount);
            this.curPos += byteCount;
        }

        /// <summary>
        /// Only the upper bound is checked against length.
        /// </summary>
        public void Skip(int bytesToSkip)
        {
            int newPos = this.curPos + bytesToSkip;
            if (newPos > this.length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            this.curPos = newPos;
        }

        public byte[] ToByteArray()
        {
            return this.data.ToByteArray();
        }

        /// <summary>
        /// Reserves the view's Length, then copies the whole view at the cursor.
        /// </summary>
        public void Write(ByteArrayView srcData)
        {
            this.EnsureExtraCapacity(srcData.Length);
            this.data.Write(this.curPos, srcData);
            this.curPos += srcData.Length;
        }

        /// <summary>
        /// Pins dest at offset; an offset outside dest throws before any read.
        /// </summary>
        public unsafe void Read(byte[] dest, int offset, int size)
        {
            fixed (byte* pDest = &dest[offset])
            {
                this.Read(pDest, size);
            }
        }

        /// <summary>
        /// Types with a binary size are read directly. Strings read the 2-byte prefix that Write
        /// stores, then that many bytes. Other types throw Buffer_DataTypeNotSupported.
        /// </summary>
        public unsafe T Read<T>()
        {
            int size = ByteArrayView.BinarySizeOf<T>();
            if (size != 0)
            {
                T value = this.data.Read<T>(this.curPos);
                this.curPos += size;
                return value;
            }
            if (typeof(T) == typeof(string))
            {
                ushort strLength;
                this.Read(&strLength, 2);
                // The prefix also counts the terminating zero, so a string written by Write<T> is
                // fully consumed: "abc" takes 2 + 4 bytes.
                string str = this.data.ReadFixedStringAt(this.curPos, strLength);
                this.curPos += strLength;
                return (T)(object)str;
            }
            throw new C4Exception(ErrorCode.Buffer_DataTypeNotSupported);
        }

        /// <summary>
        /// Fixed-size types go through ByteArrayView. Strings are ASCII-encoded and stored as a
        /// ushort prefix of byte count plus one, then the bytes, then a zero byte.
        /// </summary>
        public unsafe void Write<T>(T sourceVal)
        {
            int size = ByteArrayView.BinarySizeOf<T>();
            if (size != 0)
            {
                this.EnsureExtraCapacity(size);
                this.data.Write<T>(this.curPos, sourceVal);
                this.curPos += size;
            }
            else if (typeof(T) == typeof(string))
            {
                byte[] bytes = Encoding.ASCII.GetBytes((string)(object)sourceVal);
                ushort strLength = (ushort)bytes.Length;
                // Strings over 65535 ASCII bytes don't fit the ushort and throw
                // Buffer_StringTooLong.
                if (strLength != bytes.Length)
                {
                    throw new C4Exception(ErrorCode.Buffer_StringTooLong);
                }
                // Reserves prefix, bytes and terminator at once, so a non-growable buffer throws
                // before any part of the string is written.
                this.EnsureExtraCapacity(strLength + 2 + 1);
                ushort prefix = (ushort)(strLength + 1);
                this.Write(&prefix, 2);
                // An empty string skips pinning, since &bytes[0] would throw, and is stored as
                // prefix 1 plus the zero byte.
                if (strLength != 0)
                {
                    fixed (byte* pBytes = &bytes[0])
                    {
                        this.Write(pBytes, (int)strLength);
                    }
                }
                byte terminator = 0;
                this.Write(&terminator, 1);
            }
            else
            {
                throw new C4Exception(ErrorCode.Buffer_DataTypeNotSupported);
            }

            // peldetroDataType records the element type when every write uses one type; once two types
            // are mixed it becomes CustomData for good.
            PeldetroDataType newType = PeldetroDataType_Help.FromClrType<T>();
            if (newType != this.peldetroDataType)
            {
                if (this.peldetroDataType == default(PeldetroDataType))
                    this.peldetroDataType = newType;
                else
                    this.peldetroDataType = PeldetroDataType.CustomData;
            }
        }

        /// <summary>
        /// Chooses the encoding from the exact runtime type, so a boxed enum or any unlisted type
        /// throws Buffer_DataTypeNotSupported; sizes are passed as literal byte counts.
        /// </summary>
        internal unsafe void Write(object sourceVal)
        {
            Type type = sourceVal.GetType();
            if (type == typeof(byte))
            {
                byte value = (byte)sourceVal;
                this.Write(&value, 1);
            }
            else if (type == typeof(sbyte))
            {
                sbyte value = (sbyte)sourceVal;
                this.Write(&value, 1);
            }
            else if (type == typeof(short))
            {
                short value = (short)sourceVal;
                this.Write(&value, 2);
            }
            else if (type == typeof(ushort))
            {
                ushort value = (ushort)sourceVal;
                this.Write(&value, 2);
            }
            else if (type == typeof(int))
            {
                int value = (int)sourceVal;
                this.Write(&value, 4);
            }
            else if (type == typeof(uint))
            {
                uint value = (uint)sourceVal;
                this.Write(&value, 4);
            }
            else if (type == typeof(long))
            {
                long value = (long)sourceVal;
                this.Write(&value, 8);
            }
            else if (type == typeof(ulong))
            {
                ulong value = (ulong)sourceVal;
                this.Write(&value, 8);
            }
            else if (type == typeof(float))
            {
                float value = (float)sourceVal;
                this.Write(&value, 4);
            }
            else if (type == typeof(double))
            {
                double value = (double)sourceVal;
                this.Write(&value, 8);
            }
            else if (type == typeof(DateTime))
            {
                // DateTime is stored as the 8-byte value from
                // PlatformSharp.ConvertDateTimeToTime64.
                long time64 = PlatformSharp.ConvertDateTimeToTime64((DateTime)sourceVal);
                this.Write(&time64, 8);
            }
            else if (type == typeof(string))
            {
                // Same string layout and checks as Write<T>.
                byte[] bytes = Encoding.ASCII.GetBytes((string)sourceVal);
                ushort strLength = (ushort)bytes.Length;
                if (strLength != bytes.Length)
                {
                    throw new C4Exception(ErrorCode.Buffer_StringTooLong);
                }
                this.EnsureExtraCapacity(strLength + 2 + 1);
                ushort prefix = (ushort)(strLength + 1);
                this.Write(&prefix, 2);
                if (strLength != 0)
                {
                    fixed (byte* pBytes = &bytes[0])
                    {
                        this.Write(pBytes, (int)strLength);
                    }
                }
                byte terminator = 0;
                this.Write(&terminator, 1);
            }
            else
            {
                throw new C4Exception(ErrorCode.Buffer_DataTypeNotSupported);
            }

            // Same type tracking as Write<T>, keyed on the runtime type.
            PeldetroDataType newType = PeldetroDataType_Help.FromClrType(type);
            if (newType != this.peldetroDataType)
            {
                if (this.peldetroDataType == default(PeldetroDataType))
                    this.peldetroDataType = newType;
                else
                    this.peldetroDataType = PeldetroDataType.CustomData;
            }
        }

        /// <summary>
        /// Writes the arguments in order; if one throws, those before it stay written and the
        /// cursor stays past them.
        /// </summary>
        public void Write(params object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                this.Write(args[i]);
            }
        }

        /// <summary>
        /// Reads a 4-byte uint at the cursor and converts it with
        /// PlatformSharp.ConvertTime32ToDateTime.
        /// </summary>
        public DateTime ReadTime32()
        {
            uint time32 = this.Read<uint>();
            return PlatformSharp.ConvertTime32ToDateTime(time32);
        }

        /// <summary>
        /// Writes ln bytes at the cursor without calling EnsureExtraCapacity, so this call does not
        /// raise length.
        /// </summary>
        public void WriteFixedString(string s, int ln)
        {
            this.data.WriteFixedStringAt(this.curPos, s, ln);
            this.curPos += ln;
        }

        /// <summary>
        /// For fixed buffers this is the length limit; for growable ones it is the current
        /// allocation, which can exceed length.
        /// </summary>
        public int Capacity
        {
            get
            {
                if (!this.autoExpand)
                {
                    return this.length;
                }
                return this.data.Length;
            }
        }

        internal ByteArrayView Data
        {
            get
            {
                return this.data;
            }
        }

        public int Size
        {
            get
            {
                return this.data.Size;
            }
        }

        /// <summary>
        /// Bytes between the cursor and length.
        /// </summary>
        public int BytesLeft
        {
            get
            {
                return (this.length - this.curPos);
            }
        }

        /// <summary>
        /// Indexes data by absolute position, ignoring the cursor and length.
        /// </summary>
        public byte this[int index]
        {
            get
            {
                return this.data[index];
            }
            set
            {
                this.data[index] = value;
            }
        }

        public int CurrentPosition
        {
            get
            {
                return this.curPos;
            }
            // Moving forward past length goes through EnsureExtraCapacity, which raises length or
            // throws on a fixed buffer; moving back only sets the cursor. Example: with curPos 10
            // and length 10, setting 20 on a growable buffer makes length 20.
            set
            {
                if (value > this.curPos)
                {
                    this.EnsureExtraCapacity(value - this.curPos);
                }
                this.curPos = value;
            }
        }

        /// <summary>
        /// Bounded by curPos rather than length, so it changes after Rewind or after setting
        /// CurrentPosition.
        /// </summary>
        public ByteArrayView UsedBuffer
        {
            get
            {
                return this.data[0, this.curPos];
            }
        }
    }
}
