/*
 * Serializes values into, and deserializes them out of, a byte buffer held in a ByteArrayView,
 * with one byte cursor that every read and write moves forward. A buffer made with the
 * parameterless constructor grows in 1024-byte steps when writes pass the logical length. Buffers
 * built over a given size or source view are fixed and throw Buffer_OutOfBounds instead. Every
 * write first calls EnsureExtraCapacity, while most reads leave range checks to ByteArrayView.
 * Typed writes also fold each value's PELDETRO type into peldetroDataType, so one uniform type
 * survives and mixed types collapse to CustomData. Strings are stored as a ushort length prefix,
 * then UTF-8 bytes, then a zero terminator.
 */
using System;
using System.Text;
using CALDAREX.Peldetro;
// ReSharper disable CompareOfFloatsByEqualityOperator
// ReSharper disable RedundantExplicitArraySize
// ReSharper disable SwitchStatementMissingSomeCases
// ReSharper disable BuiltInTypeReferenceStyle

namespace CALDAREX.Collections
{
    /// <summary>
    /// Sequential reader/writer over a ByteArrayView. curPos is the cursor, length is the logical
    /// end, and data.Length is the capacity. It also tracks the PELDETRO data type of what has been
    /// written.
    /// </summary>
    public class BinaryStreamBuffer
    {
        /// <summary>
        /// Growth granularity used by EnsureExtraCapacity, whose rounding mask (~1023) assumes this
        /// value is 1024.
        /// </summary>
        private const int RESIZE_STEP = 1024;
        /// <summary>
        /// Backing storage; its Length is the capacity. Growth replaces it with the view returned
        /// by data.Resize, so the reference changes over the buffer's life.
        /// </summary>
        private ByteArrayView data;
        /// <summary>
        /// When false, any write or forward move past length throws Buffer_OutOfBounds instead of
        /// growing. Every constructor except the parameterless one clears it.
        /// </summary>
        internal bool autoExpand = true;
        /// <summary>
        /// Byte offset of the next read or write. Writes keep it at or below length because
        /// EnsureExtraCapacity raises length before the cursor advances.
        /// </summary>
        internal int curPos;
        /// <summary>
        /// Logical end of the content, used by Size, Data and BytesLeft. After construction it
        /// changes only in EnsureExtraCapacity, Reset and InternalSet.
        /// </summary>
        internal int length;

        /// <summary>
        /// The first typed write sets this when it is NoData. A later write of the same type leaves
        /// it, and a different type turns it into CustomData. Reset and Rewind do not clear it.
        /// </summary>
        internal PeldetroDataType peldetroDataType;

        /// <summary>
        /// Growable buffer with capacity 1024 and length 0, so the first writes define the content.
        /// </summary>
        public BinaryStreamBuffer()
        {
            data = new ByteArrayView(RESIZE_STEP);
        }

        /// <summary>
        /// Fixed-size buffer whose whole size counts as content from the start, so it can be read
        /// or overwritten but not grown.
        /// </summary>
        public BinaryStreamBuffer(int size)
        {
            data = new ByteArrayView(size);
            length = size;
            autoExpand = false;
        }

        /// <summary>
        /// Views size bytes of sourceBuffer starting at offset; writes land in that region and may
        /// not pass size.
        /// </summary>
        public BinaryStreamBuffer(byte[] sourceBuffer, int offset, int size)
        {
            data = new ByteArrayView(sourceBuffer, offset, size);
            length = size;
            autoExpand = false;
            curPos = 0;
        }

        public BinaryStreamBuffer(ByteArrayView sourceBuffer, int offset, int size)
        {
            data = new ByteArrayView(sourceBuffer, offset, size);
            length = size;
            autoExpand = false;
            curPos = 0;
        }

        /// <summary>
        /// Uses the given view itself as storage, with its full length as content.
        /// </summary>
        public BinaryStreamBuffer(ByteArrayView sourceBuffer)
        {
            data = sourceBuffer;
            length = data.Length;
            autoExpand = false;
            curPos = 0;
        }

        /// <summary>
        /// Repoints the buffer at another view, like the view constructor, and resets the cursor;
        /// peldetroDataType is kept.
        /// </summary>
        internal void InternalSet(ByteArrayView sourceBuffer)
        {
            data = sourceBuffer;
            length = sourceBuffer.Length;
            autoExpand = false;
            curPos = 0;
        }

