using CALDAREX.Peldetro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace CALDAREX.Collections
{
    /// <summary>
    /// A view into raw bytes.
    /// </summary>
    public class ByteArrayView : IEnumerable<byte>, IEquatable<ByteArrayView>
    {
        #region Pseudo Constructors

        /// <summary>
        /// Returns a string representation of the view.
        /// </summary>
        /// <returns>Debug string.</returns>
        public override string ToString()
        {
            return string.Format("{0}b", Length);
        }

        #endregion // ToString

        #region IEquatable

        /// <summary>
        /// Determines if the supplied object is the same as this object.
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns>True if they are the same.</returns>
        public bool Equals(ByteArrayView other)
        {
            if (other == null)
            {
                return false;
            }

            return CompareTo(other) == 0;
        }
        #endregion IEquatable

        internal void InternalSetSize(int size)
        {
            // Only the end is checked against the backing array; the view keeps its offset and may
            // grow into bytes beyond its old end.
            if (size + sourceOffset > sourceData.Length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            length = size;
        }

        

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="size">Size of buffer to allocate.</param>
        public ByteArrayView(int size)
        {
            sourceData = new byte[size];
            length = size;
            sourceOffset = 0;
        }

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="source">Byte array to take the source data.</param>
        /// <param name="offset">View Offset of view into the byte array.</param>
        /// <param name="length">View Length of view into the byte array.</param>
        /// <exception cref="C4Exception">offset+length is greater than the length of the byte array.</exception>
        public ByteArrayView(byte[] source, int offset = 0, int length = -1)
        {
            var sourceLength = 0;

            // A null source is accepted as a view of length 0 when offset and length allow it.
            if (source != null)
            {
                sourceLength = source.Length;
            }

            if (length < 0)
            {
                // A negative length means everything from offset to the end of the array; with a
                // null source this yields -offset.
                length = sourceLength - offset;
            }

            //test the offset and length are both in the range of the original buffer.
            if ((offset + length) > sourceLength)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }

            this.sourceData = source;
            this.length = length;
            this.sourceOffset = offset;
        }

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="sourceView">Byte array to take the source data.</param>
        /// <param name="offset">Offset of view into the byte array.</param>
        /// <param name="length">Length of view into the byte array.</param>
        /// <exception cref="C4Exception">offset+length is greater than the length of the byte array.</exception>
        public ByteArrayView(ByteArrayView sourceView, int offset = 0, int length = -1)
        {
            if (length < 0)
            {
                length = sourceView.Length - offset;
            }

            //test the offset and length are both in the range of the original buffer.
            if ((offset + length) > sourceView.Length || offset < 0 || length < 0)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }

            this.sourceData = sourceView.sourceData;
            this.length = length;
            // Sub-views share the same array, so writes through either are visible in both.
            this.sourceOffset = sourceView.sourceOffset + offset;
        }

        /// <summary>
        /// Get sub view into this view.
        /// </summary>
        /// <param name="offset">offset to sub view</param>
        /// <param name="length">length of sub view</param>
        /// <returns>Sub view</returns>
        public ByteArrayView this[int offset, int length]
        {
            get
            {
                return new ByteArrayView(this, offset, length);
            }
        }

        /// <summary>
        /// Gives out the shared array without copying; changes to it change this view.
        /// </summary>
        public void GetRawBuffer(out byte[] buf, out int offset, out int length)
        {
            buf = this.sourceData;
            offset = this.sourceOffset;
            length = this.length;
        }

        #region Public Instance Methods

        #region Accessors

        /// <summary>
        /// Gets the length of the array.
        /// </summary>
        public int Length
        {
            get
            {
                return this.length;
            }
        }

        /// <summary>
        /// Gets a value from the byte array.
        /// </summary>
        /// <param name="index">Offset of value to get.</param>
        /// <returns></returns>
        public byte this[int index]
        {
            get
            {
                // The index is not checked against Length, so it can reach bytes of the shared
                // array outside the view.
                return this.sourceData[sourceOffset + index];
            }
            set
            {
                this.sourceData[sourceOffset + index] = value;
            }
        }
        #endregion // Accessors

        #region Read

        /// <summary>
        /// Read an arbitrary bit field of the byte array.
        /// </summary>
        /// <param name="offsetInBits">Offset in bits to read the bit field.</param>
        /// <param name="sizeInBits">Size in bits of the desired bit field.</param>
        /// <exception cref="C4Exception">The bit offset or size is out of range.</exception>
        /// <returns></returns>
        public uint ReadBits32(int offsetInBits, int sizeInBits)
        {
            if (sizeInBits > 32)
            {
                throw new C4Exception(ErrorCode.ParameterOutOfRange);
            }
            unsafe
            {
                int start = offsetInBits;

                // Bit 0 of the field is the least significant bit of byte offsetInBits / 8, so
                // fields are read little-endian across bytes.
                int byteOffset = start >> 3;
                int bitOffset = start & 7;
                int end = start + sizeInBits;
                // Rounds the end bit up to whole bytes; a field ending exactly on a byte boundary
                // does not need the next byte.
                int byteSize = end >> 3;

                if ((end & (7)) != 0)
                {
                    byteSize++;
                }

                // byteSize counts bytes from the start of the view up to the last touched bit, so
                // it is compared against the whole view length. Example: offset 12, size 8 ends at
                // bit 20, so 3 bytes are needed.
                if (byteSize > length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                uint value;
                fixed (byte* pData = &this.sourceData[sourceOffset + byteOffset])
                {
                    // The first byte supplies its top 8 - bitOffset bits; each further byte is
                    // shifted in above them, so offset 3 and size 10 take bits 3..7 of byte 0 and
                    // bits 0..4 of byte 1.
                    value = (uint)*pData >> bitOffset;
                    int shift = 8 - bitOffset;
                    int i = 1;
                    while (shift < sizeInBits)
                    {
                        value |= (((uint)pData[i]) << shift);
                        shift += 8;
                        i++;
                    }
                }

                // The mask is built in 64 bits so a size of 32 gives 0xFFFFFFFF rather than a
                // shift by 32 that would wrap to a shift by 0.
                value &= (uint)((1L << sizeInBits) - 1);
                return value;
            }
        }

        /// <summary>
        /// Write an arbitrary bit field of the byte array, laid out as ReadBits32 reads it; the
        /// bits around the field keep their values.
        /// </summary>
        /// <exception cref="C4Exception">The bit offset or size is out of range.</exception>
        public void WriteBits32(int offsetInBits, int sizeInBits, uint value)
        {
            if (sizeInBits > 32)
            {
                throw new C4Exception(ErrorCode.ParameterOutOfRange);
            }
            int end = offsetInBits + sizeInBits;
            if (((end + 7) >> 3) > length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            for (int bit = 0; bit < sizeInBits; bit++)
            {
                int pos = offsetInBits + bit;
                int index = sourceOffset + (pos >> 3);
                byte mask = (byte)(1 << (pos & 7));
                if (((value >> bit) & 1) != 0)
                    sourceData[index] |= mask;
                else
                    sourceData[index] &= (byte)~mask;
            }
        }

        /// <summary>
        /// Read 1, 2, 4 or 8 bytes from the byte array.
        /// </summary>
        /// <param name="offset">Offset at which the data starts.</param>
        /// <param name="size">Number of bytes to copy.</param>
        /// <exception cref="C4Exception">The source buffer is out of range.</exception>
        /// <returns></returns>
        public unsafe ulong ReadBytes8(int offset, int size)
        {
            // One check covers every supported size; unsupported sizes above 8 are rejected only
            // after it, so an oversized request near the end reports out-of-bounds first.
            if (offset + size > length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            if (size == 1)
            {
                return sourceData[sourceOffset + offset];
            }
            if (size == 2)
            {
                offset += sourceOffset;
                // Two-byte values are assembled explicitly as little-endian, independent of
                // platform byte order.
                return (ushort)(this.sourceData[offset + 0] + (this.sourceData[offset + 1] << 8));
            }

            if (size == 4)
            {
                fixed (byte* pData = &sourceData[sourceOffset + offset])
                {
                    return SafeBinaryIo.ReadUnaligned_uint(pData);
                }
            }
            if (size == 8)
            {
                fixed (byte* pData = &sourceData[sourceOffset + offset])
                {
                    return SafeBinaryIo.ReadUnaligned_ulong(pData);
                }
            }

            if (size > 8)
            {
                throw new C4Exception(ErrorCode.Buffer_DataTypeNotSupported);
            }
            // Sizes 3, 5, 6 and 7 are copied byte by byte into the low bytes of tmp; the remaining
            // bytes of tmp are not set by this method.
            ulong tmp;
            Read(offset, &tmp, size);
            return tmp;
        }

        /// <summary>
        /// Write 1, 2, 4 or 8 bytes to the byte array.
        /// </summary>
        /// <param name="offset">Offset into the byte array.</param>
        /// <param name="size">Number of bytes to write (1, 2, 4 or 8)</param>
        /// <param name="val">Value to write.</param>
        /// <exception cref="C4Exception">Offset is out of range.</exception>
        public unsafe void WriteBytes8(int offset, int size, ulong val)
        {
            if (offset + size > length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }

            if (size == 1)
            {
                sourceData[sourceOffset + offset] = (byte)val;
                return;
            }
            if (size == 2)
            {
                sourceData[sourceOffset + offset] = (byte)val;
                sourceData[sourceOffset + offset + 1] = (byte)(val >> 8);
                return;
            }
            if (size == 4)
            {
                fixed (byte* pData = &sourceData[sourceOffset + offset])
                {
                    SafeBinaryIo.WriteUnaligned_uint(pData, (uint)val);
                }
                return;
            }
            if (size == 8)
            {
                fixed (byte* pData = &sourceData[sourceOffset + offset])
                {
                    SafeBinaryIo.WriteUnaligned_ulong(pData, val);
                }
                return;
            }
            if (size > 8)
            {
                throw new C4Exception(ErrorCode.Buffer_DataTypeNotSupported);
            }
            // Sizes 3, 5, 6 and 7 copy the low bytes of val on a little-endian platform, because
            // the copy starts at the first byte in memory of val.
            Write(offset, &val, size);
        }

        /// <summary>
        /// Copy an arbitrary number of bytes from the byte array to an arbitrary unmanaged pointer.
        /// </summary>
        /// <param name="offset">Offset at which the data starts.</param>
        /// <param name="pDest">Destination.</param>
        /// <param name="size">Number of bytes to copy.</param>
        /// <exception cref="C4Exception">The source buffer is out of range.</exception>
        public unsafe void Read(int offset, void* pDest, int size)
        {
            if (size == 0)
            {
                return;
            }
            var end = offset + size;

            if (end > length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }

            var pDestination = (byte*)pDest;
            fixed (byte* pSrcStart = &sourceData[sourceOffset + offset])
            {
                for (int n = 0; n < size; n++)
                {
                    pDestination[n] = pSrcStart[n];
                }
            }
        }
        #endregion // Read

        #region Write

        /// <summary>
        /// Copies the byte array to the destination array
        /// </summary>
        /// <param name="offset">Offset into this view.</param>
        /// <param name="srcData">Src Buffer.</param>
        public void Write(int offset, ByteArrayView srcData)
        {
            Write(offset, srcData, 0, srcData.Length);
        }

        /// <summary>
        /// Copies the byte array to the destination array.
        /// </summary>
        /// <param name="offset">Destination offset.</param>
        /// <param name="srcData">Source buffer.</param>
        /// <param name="srcOffset">Source offset.</param>
        /// <param name="sizeInBytes">Size in bytes. Specify -1 to copy the entire source.</param>
        /// <returns></returns>
        public unsafe void Write(int offset, ByteArrayView srcData, int srcOffset, int sizeInBytes = -1)
        {
            if (sizeInBytes < 0)
            {
                sizeInBytes = srcData.Length;
            }
            if (srcData.length < sizeInBytes + srcOffset)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            if (sizeInBytes == 0)
            {
                return;
            }
            fixed (byte* pSource = &srcData.sourceData[srcData.sourceOffset + srcOffset])
            {
                Write(offset, pSource, sizeInBytes);
            }
            return;
        }

        /// <summary>
        /// Copy n bytes from an arbitrary source to the byte array.
        /// </summary>
        /// <param name="offset">Destination offset.</param>
        /// <param name="pSource">Source buffer.</param>
        /// <param name="size">Size of source buffer.</param>
        public unsafe void Write(int offset, void* pSource, int size)
        {
            if (size == 0)
            {
                return;
            }
            var end = offset + size;

            if (end > length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }

            var pSrc = (byte*)pSource;
            fixed (byte* pDestStart = &this.sourceData[sourceOffset + offset])
            {
                for (int n = 0; n < size; n++)
                {
                    pDestStart[n] = *pSrc++;
                }
            }
        }

        /// <summary>
        /// Copy n bytes from an arbitrary source to the byte array.
        /// </summary>
        /// <param name="offset">Destination offset.</param>
        /// <param name="pSource">Source buffer.</param>
        /// <param name="sourceBitOffset">Source bit offset.</param>
        /// <param name="size">Size to copy.</param>
        internal unsafe void WriteWithBitOffset(int offset, void* pSource, int sourceBitOffset, int size)
        {
            int end = offset + size;

            if(end > length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }

            byte* pSrc = (byte*)pSource;
            // Whole bytes of the bit offset advance the pointer; only the remaining 0..7 bits are
            // shifted per byte.
            pSrc += sourceBitOffset/8;
            sourceBitOffset = sourceBitOffset % 8;

            fixed (byte* pDestStart = &this.sourceData[sourceOffset + offset])
            {
                for (int n = 0; n < size; n++)
                {
                    // Each destination byte takes the top bits of the current source byte and the
                    // low bits of the next one, so a nonzero bit offset reads one byte past the
                    // last whole source byte.
                    uint nextByte = (uint)(*pSrc >> sourceBitOffset);
                    if (sourceBitOffset != 0)
                    {
                        nextByte |= ((uint)pSrc[1]) << (8 - sourceBitOffset);
                    }
                    pDestStart[n] = (byte)nextByte;
                    pSrc++;
                }
            }
        }
        #endregion // Write

        #region Unchecked 8-32 bit access

        /// <summary>
        /// These unchecked accessors skip the bounds checks; the caller must ensure offset and size
        /// fit the view.
        /// </summary>
        internal byte ReadByteUnchecked(int offset)
        {
            return this.sourceData[sourceOffset + offset];
        }

        internal ushort ReadUshortUnchecked(int offset)
        {
            offset += sourceOffset;
            return (ushort)(this.sourceData[offset + 0] + (this.sourceData[offset + 1] << 8));
        }

        internal unsafe uint ReadUintUnchecked(int offset)
        {
            fixed (byte* pData = &sourceData[sourceOffset + offset])
            {
                return SafeBinaryIo.ReadUnaligned_uint(pData);
            }
        }

        internal void WriteByteUnchecked(int offset, byte val)
        {
            sourceData[sourceOffset + offset] = val;
        }

        internal unsafe void WriteUshortUnchecked(int offset, ushort val)
        {
            fixed (byte* pData = &sourceData[sourceOffset + offset])
            {
                SafeBinaryIo.WriteUnaligned_ushort(pData, val);
            }
        }

        internal unsafe void WriteUintUnchecked(int offset, uint val)
        {
            fixed (byte* pData = &sourceData[sourceOffset + offset])
            {
                SafeBinaryIo.WriteUnaligned_uint(pData, val);
            }
        }
        #endregion

        #region Convenience Methodss
        //don't use these in time-critical or patching areas
        public DateTime ReadTime32(int offset)
        {
            uint val = Read<uint>(offset);
            var result = PlatformSharp.ConvertTime32ToDateTime(val);
            return result;
        }

        /// <summary>
        /// Read a value of type T from the array.
        /// T can be one of:
        /// byte, sbyte, short, ushort, int, uint, long, ulong, float, double, DateTime, string.
        /// </summary>
        /// <typeparam name="T">Type to read.</typeparam>
        /// <param name="offset">Offset from which to read.</param>
        /// <returns>The value.</returns>
        public unsafe T Read<T>(int offset)
        {
            // Negative offsets are rejected here once; the typed branches below check only the
            // upper bound.
            if (offset < 0)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            var type = typeof(T).TypeHandle;

            if (type.Equals(typeof(byte).TypeHandle))
            {
                if (offset >= this.length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                return (T)(object)this.sourceData[sourceOffset + offset];
            }
            else if (type.Equals(typeof(sbyte).TypeHandle))
            {
                if (offset >= this.length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                var value = (sbyte)this.sourceData[sourceOffset + offset];
                return (T)(object)value;
            }
            else if (type.Equals(typeof(short).TypeHandle))
            {
                if(offset+2 > length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                offset += sourceOffset;
                short ret = (short)(this.sourceData[offset + 0] + (this.sourceData[offset + 1] << 8));
                return (T)(object)ret;
            }
            else if (type.Equals(typeof(ushort).TypeHandle))
            {
                if (offset + 2 > length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                offset += sourceOffset;
                ushort ret = (ushort)(this.sourceData[offset + 0] + (this.sourceData[offset + 1] << 8));
                return (T)(object)ret;
            }
            else if (type.Equals(typeof(int).TypeHandle))
            {
                int value;
                Read(offset, &value, 4);
                return (T)(object)value;
            }
            else if (type.Equals(typeof(uint).TypeHandle))
            {
                uint value;
                Read(offset, &value, 4);
                return (T)(object)value;
            }
            else if (type.Equals(typeof(long).TypeHandle))
            {
                long value;
                Read(offset, &value, 8);
                return (T)(object)value;
            }
            else if (type.Equals(typeof(ulong).TypeHandle))
            {
                ulong value;
                Read(offset, &value, 8);
                return (T)(object)value;
            }
            else if (type.Equals(typeof(float).TypeHandle))
            {
                float value;
                Read(offset, &value, 4);
                return (T)(object)value;
            }
            else if (type.Equals(typeof(double).TypeHandle))
            {
                double value;
                Read(offset, &value, 8);
                return (T)(object)value;
            }
            else if (type.Equals(typeof(DateTime).TypeHandle))
            {
                Int64 val;
                Read(offset, &val, 8);
                var result = PlatformSharp.ConvertTime64ToDateTime(val);
                return (T)(object)result;
            }
            else if (type.Equals(typeof(string).TypeHandle))
            {
                // Strings are stored as a 2-byte length prefix followed by that many bytes;
                // trailing zero bytes end the text early.
                UInt16 len;
                Read(offset, &len, 2);
                var result = ReadFixedStringAt(offset + 2, len);
                return (T)(object)result;
            }
            throw new C4Exception(ErrorCode.NotSupported);
        }

        public string ReadFixedStringAt(int offset, int ln)
        {
            var end = offset + ln;
            if (end > length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            //trim \0 chars off the end
            for(int n = 0; n < ln; n++)
            {
                if(sourceData[sourceOffset+offset+n]==0)
                {
                    ln = n;
                    break;
                }
            }
            // Only the bytes before any zero are decoded as UTF-8.
            return Encoding.UTF8.GetString(this.sourceData, sourceOffset + offset, ln);
        }

        public void WriteFixedStringAt(int offset, string s, int ln)
        {
            var end = offset + ln;
            if (end > length)
            {
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            }
            var s2 = s;
            // The cut is by UTF-16 chars, but the limit is applied again to the UTF-8 bytes below,
            // so multi-byte text is cut to ln bytes and may end mid-character.
            if (s.Length > ln)
            {
                s2 = s.Substring(0, ln);
            }

            //make a fixed length array of the string chars.
            var arr = Encoding.UTF8.GetBytes(s2);
            if (ln != 0)
            {
                offset += sourceOffset;
                int n = ln;
                //copy what's available
                if (arr.Length < n)
                {
                    n = arr.Length;
                }

                for (int k = 0; k < n; k++)
                {
                    sourceData[offset + k] = arr[k];
                }

                offset += n;
                n = ln - n;

                // Pads the rest of the fixed field with zeros so that reading back stops at the
                // end of the text.
                while (n > 0)
                {
                    sourceData[offset] = 0;
                    offset++;
                    n--;
                }
            }
        }

        /// <summary>
        /// Converts whole buffer to a byte array.
        /// </summary>
        /// <returns>ByteArray</returns>
        public byte[] ToByteArray()
        {
            byte[] res = new byte[this.length];
            for(int n = 0; n < this.length; n++)
            {
                res[n] = this.sourceData[sourceOffset + n];
            }
            return res;
        }

        /// <summary>
        /// Copy the binary value of a PeldetroVariant into the buffer.
        /// </summary>
        /// <param name="offset">Offset into the buffer.</param>
        /// <param name="val">PeldetroVariant to get data type.</param>
        public void Write(int offset, PeldetroVariant val)
        {
            switch (val.DataType)
            {
                case PeldetroDataType.String:
                    {
                        Write<string>(offset, val.ToString());
                    } break;
                case PeldetroDataType.Byte:
                    {
                        Write<byte>(offset, val.ToByte());
                    } break;
                // This case writes a single sbyte, as written below.
                case PeldetroDataType.NumericTypes_Start:
                    {
                        Write<sbyte>(offset, val.ToSbyte());
                    } break;

                case PeldetroDataType.Short:
                    {
                        Write<short>(offset, val.ToShort());
                    } break;
                case PeldetroDataType.Word:
                    {
                        Write<ushort>(offset, val.ToUshort());
                    } break;
                //32bit int
                case PeldetroDataType.Long:
                    {
                        //32 bit
                        Write<int>(offset, val.ToInt());
                    } break;
                case PeldetroDataType.DWord:
                    {
                        Write<uint>(offset, val.ToUint());
                    } break;

                //64 bit int
                case PeldetroDataType.Int64:
                    {
                        Write<long>(offset, val.ToLong());
                    }
                    break;
                case PeldetroDataType.QWord:
                    {
                        Write<ulong>(offset, val.ToUlong());
                    } break;

                //float
                case PeldetroDataType.ShortReal:
                    {
                        Write<float>(offset, val.ToFloat());
                    } break;

                case PeldetroDataType.Real:
                    {
                        Write<double>(offset, val.ToDouble());
                        break;
                    }
                case PeldetroDataType.Time64:
                    {
                        Write<DateTime>(offset, val.ToDateTime());
                    } break;
                // Other data types write nothing and raise no error.
                default:
                    {

                    } break;
            }
        }

        /// <summary>
        /// Write a value of type T to the buffer.
        /// T can be one of:
        /// byte, sbyte, short, ushort, int, uint, long, ulong, float, double, DateTime, PeldetroVariant, String.
        /// </summary>
        /// <typeparam name="T">Type to write</typeparam>
        /// <param name="offset">Offset into buffer.</param>
        /// <param name="val">Value to write.</param>
        public unsafe void Write<T>(int offset, T val)
        {
            var type = typeof(T);

            if (type == typeof(byte))
            {
                if (offset >= this.length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                var value = (byte)(object)val;
                this.sourceData[sourceOffset + offset] = value;
            }
            else if (type == typeof(sbyte))
            {
                if (offset >= this.length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                var value = (sbyte)(object)val;
                this.sourceData[sourceOffset + offset] = (byte)value;
            }
            else if (type == typeof(short))
            {
                if (offset + 2 > length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                var value = (short)(object)val;
                fixed (byte* pDest = &this.sourceData[sourceOffset + offset])
                {
                    SafeBinaryIo.WriteUnaligned_ushort(pDest, (ushort)value);
                }
            }
            else if (type == typeof(ushort))
            {
                if (offset + 2 > length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                var value = (ushort)(object)val;
                fixed (byte* pDest = &this.sourceData[sourceOffset + offset])
                {
                    SafeBinaryIo.WriteUnaligned_ushort(pDest, value);
                }
            }
            else if (type == typeof(int))
            {
                if (offset + 4 > length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                var value = (int)(object)val;
                fixed (byte* pDest = &this.sourceData[sourceOffset + offset])
                {
                    SafeBinaryIo.WriteUnaligned_uint(pDest, (uint)value);
                }
            }
            else if (type == typeof(uint))
            {
                if (offset + 4 > length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                var value = (uint)(object)val;
                fixed (byte* pDest = &this.sourceData[sourceOffset + offset])
                {
                    SafeBinaryIo.WriteUnaligned_uint(pDest, value);
                }
            }
            else if (type == typeof(long))
            {
                if (offset + 8 > length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                var value = (long)(object)val;
                fixed (byte* pDest = &this.sourceData[sourceOffset + offset])
                {
                    SafeBinaryIo.WriteUnaligned_ulong(pDest, (ulong)value);
                }
            }
            else if (type == typeof(ulong))
            {
                if (offset + 8 > length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                var value = (ulong)(object)val;
                fixed (byte* pDest = &this.sourceData[sourceOffset + offset])
                {
                    SafeBinaryIo.WriteUnaligned_ulong(pDest, value);
                }
            }
            else if (type == typeof(float))
            {
                if (offset + 4 > length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                var value = (float)(object)val;
                fixed (byte* pDest = &this.sourceData[sourceOffset + offset])
                {
                    SafeBinaryIo.WriteUnaligned_float(pDest, (float)value);
                }
            }
            else if (type == typeof(double))
            {
                if (offset + 8 > length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                var value = (double)(object)val;
                fixed (byte* pDest = &this.sourceData[sourceOffset + offset])
                {
                    SafeBinaryIo.WriteUnaligned_double(pDest, (double)value);
                }
            }
            else if (type == typeof(DateTime))
            {
                if (offset + 8 > length)
                {
                    throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
                }
                var value = (DateTime)(object)val;
                var tim = PlatformSharp.ConvertDateTimeToTime64(value);
                fixed (byte* pDest = &this.sourceData[sourceOffset + offset])
                {
                    SafeBinaryIo.WriteUnaligned_ulong(pDest, (ulong)tim);
                }
            }
            else if (type == typeof(string))
            {
                string value = (string)(object)val;
                var arr = Encoding.UTF8.GetBytes(value);
                // Narrowing to ushort loses the count for encodings of 65536 bytes or more, which
                // the comparison below detects.
                ushort length = (ushort)arr.Length;
                if (length != arr.Length)
                {
                    throw new C4Exception(ErrorCode.Buffer_StringTooLong);
                }
                // The stored length counts the terminating zero byte, so "ab" is written as length
                // 3, then 'a', 'b', 0, taking 5 bytes from offset. An empty string is written as
                // length 1 and a single zero byte.
                length++;
                Write(offset, &length, 2);
                if (length > 1)
                {
                    fixed (byte* src = &arr[0])
                    {
                        Write(offset + 2, src, length - 1);
                    }
                }
                byte nullChar = 0;
                // Writes the terminator directly after the text, at offset + 2 + byte count.
                Write(offset + 2 + length - 1, &nullChar, 1);
            }
            else if (type == typeof(PeldetroVariant))
            {
                Write(offset, (PeldetroVariant)(object)val);
            }
            else
            {
                throw new C4Exception(ErrorCode.Buffer_DataTypeNotSupported);
            }
        }

        #endregion
        #region Buffer Manipulation

        /// <summary>
        /// Create a new buffer of different size and copy the contents.
        /// </summary>
        /// <param name="newSize">Size after resize</param>
        /// <returns>Resized version of the data.</returns>
        internal ByteArrayView Resize(int newSize)
        {
            ByteArrayView newData = new ByteArrayView(newSize);
            // Copies only the shorter of old and new length; a grown view keeps zeros after the
            // old data.
            int length = this.length;
            if (this.length > newSize)
            {
                length = newSize;
            }
            Array.Copy(this.sourceData, this.sourceOffset, newData.sourceData, newData.sourceOffset, length);

            return newData;
        }

        /// <summary>
        /// Overwrites all the bytes of the byte array with the specified value.
        /// </summary>
        /// <param name="value">Byte value to fill.</param>
        public unsafe void Fill(byte value)
        {
            // Taking the address of the first element throws for a zero-length view at the end of
            // the array.
            fixed (byte* pData = &sourceData[sourceOffset])
            {
                for (int offset = 0; offset < length; offset++)
                {
                    pData[offset] = value;
                }
            }
        }

        #endregion
        /// <summary>
        /// Return Binary Marshal size of a type.
        /// </summary>
        /// <typeparam name="T">Type to get.</typeparam>
        /// <returns>Source buffer size (bytes).</returns>
        public static int BinarySizeOf<T>()
        {
            Type type = typeof(T);
            if (type == typeof(byte))
            {
                return 1;
            }
            else if (type == typeof(sbyte))
            {
                return 1;
            }
            else if (type == typeof(short))
            {
                return 2;
            }
            else if (type == typeof(ushort))
            {
                return 2;
            }
            else if (type == typeof(int))
            {
                return 4;
            }
            else if (type == typeof(uint))
            {
                return 4;
            }
            else if (type == typeof(long))
            {
                return 8;
            }
            else if (type == typeof(ulong))
            {
                return 8;
            }
            else if (type == typeof(float))
            {
                return 4;
            }
            else if (type == typeof(double))
            {
                return 8;
            }
            else if (type == typeof(DateTime))
            {
                return 8;
            }
            else if (type == typeof(string))
            {
                // Strings have no fixed size, so 0 is returned instead of throwing.
                return 0; //not yet valid.
            }
            throw new C4Exception(ErrorCode.Buffer_DataTypeNotSupported);
        }

        /// <summary>
        /// Calculates the sum of all bytes in the byte array (or a given section of it)
        /// </summary>
        /// <param name="offset">Offset into buffer.</param>
        /// <param name="length">Length of section. Set to -1 to calculate whole buffer.</param>
        /// <returns>Sum of all bytes.</returns>
        public uint CalculateByteSum(int offset = 0, int length = -1)
        {
            if (length == -1)
            {
                length = this.length - offset;
            }
            if (offset < 0 || length < 0 || (offset + length) > this.length)
            {
                throw new ArgumentOutOfRangeException();
            }
            offset += sourceOffset;
            uint sum = 0;
            int end = offset + length;
            // The sum is unsigned 32-bit and wraps on overflow; with bytes of at most 255 that
            // needs over 16 million bytes.
            for (; offset < end; offset++)
            {
                sum += this.sourceData[offset];
            }
            return sum;
        }
        #endregion // Public Instance Methods

        /// <summary>
        /// Orders views byte by byte as unsigned values, then by length, so a prefix sorts before
        /// the longer view. A null rhs throws.
        /// </summary>
        public int CompareTo(ByteArrayView rhs)
        {
            int lim = this.length;
            if (rhs.length < lim)
            {
                lim = rhs.length;
            }
            for (int n = 0; n < lim; n++)
            {
                if (this[n] < rhs[n])
                {
                    return -1;
                }
                if (this[n] > rhs[n])
                {
                    return 1;
                }
            }
            if (this.length < rhs.length)
            {
                return -1;
            }
            if (this.length > rhs.length)
            {
                return 1;
            }

            return 0;
        }

        #region IEnumerable

        public IEnumerator<byte> GetEnumerator()
        {
            // Yields only the bytes inside the view, not the whole backing array.
            int end = sourceOffset + length;
            for (int n = sourceOffset; n < end; n++)
            {
                yield return sourceData[n];
            }
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Wraps the whole array without copying, so writes through the view change the array.
        /// </summary>
        public static implicit operator ByteArrayView(byte[] rawBuffer)
        {
            return new ByteArrayView(rawBuffer, 0, -1);
        }

        #region Private Instance Fields

        private byte[] sourceData;
        private int sourceOffset;
        private int length;
        #endregion // Private Instance Fields
    }
}
