/*
 * Reads and writes bit fields of up to 64 bits at a bit cursor over a fixed ByteArrayView, with no
 * buffering: each call goes straight to the view's bit and byte helpers. sizeInBits marks the
 * usable end, can be smaller than the view, and is checked by the bit reads and bit writes before
 * they touch data. Values wider than 32 bits are split into a low 32-bit part followed by the
 * remainder, both on write and on read.
 */
using CALDAREX;
using CALDAREX.Collections;

namespace CALDAREX.Collections
{
    public class BitStreamBuffer
    {
        internal ByteArrayView data;
        /// <summary>
        /// Next bit to read or write, kept at or below sizeInBits by the constructor, SetSizeInBits
        /// and CurrentBitPosition.
        /// </summary>
        internal int curBitPos;
        /// <summary>
        /// Logical end in bits, never above data.Length * 8.
        /// </summary>
        internal int sizeInBits;

        /// <summary>
        /// A sizeInBits of -1 uses the whole view; a size beyond the view throws.
        /// </summary>
        public BitStreamBuffer(ByteArrayView data, int sizeInBits = -1)
        {
            this.data = data;
            this.curBitPos = 0;
            if (sizeInBits < 0)
                sizeInBits = data.Length*8;
            if (sizeInBits > data.Length*8)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            this.sizeInBits = sizeInBits;
        }

        public int CapacityInBytes => data.Length;

        public void SetSizeInBits(int sizeInBits)
        {
            if (sizeInBits > data.Length * 8)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            this.sizeInBits = sizeInBits;
            // Shrinking below the cursor pulls the cursor back to the new end, so curBitPos never
            // exceeds sizeInBits.
            if (curBitPos > sizeInBits)
                curBitPos = sizeInBits;
        }

        public void Rewind()
        {
            curBitPos = 0;
        }

        public int CurrentBitPosition { get { return curBitPos; } set { if (value > sizeInBits) throw new C4Exception(ErrorCode.Buffer_OutOfBounds); curBitPos = value; } }

        public int BitsLeft { get { return sizeInBits - curBitPos; } }

        public ByteArrayView UsedBuffer
        {
            get
            {
                int bytesUsed = curBitPos / 8;
                // A partial byte rounds up; e.g. 13 bits used gives 2 bytes.
                if ((curBitPos & 7) != 0)
                    bytesUsed++;
                return data[0, bytesUsed];
            }
        }

        public int UsedBytes
        {
            get
            {
                int bytesUsed = curBitPos / 8;
                if ((curBitPos & 7) != 0)
                    bytesUsed++;
                return bytesUsed;
            }
        }

        public void Write(ByteArrayView srcData, int srcOffset, int sizeInBytes)
        {
            // Byte-aligned data is copied in one block; otherwise each byte goes through WriteBits
            // as an 8-bit field.
            if (curBitPos % 8 == 0)
            {
                data.Write(curBitPos / 8, srcData, srcOffset, sizeInBytes);
                curBitPos += sizeInBytes * 8;
            }
            else
            {
                for (int i = 0; i < sizeInBytes; i++)
                    WriteBits(8, srcData.Read<byte>(i + srcOffset));
            }
        }

        // Slow path: writes bits from 64-bit value
        public void WriteBits(int bitCount, ulong val)
        {
            if (BitsLeft < bitCount)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

            // If bitCount is divisible by 8 and bitpos falls on byte boundary
            if (curBitPos % 8 == 0 && bitCount % 8 == 0)
            {
                // The whole-byte case writes bitCount / 8 bytes of val through the view and skips
                // the bit helpers.
                data.WriteBytes8(curBitPos / 8, bitCount / 8, val);
                curBitPos += bitCount;
            }
            else
            {
                // Wider values are written low half first; e.g. for 40 bits the low 32 go out,
                // then the top 8 after val is shifted right by 32.
                if (bitCount > 32)
                {
                    data.WriteBits32(curBitPos, 32, (uint)val);
                    curBitPos += 32;
                    bitCount -= 32;
                    val = val >> 32;
                }

                data.WriteBits32(curBitPos, bitCount, (uint)val);
                curBitPos += bitCount;
            }
        }

        // Write bits from 32-bit value
        public void WriteBits32(int bitCount, uint val)
        {
            if (BitsLeft < bitCount)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

            data.WriteBits32(curBitPos, bitCount, val);
            curBitPos += bitCount;
        }

        // Read bits into 32-bit value (bits are LSB adjusted on return)
        public uint ReadBits32(int bitCount)
        {
            if (BitsLeft < bitCount)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

            uint val = data.ReadBits32(curBitPos, bitCount);
            curBitPos += bitCount;
            return val;
        }

        // Read bits into 64-bit value (bits are LSB adjusted on return)
        public ulong ReadBits64(int bitCount)
        {
            if (BitsLeft < bitCount)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

            // Up to 32 bits fit in one view read.
            if (bitCount <= 32)
            {
                uint val = data.ReadBits32(curBitPos, bitCount);
                curBitPos += bitCount;
                return val;
            }

            ulong val2 = 0;
            val2 = data.ReadBits32(curBitPos, 32);
            curBitPos += 32;
            bitCount -= 32;
            ulong val3 = data.ReadBits32(curBitPos, bitCount);
            curBitPos += bitCount;

            // The first 32 bits read form the low half, matching the order WriteBits uses.
            return val3 << 32 | val2;
        }

        public override string ToString()
        {
            return $"{curBitPos}/{sizeInBits}bits,buffer:{data.Length}b";
        }
    }
}