        /// <summary>
        /// Keeps capacity and bytes but drops length to zero. A growable buffer then regrows length
        /// on writes, while a fixed buffer throws on any nonzero write because EnsureExtraCapacity
        /// compares against length 0.
        /// </summary>
        public void Reset()
        {
            length = curPos = 0;
        }

        /// <summary>
        /// Moves back to the start but keeps length, e.g. to read back what was just written.
        /// </summary>
        public void Rewind()
        {
            curPos = 0;
        }

        /// <summary>
        /// Checks capacity first, so a fixed buffer throws before any byte is changed.
        /// </summary>
        internal unsafe void Write(void* pSource, int size)
        {
            EnsureExtraCapacity(size);
            data.Write(curPos, pSource, size);
            curPos += size;
        }

        /// <summary>
        /// Copies size bytes at the cursor to pDest; any range check is done inside
        /// ByteArrayView.Read.
        /// </summary>
        internal unsafe void Read(void* pDest, int size)
        {
            data.Read(curPos, pDest, size);
            curPos += size;
        }

        public unsafe ByteArrayView ReadByteArray(int size)
        {
            var src = new byte[size];
            // An empty request returns an empty array without pinning, because &src[0] on a
            // zero-length array throws.
            if (size != 0)
            {
                fixed (byte* pDest = &src[0])
                {
                    Read(pDest, size);
                }
            }
            // Returns a fresh array through ByteArrayView's conversion from byte[], so the caller
            // holds its own bytes rather than a view into this buffer.
            return src;
        }

        public void ReadArray<T>(T[] destArray, int startIndex, int count)
            where T : struct
        {
            // Checks only the destination range here; the source range is checked in the
            // block-copy branch.
            if (startIndex + count > destArray.Length)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

            // BinarySizeOf reports 0 for types without a fixed binary size. Those types, and a
            // count of 0, take the per-element Read<T> loop.
            var sizeTotal = ByteArrayView.BinarySizeOf<T>() * count;
            if (sizeTotal == 0)
            {
                for (int i = startIndex + count; startIndex < i; startIndex++)
                {
                    destArray[startIndex] = Read<T>();
                }
            }
            else
            {
                var newPos = curPos + sizeTotal;
                if (newPos > length)
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

                byte[] buffer;
                int offset;
                int capacity;
                data.GetRawBuffer(out buffer, out offset, out capacity);
                // Copies straight from the raw backing array. The source byte offset is the view's
                // offset plus the cursor; the destination byte offset is startIndex times the
                // element size. E.g. int with startIndex 2 and count 3 copies 12 bytes to byte 8
                // of destArray.
                Buffer.BlockCopy(buffer, offset + curPos, destArray, startIndex * ByteArrayView.BinarySizeOf<T>(), sizeTotal);
                curPos += sizeTotal;
            }
        }

        /// <summary>
        /// Advances the cursor. A growable buffer first extends length to cover the skipped bytes,
        /// and a fixed buffer throws if the new position passes length.
        /// </summary>
        public void Skip(int bytesToSkip)
        {
            if (bytesToSkip > 0 && autoExpand)
                EnsureExtraCapacity(bytesToSkip);
            int newPos = curPos + bytesToSkip;
            if (newPos > length)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            curPos = newPos;
        }

        public byte[] ToByteArray()
        {
            return data.ToByteArray();
        }

        /// <summary>
        /// A sizeInBytes of -1 means everything from srcOffset to the end of srcData.
        /// </summary>
        public void Write(ByteArrayView srcData, int srcOffset = 0, int sizeInBytes = -1)
        {
            if (sizeInBytes < 0)
                sizeInBytes = srcData.Length - srcOffset;
            EnsureExtraCapacity(sizeInBytes);
            data.Write(curPos, srcData, srcOffset, sizeInBytes);
            curPos += sizeInBytes;
        }

        /// <summary>
        /// A zero count returns before pinning, so dstOffset may equal dstData.Length in that case.
        /// </summary>
        public unsafe void Read(byte[] dstData, int dstOffset, int sizeInBytes)
        {
            if (sizeInBytes == 0)
                return;
            fixed (byte* pSrc = &dstData[dstOffset])
            {
                Read(pSrc, sizeInBytes);
            }
        }

