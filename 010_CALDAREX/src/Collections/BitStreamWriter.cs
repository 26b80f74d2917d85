/*
 * Packs bit fields into a ByteArrayView through a 32-bit accumulator, buf, that collects the bits
 * of the word the cursor is in. buf is written back to data when that word fills or on Flush.
 * Because bits can sit in buf without being in data, Flush must run before the bytes are read,
 * which UsedBuffer does itself. The byte-aligned Write flushes, copies in bulk, then reloads buf
 * from data so later bit writes OR into the correct partial word. Fields wider than 32 bits are
 * written low half first.
 */
using System;
using CALDAREX;
using CALDAREX.Collections;

namespace CALDAREX.Collections
{
    public class BitStreamWriter
    {
        private ByteArrayView data;
        internal int curBitPos;
        internal int sizeInBits;
        /// <summary>
        /// Bits written so far into the current 32-bit word. Bits at and above the cursor's offset
        /// in that word must be zero, since new fields are ORed in.
        /// </summary>
        private UInt32 buf; // Buffered data

        public BitStreamWriter(ByteArrayView buffer, int sizeInBits = -1)
        {
            data = buffer;
            curBitPos = 0;
            buf = 0;
            if (sizeInBits < 0)
                sizeInBits = buffer.Length * 8;
            if (sizeInBits > buffer.Length * 8)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            this.sizeInBits = sizeInBits;
        }

        public int CapacityInBytes => data.Length;

        public void SetSizeInBits(int sizeInBits)
        {
            if (sizeInBits > data.Length * 8)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            this.sizeInBits = sizeInBits;
            // Also rewinds and discards any bits still in buf.
            curBitPos = 0;
            buf = 0;
        }

        public void Rewind()
        {
            // Discards unflushed bits in buf.
            curBitPos = 0;
            buf = 0;
        }

        public int CurrentBitPosition { get { return curBitPos; } set { if (value > sizeInBits) throw new C4Exception(ErrorCode.Buffer_OutOfBounds); curBitPos = value; } }

        public int BitsLeft { get { return sizeInBits - curBitPos; } }

        public ByteArrayView UsedBuffer
        {
            get
            {
                Flush();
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
                // Unlike UsedBuffer, this only counts and does not flush.
                int bytesUsed = curBitPos / 8;
                if ((curBitPos & 7) != 0)
                    bytesUsed++;
                return bytesUsed;
            }
        }

        public void Write(ByteArrayView srcData, int srcOffset = 0, int sizeInBytes = -1)
        {
            // A sizeInBytes of -1 writes the rest of srcData; the whole length is checked against
            // BitsLeft before anything is written.
            if (sizeInBytes < 0)
                sizeInBytes = srcData.Length - srcOffset;
            if (BitsLeft < sizeInBytes * 8)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

            // Quick path
            if (curBitPos % 8 == 0)
            {
                // Flushing first puts the bits gathered in buf into data before the block copy
                // writes the following bytes.
                Flush();
                data.Write(curBitPos / 8, srcData, srcOffset, sizeInBytes);
                curBitPos += sizeInBytes * 8;
                // Reloads buf with the bits below the new cursor, so further bit writes complete
                // that word instead of replacing it with zeros.
                LoadBuffer();
            }
            else // Scooch path
            {
                for (int i = 0; i < sizeInBytes; i++)
                    WriteBits32Unchecked(8, srcData.Read<byte>(i + srcOffset));
            }
        }

        // Fast path: write bits from 32-bit value to current position.
        // Parameters are NOT checked!
        public void WriteBits32Unchecked(int sizeInBits, uint val)
        {
            int bitPos = curBitPos & 31;

            // Mask off bits we don't need.
            if (sizeInBits != 32)
                val &= (1u << sizeInBits) - 1;

            // Place value bits into buffer.
            buf |= val << bitPos;
            // A spill of zero or more means the word is complete; e.g. bitPos 28 with 8 bits gives
            // spill 4, so the word is written and the top 4 bits of val start the next buf.
            int spill = bitPos + sizeInBits - 32;

            // Spill means we hit word boundary.
            // Write back current buffer to flush and load next.
            if (spill >= 0)
            {
                int byteOffset = (curBitPos & ~31) >> 3;
                data.WriteUintUnchecked(byteOffset, buf);
                // At bitPos 0 a spill means exactly 32 bits filled the word, so nothing carries
                // over; this also avoids val >> 32, which on a uint would shift by 0.
                if (bitPos == 0)
                    buf = 0;
                else
                    buf = val >> (32 - bitPos);
            }

            curBitPos += sizeInBits;
        }

        private void LoadBuffer()
        {
            buf = 0;
            // At a word boundary buf starts empty and nothing is read.
            int bitPos = curBitPos % 32;

            if (bitPos == 0)
                return;

            var byteOffset = (curBitPos & ~31) >> 3;
            // Near the end of data at most 3 bytes exist, so they are read one by one into
            // increasing byte positions of buf.
            if (data.Length < byteOffset + 4)
            {
                uint val;
                if (data.Length > byteOffset)
                {
                    val = data.Read<byte>(byteOffset);
                    byteOffset++;
                    buf |= val;
                }

                if (data.Length > byteOffset)
                {
                    val = data.Read<byte>(byteOffset);
                    byteOffset++;
                    buf |= val << 8;
                }

                if (data.Length > byteOffset)
                {
                    val = data.Read<byte>(byteOffset);
                    byteOffset++;
                    buf |= val << 16;
                }
            }
            else
                buf = data.Read<uint>(byteOffset);
            // Clears bits at and above the cursor so later ORs start from zero there; e.g. bitPos
            // 12 keeps the low 12 bits.
            buf &= ((1u << bitPos) - 1u);
        }

        /// <summary>
        /// Writes buf into the word containing the cursor without moving the cursor or clearing
        /// buf, so it may be called repeatedly.
        /// </summary>
        public void Flush()
        {
            // Flush remaining buffer
            var byteOffset = (curBitPos & ~31) >> 3;
            // Where fewer than 4 bytes remain, only the existing ones are written, lowest byte
            // first.
            if (data.Length < byteOffset + 4)
            {
                uint val = buf;
                if (data.Length > byteOffset)
                {
                    data.Write(byteOffset, (byte) val);
                    byteOffset++;
                    val >>= 8;
                }

                if (data.Length > byteOffset)
                {
                    data.Write(byteOffset, (byte) val);
                    byteOffset++;
                    val >>= 8;
                }

                if (data.Length > byteOffset)
                {
                    data.Write(byteOffset, (byte) val);
                    byteOffset++;
                    val >>= 8;
                }
            }
            else
                data.WriteUintUnchecked(byteOffset, buf);
        }

        // Slow path: write bits from 64-bit value
        public void WriteBits64(int sizeInBits, ulong val)
        {
            if (BitsLeft < sizeInBits)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

            // Low 32 bits go first, then the remaining high bits, the order
            // BitStreamReader.ReadBits64 reads them back.
            if (sizeInBits > 32)
            {
                WriteBits32Unchecked(32, (uint)val);
                val = val >> 32;
                sizeInBits -= 32;
            }

            WriteBits32Unchecked(sizeInBits, (uint)val);
        }

        public override string ToString()
        {
            return $"{curBitPos}/{sizeInBits}bits,buffer:{data.Length}b";
        }
    }
}
