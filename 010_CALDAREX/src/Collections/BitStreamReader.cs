/*
 * Reads bit fields from a ByteArrayView, taking lower bits of each 32-bit word first. The word
 * that holds the cursor is cached in buf, so reads inside one word do not reload it.
 * ReadBits32Unchecked loads a fresh word whenever the cursor sits on a 32-bit boundary. Otherwise
 * it shifts bits out of buf, fetching the following word when a field crosses the boundary. Any
 * cursor jump, through CurrentBitPosition or the byte-aligned copy, is followed by LoadBuffer so
 * buf matches the new position. Bytes past the end of data read as zero.
 */
using System;
using CALDAREX;
using CALDAREX.Collections;

namespace CALDAREX.Collections
{
    public class BitStreamReader
    {
        private ByteArrayView data;
        internal int curBitPos;
        internal int sizeInBits;

        /// <summary>
        /// Holds the 32-bit word containing curBitPos whenever curBitPos is not a multiple of 32.
        /// At a multiple of 32 it may be stale, because the next read reloads it.
        /// </summary>
        private UInt32 buf; // Buffered data

        public BitStreamReader(ByteArrayView buffer, int sizeInBits = -1)
        {
            data = buffer;
            if (sizeInBits < 0)
                sizeInBits = data.Length * 8;
            if (sizeInBits > data.Length * 8)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            this.sizeInBits = sizeInBits;
            // Starting at bit 0 needs no preload, since the first read lands on a word boundary.
            Rewind();
        }

        public int CapacityInBytes => data.Length;

        public void SetSizeInBits(int sizeInBits)
        {
            if (sizeInBits > data.Length * 8)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            this.sizeInBits = sizeInBits;
            Rewind();
        }

        public void Rewind()
        {
            curBitPos = 0;
            buf = 0;
        }

        /// <summary>
        /// Setting the position reloads buf, since ReadBits32Unchecked trusts buf at unaligned
        /// positions.
        /// </summary>
        public int CurrentBitPosition { get { return curBitPos; } set { curBitPos = value; LoadBuffer(); } }

        public int BitsLeft { get { return sizeInBits - curBitPos; } }

        public ByteArrayView UsedBuffer
        {
            get
            {
                int bytesUsed = curBitPos / 8;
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

        public void ReadToByteArray(ByteArrayView dstData, int dstOffset, int sizeInBytes)
        {
            // The whole byte count is checked against BitsLeft up front, because the per-byte
            // reads below check nothing.
            if (BitsLeft < sizeInBytes * 8)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

            if (curBitPos % 8 == 0)
            {
                // Quick path
                dstData.Write(dstOffset, data, curBitPos / 8, sizeInBytes);
                curBitPos += sizeInBytes * 8;
                // After a block copy the cursor can sit mid-word (byte-aligned, e.g. bit 40), so
                // buf is refilled for that word.
                LoadBuffer();
            }
            else
            {
                // Scooch path
                for (int i = 0; i < sizeInBytes; i++)
                {
                    byte val = (byte) ReadBits32Unchecked(8);
                    dstData.WriteByteUnchecked(dstOffset + i, val);
                }
            }
        }

        // Fast path: read bits from current position into 32bit value.
        // Parameters are NOT checked!
        public uint ReadBits32Unchecked(int sizeInBits)
        {
            // Offset of the cursor inside its 32-bit word.
            int bitPos = curBitPos & 31;
            uint res;

            if (bitPos == 0)
            {
                // At a word boundary the whole word is loaded, which also refreshes buf for the
                // reads that follow.
                buf = LoadWord(curBitPos >> 3);
                res = buf;
            }
            else
            {
                // Peek into buffered dword below current pos
                res = buf >> bitPos;
                // Example: bitPos 28 reading 8 bits takes 4 bits from buf and 4 from the next
                // word, shifted left by 4 so they sit above the first 4.
                if (bitPos + sizeInBits > 32)
                {
                    // Need more bits from next dword
                    int nextPos = 32 + (curBitPos & ~31) >> 3;
                    buf = LoadWord(nextPos);

                    res |= buf << (32 - bitPos);
                }
            }

            curBitPos += sizeInBits;

            // Mask result if less than word size
            if (sizeInBits != 32)
                res = (uint)((ulong)res & (1u << sizeInBits) - 1);

            return res;
        }

        // Slow path: read bits from current position into 64-bit value
        public ulong ReadBits64(int sizeInBits)
        {
            if (BitsLeft < sizeInBits)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            // Up to 32 bits need one read; wider fields are read low 32 bits first, then the rest
            // is shifted into the high half.
            if (sizeInBits <= 32)
                return ReadBits32Unchecked(sizeInBits);

            ulong val = 0;
            val = ReadBits32Unchecked(32);
            sizeInBits -= 32;

            ulong val2 = ReadBits32Unchecked(sizeInBits);

            return val | val2 << 32;
        }

        /// <summary>
        /// Refills buf for the current position without advancing. At a word boundary it only
        /// clears buf, because the next read loads that word itself.
        /// </summary>
        private void LoadBuffer()
        {
            buf = 0;
            int bitPos = curBitPos % 32;

            if (bitPos == 0)
                return;

            var byteOffset = (curBitPos & ~31) >> 3;
            // Fewer than 4 bytes remain from byteOffset (at most 3), so only the existing bytes
            // are read and the upper bytes of buf stay zero.
            if (data.Length < byteOffset + 4)
            {
                uint val;
                if (data.Length > byteOffset)
                {
                    val = data.ReadByteUnchecked(byteOffset);
                    byteOffset++;
                    buf |= val;
                }

                if (data.Length > byteOffset)
                {
                    val = data.ReadByteUnchecked(byteOffset);
                    byteOffset++;
                    buf |= val << 8;
                }

                if (data.Length > byteOffset)
                {
                    val = data.ReadByteUnchecked(byteOffset);
                    byteOffset++;
                    buf |= val << 16;
                }
            }
            else
                buf = data.ReadUintUnchecked(byteOffset);
        }

        /// <summary>
        /// Reads the word at byteOffset. Near the end it assembles the remaining bytes with byte i
        /// in bits 8*i and zero above; wholly past the data it returns 0.
        /// </summary>
        private uint LoadWord(int byteOffset)
        {
            if (data.Length >= byteOffset + 4)
                return data.ReadUintUnchecked(byteOffset);
            uint val = 0;
            for (int i = 0; byteOffset + i < data.Length; i++)
                val |= (uint)data.ReadByteUnchecked(byteOffset + i) << (8 * i);
            return val;
        }

        public override string ToString()
        {
            return $"{curBitPos}/{sizeInBits}bits,buffer:{data.Length}b";
        }
    }
}