        /// <summary>
        /// Storage size, which for a growable buffer runs ahead of Size; e.g. writing 1500 bytes
        /// into a new buffer leaves Capacity at 2048.
        /// </summary>
        public int Capacity
        {
            get { return data.Length; }
        }

        public int Size => length;

        /// <summary>
        /// Content up to length, independent of the cursor.
        /// </summary>
        public ByteArrayView Data => data.Range(0, length);

        public int BytesLeft
        {
            get { return length - curPos; }
        }

        /// <summary>
        /// Indexes the backing view directly, ignoring both cursor and length.
        /// </summary>
        public byte this[int index]
        {
            get { return data[index]; }
            set { data[index] = value; }
        }

        public int CurrentPosition
        {
            get { return curPos; }
            set
            {
                // Moving forward past length grows the buffer, or throws when it is fixed; moving
                // backward only repositions.
                if (value > curPos)
                    EnsureExtraCapacity(value - curPos);
                curPos = value;
            }
        }

        public ByteArrayView UsedBuffer
        {
            // Bytes before the cursor, which after a single write pass is what has been written.
            get { return data[0, curPos]; }
        }

        public ByteArrayView BufferLeft
        {
            // From the cursor to length, i.e. what is left to read.
            get { return data[curPos, BytesLeft]; }
        }

        public void Write(params object[] args)
        {
            // Each argument goes through the object overload, so its runtime type chooses the
            // encoding.
            for (int i = 0; i < args.Length; i++)
                Write(args[i]);
        }

        /// <summary>
        /// Maps a PELDETRO type tag to a read. NumericTypes_Start is read as an sbyte. Unknown tags
        /// return Invalid without moving the cursor.
        /// </summary>
        public PeldetroVariant ReadVariant(PeldetroDataType dataType, int dataSize = 0)
        {
            if (dataType == PeldetroDataType.String)
                return Read<string>();
            if (dataType == PeldetroDataType.NumericTypes_Start)
                return Read<sbyte>();
            if (dataType == PeldetroDataType.Byte)
                return Read<byte>();
            if (dataType == PeldetroDataType.Short)
                return Read<short>();
            if (dataType == PeldetroDataType.Word)
                return Read<ushort>();
            if (dataType == PeldetroDataType.Long)
                return Read<int>();
            if (dataType == PeldetroDataType.DWord)
                return Read<uint>();
            if (dataType == PeldetroDataType.Int64)
                return Read<long>();
            if (dataType == PeldetroDataType.QWord)
                return Read<ulong>();
            if (dataType == PeldetroDataType.ShortReal)
                return Read<float>();
            if (dataType == PeldetroDataType.Real)
                return Read<double>();
            if (dataType == PeldetroDataType.Time64)
                return Read<DateTime>();
            // FixedString needs dataSize because these bytes carry no length prefix.
            if (dataType == PeldetroDataType.FixedString)
                return ReadFixedString(dataSize);
            return PeldetroVariant.Invalid;
        }

        public unsafe T Read<T>()
        {
            // Fixed-size types are read directly; a size of 0 marks the types handled below.
            var size = ByteArrayView.BinarySizeOf<T>();
            if (size != 0)
            {
                var res = data.Read<T>(curPos);
                curPos += size;
                return res;
            }
            if (typeof(T) == typeof(string))
            {
                // The ushort prefix written by Write already counts the zero terminator, so the
                // terminator is consumed within strLength; e.g. "ab" is stored as prefix 3, then
                // 'a', 'b', 0.
                ushort strLength;
                Read(&strLength, 2);

                var res = data.ReadFixedStringAt(curPos, strLength);
                curPos += strLength;

                return (T)(object)res;
            }
            // Any other variable-size type throws before the cursor moves.
            throw new C4Exception(ErrorCode.Buffer_DataTypeNotSupported);
        }

        public unsafe void Write<T>(T val)
        {
            var type = typeof(T);
            // Captured before the nested Write calls below, because they may change peldetroDataType.
            PeldetroDataType prevDataType = peldetroDataType;

            // A view is written as raw bytes with no length prefix, so the reader must know its
            // size. The type always becomes CustomData, bypassing the merge rule at the end.
            if (type == typeof(ByteArrayView))
            {
                var bytes = (ByteArrayView)(object)val;
                Write(bytes, 0);

                peldetroDataType = PeldetroDataType.CustomData;
                return;
            }

            int size = ByteArrayView.BinarySizeOf<T>();
            if (size != 0)
            {
                EnsureExtraCapacity(size);

                data.Write(curPos, val);
                curPos += size;
            }
            else if(type == typeof(string))
            {
                var str = (string)(object)val;
                var bytes = Encoding.UTF8.GetBytes(str);
                ushort strLength = (ushort)bytes.Length;

                // The ushort cast wraps for byte counts above 65535 (e.g. 70000 becomes 4464), so
                // a mismatch here detects a string that is too long.
                if (strLength != bytes.Length)
                    throw new C4Exception(ErrorCode.Buffer_StringTooLong);

                int total = strLength + 2 + 1; // +1 for terminating char
                // Reserving the whole record first makes a fixed buffer throw before a partial
                // string is written.
                EnsureExtraCapacity(total);

                Write<ushort>((ushort)(strLength + 1)); // length includes terminating char
                if (strLength != 0)
                {
                    fixed (byte* pSrc = &bytes[0])
                    {
                        Write(pSrc, strLength);
                    }
                }
                Write<byte>(0);
            }
            else
                throw new C4Exception(ErrorCode.Buffer_DataTypeNotSupported);

            // The nested Write<ushort> and Write<byte> calls have already overwritten peldetroDataType.
            // The result is therefore based on prevDataType, not the current field.
            PeldetroDataType newDataType = PeldetroDataType_Help.FromClrType<T>();

            // Two ints in a row keep the int's type; an int followed by a string yields
            // CustomData, unless the earlier state was NoData.
            if (newDataType != prevDataType)
            {
                if(prevDataType == PeldetroDataType.NoData)
                    peldetroDataType = newDataType;
                else
                    peldetroDataType = PeldetroDataType.CustomData;
            }
            else
                peldetroDataType = newDataType;
        }

        // Used internally for PELDETRO
        internal unsafe void Write(object sourceVal)
        {
            // Known primitives go through the raw pointer overload with their byte size, so no
            // nested typed write changes peldetroDataType; only the ByteArrayView branch goes
            // through Write<ByteArrayView>. A null argument throws at GetType.
            var type = sourceVal.GetType();

            // Try for known types first
            if (type == typeof(byte))
            {
                byte val = (byte)sourceVal;
                Write(&val, 1);
            }
            else if (type == typeof(sbyte))
            {
                sbyte val = (sbyte)sourceVal;
                Write(&val, 1);
            }
            else if (type == typeof(short))
            {
                short val = (short)sourceVal;
                Write(&val, 2);
            }
            else if (type == typeof(ushort))
            {
                ushort val = (ushort)sourceVal;
                Write(&val, 2);
            }
            else if (type == typeof(int))
            {
                int val = (int)sourceVal;
                Write(&val, 4);
            }
            else if (type == typeof(uint))
            {
                uint val = (uint)sourceVal;
                Write(&val, 4);
            }
            else if (type == typeof(long))
            {
                long val = (long)sourceVal;
                Write(&val, 8);
            }
            else if (type == typeof(ulong))
            {
                ulong val = (ulong)sourceVal;
                Write(&val, 8);
            }
            else if (type == typeof(float))
            {
                float val = (float)sourceVal;
                Write(&val, 4);
            }
            else if (type == typeof(double))
            {
                double val = (double)sourceVal;
                Write(&val, 8);
            }
            else if (type == typeof(DateTime))
            {
                var val = (DateTime)sourceVal;
                // DateTime is stored as the 8-byte Time64 value from
                // PlatformSharp.ConvertDateTimeToTime64.
                var tVal = PlatformSharp.ConvertDateTimeToTime64(val);
                Write(&tVal, 8);
            }
            else if (type == typeof(ByteArrayView))
            {
                var val = (ByteArrayView)sourceVal;
                Write<ByteArrayView>(val);
            }
            else if (type == typeof(string))
            {
                var val = (string)sourceVal;
                // Same record layout as Write<T>: a ushort count that includes the terminator, the
                // UTF-8 bytes, then a zero byte.
                var bytes = Encoding.UTF8.GetBytes(val);
                ushort strLength = (ushort)bytes.Length;

                if (strLength != bytes.Length)
                    throw new C4Exception(ErrorCode.Buffer_StringTooLong);

                int total = strLength + 2 + 1; // +1 for terminating char
                EnsureExtraCapacity(total);

                ushort prefix = (ushort)(strLength + 1); // length includes terminating char
                Write(&prefix, 2);
                if (strLength != 0)
                {
                    fixed (byte* pSrc = &bytes[0])
                    {
                        Write(pSrc, strLength);
                    }
                }
                byte terminator = 0;
                Write(&terminator, 1);
            }
            else
                throw new C4Exception(ErrorCode.Buffer_DataTypeNotSupported);

            PeldetroDataType newDataType = PeldetroDataType_Help.FromClrType(type);
            // Compared against the current field, which the nested view write above may already
            // have changed.
            if (newDataType != peldetroDataType)
            {
                if(peldetroDataType == PeldetroDataType.NoData)
                    peldetroDataType = newDataType;
                else
                    peldetroDataType = PeldetroDataType.CustomData;
            }
        }

        /// <summary>
        /// Reads exactly ln bytes with no prefix, and advances by ln whatever string results.
        /// </summary>
        public string ReadFixedString(int ln)
        {
            var res = data.ReadFixedStringAt(curPos, ln);
            curPos += ln;
            return res;
        }

        /// <summary>
        /// Reads size bytes at the cursor, packed into a ulong by the view, and advances by size.
        /// </summary>
        public ulong ReadBytes8(int size)
        {
            var res = data.ReadBytes8(curPos, size);
            curPos += size;
            return res;
        }

        /// <summary>
        /// Writes val as size bytes through the view, then folds dataType into peldetroDataType
        /// with the same merge rule as the typed writes. The default CustomData marks raw data.
        /// </summary>
        public void WriteBytes8(int size, ulong val, PeldetroDataType dataType = PeldetroDataType.CustomData)
        {
            EnsureExtraCapacity(size);
            data.WriteBytes8(curPos, size, val);
            curPos += size;

            if (dataType != peldetroDataType)
            {
                if(peldetroDataType == PeldetroDataType.NoData)
                    peldetroDataType = dataType;
                else
                    peldetroDataType = PeldetroDataType.CustomData;
            }
        }

        /// <summary>
        /// Reserves exactly ln bytes, so the field width is fixed no matter how long s is; fitting
        /// s into ln is left to WriteFixedStringAt.
        /// </summary>
        public void WriteFixedString(string s, int ln)
        {
            EnsureExtraCapacity(ln);
            data.WriteFixedStringAt(curPos, s, ln);
            curPos += ln;
        }

        /// <summary>
        /// Makes room for count bytes at the cursor. Inside length nothing happens. Otherwise a
        /// fixed buffer throws, and a growable one raises length to exactly curPos + count,
        /// resizing storage only when that exceeds capacity.
        /// </summary>
        private void EnsureExtraCapacity(int count)
        {
            if (curPos + count <= length)
                return;

            if (!autoExpand)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

            int newLength = curPos + count;
            if (newLength > data.Length)
            {
                // Rounds down to a multiple of 1024 and adds one step, so capacity always ends up
                // above newLength: 1500 becomes 2048, 2048 becomes 3072.
                int newCapacity = (newLength & (~1023)) + RESIZE_STEP;
                data = data.Resize(newCapacity);
            }

            length = newLength;
        }

        /// <summary>
        /// Reads a 4-byte time value at the cursor and advances by 4.
        /// </summary>
        public DateTime ReadTime32()
        {
            var res = data.ReadTime32(curPos);
            curPos += 4;
            return res;
        }

        /// <summary>
        /// Debug text such as "12/40b,capacity:1024b", giving cursor, length and capacity.
        /// </summary>
        public override string ToString()
        {
            return $"{curPos}/{Size}b,capacity:{Capacity}b";
        }
    }
}
