/*
 * Delta-encodes samples of a fixed layout into a bit stream and decodes them back. Each sample is
 * a run of fields described by DLebFieldDescriptor. A field with LebWidth 0 is copied as raw
 * bytes. Every other element is stored as its signed difference from the same element of the
 * previous sample, written as groups of LebWidth payload bits plus one continuation bit.
 * EncodeBurstIn writes the first sample whole and chains each later sample to the one before it;
 * DecodeBurstIn undoes this by decoding into an output view that overlaps its own previous-sample
 * view.
 */
namespace CALDAREX.Ydf.DLeb
{
    using System;
    using CALDAREX.Collections;
    using static CALDAREX.Ydff.YdffMarkerExtensions;

    /// <summary>
    /// Holds no state: every member is static, and positions travel through parameters, such as the
    /// ref bit position of the pointer decoders.
    /// </summary>
    internal class DLebCodec
    {
        /// <summary>
        /// Writes val as a chain of (baseBits + 1)-bit groups, least significant group first. The
        /// low baseBits bits of a group are payload, and bit baseBits is set on every group but the
        /// last. It stops once the unwritten bits all copy the last group's top payload bit, so the
        /// decoder can sign-extend from that bit. With baseBits 3, the value 5 becomes 1101 then
        /// 0000, because its top payload bit is 1 and a zero group must follow, while -3 fits in
        /// the single group 0101.
        /// </summary>
        internal static void EncodeInt64(int baseBits, long val, BitStreamWriter buffer)
        {
            long mask = (1L << baseBits) - 1;
            // The top payload bit of each group is the bit the decoder sign-extends from when that
            // group is the last.
            long signBMask = (1L << (baseBits - 1));

            bool dropContinuationBit;
            do
            {
                uint b = (uint)(val & mask);

                // The shift is arithmetic on long, so a negative value settles at -1 rather than
                // 0; the -1 test below relies on that.
                val >>= baseBits;
                bool bSign = (b & signBMask) != 0;
                dropContinuationBit = (val == 0 && !bSign) || ((val == -1) && bSign);
                if (!dropContinuationBit)
                {
                    b |= (1u << baseBits);
                }

                // Payload and continuation bit go out in one call of baseBits + 1 bits.
                // EncodeBuffer passes a LebWidth of 1 to 7, so each write is 2 to 8 bits.
                buffer.WriteBits32Unchecked(baseBits + 1, b);
            } while (!dropContinuationBit);
        }

        /// <summary>
        /// Uses the same groups and end test as EncodeInt32_v1_Safe, but gathers up to four groups
        /// in result_b and writes them in one call. The end test shifts right by baseBits - 1 into
        /// tmp and then by one more into val, and the two are equal only when tmp is 0 or -1,
        /// meaning the group's top payload bit and everything above it agree. With baseBits 3, the
        /// value 5 gives tmp 1 and val 0, so it continues; -3 gives tmp -1 and val -1, so it stops.
        /// Four groups of at most 8 bits fill at most 32 bits, so result_b holds them.
        /// </summary>
        internal static void EncodeInt32(int baseBits, int val, BitStreamWriter buffer)
        {
            int rs = 0;
            int mask = (1 << baseBits) - 1;
            uint result_b = 0;
            uint b;
            while (true)
            {
                b = (uint)(val & mask);

                int tmp = val >> (baseBits - 1);
                val = tmp >> 1;
                // The first group may be written alone, because nothing is pending in result_b
                // here: the end of the previous pass flushed it.
                if (val == tmp)
                {
                    buffer.WriteBits32Unchecked(baseBits + 1, b);
                    return;
                }

                // A non-final group gets its continuation bit and is packed above the groups
                // already gathered, in emission order, which is how DecodeInt32 unpacks them by
                // shifting its fetched word right; rs counts the pending bits.
                b |= (1u << baseBits);
                result_b |= (b << rs);
                rs += baseBits + 1;

                // The second, third and fourth groups leave the loop by break, so the final group
                // is appended to the pending bits and all of them are written together.
                b = (uint)(val & mask);

                tmp = val >> (baseBits - 1);
                val = tmp >> 1;
                if (val == tmp)
                {
                    break;
                }

                b |= (1u << baseBits);
                result_b |= (b << rs);
                rs += baseBits + 1;

                b = (uint)(val & mask);

                tmp = val >> (baseBits - 1);
                val = tmp >> 1;
                if (val == tmp)
                {
                    break;
                }

                b |= (1u << baseBits);
                result_b |= (b << rs);
                rs += baseBits + 1;

                b = (uint)(val & mask);

                tmp = val >> (baseBits - 1);
                val = tmp >> 1;
                if (val == tmp)
                {
                    break;
                }

                b |= (1u << baseBits);
                result_b |= (b << rs);
                rs += baseBits + 1;

                // After four non-final groups, exactly 4 × (baseBits + 1) bits are pending; they
                // are written, and the next pass starts empty.
                buffer.WriteBits32Unchecked(rs, result_b);
                result_b = 0;
                rs = 0;
            }

            // The final group is added without a continuation bit, and rs becomes the bit count of
            // this closing write.
            result_b |= (b << rs);
            rs += baseBits + 1;
            buffer.WriteBits32Unchecked(rs, result_b);
        }

        /// <summary>
        /// Writes one group per call, using the same end test as EncodeInt32.
        /// </summary>
        internal static void EncodeInt32_v1_Safe(int baseBits, int val, BitStreamWriter buffer)
        {
            int mask = (1 << baseBits) - 1;
            int signBMask = 1 << (baseBits - 1);
            while (true)
            {
                uint b = (uint)(val & mask);

                int tmp = val >> (baseBits - 1);
                val = tmp >> 1;
                if (val == tmp)
                {
                    buffer.WriteBits32Unchecked(baseBits + 1, b);
                    return;
                }

                b |= (1u << baseBits);
                buffer.WriteBits32Unchecked(baseBits + 1, b);
            }
        }

        /// <summary>
        /// Reads groups of baseBits + 1 bits and ORs each payload in at the next baseBits-bit
        /// position, until a group arrives with bit baseBits clear. If that last group's top
        /// payload bit is set, every bit above the decoded ones is filled with 1s. With baseBits 3,
        /// the single group 0101 yields payload 5 at shift 3, with its top bit set, so val = 5 |
        /// (-1L &lt;&lt; 3) = -3.
        /// </summary>
        internal static long DecodeInt64(int baseBits, BitStreamReader buffer)
        {
            long val = 0;
            int shift = 0;

            ulong b = 0;
            ulong signBMask = (ulong)(1 << (baseBits - 1));
            ulong mask = (ulong)(1 << baseBits) - 1;

            bool dropContinuationBit;
            do
            {
                b = buffer.ReadBits32Unchecked(baseBits + 1);
                val |= (long)(b & mask) << shift;
                shift += baseBits;
                dropContinuationBit = ((b & (1UL << baseBits)) == 0);
            } while (!dropContinuationBit);

            // The shift < 64 guard is needed because C# uses only the low six bits of a long shift
            // count, so (-1L) << 64 would be -1 and overwrite every decoded bit.
            if (((b & signBMask) != 0) && (shift < 64))
            {
                val |= (-1L) << shift;
            }

            return val;
        }

        /// <summary>
        /// Decodes the same format as DecodeInt64 straight from memory, where curBitPos counts bits
        /// from pSourceBuffer and is updated only on return. Each group comes from a 32-bit
        /// unaligned fetch at byte bit_pos / 8, shifted right by bit_pos % 8. After a shift of at
        /// most 7, at least 25 valid bits remain, enough for a group of up to 8 bits. The fetch
        /// reaches 3 bytes past the group's first byte, so readable bytes must follow the encoded
        /// data, which DecodeBuffer supplies through CopyWithReadPadding.
        /// </summary>
        internal static unsafe long DecodeInt64_DirectBuffer(int baseBits, byte* pSourceBuffer, ref int curBitPos)
        {
            long val = 0;
            int shift = 0;

            ulong b = 0;
            ulong signBMask = (ulong)(1 << (baseBits - 1));
            ulong mask = (ulong)(1 << baseBits) - 1;

            bool dropContinuationBit;
            int bit_pos = curBitPos;
            do
            {
                uint tmp = SafeBinaryIo.ReadUnaligned_uint(pSourceBuffer + (bit_pos >> 3));
                tmp >>= (bit_pos & 7);
                bit_pos += (baseBits + 1);
                b = (uint)(tmp & mask);

                val |= (long)b << shift;
                shift += baseBits;
                // The continuation bit is tested on tmp, because b has already been masked down to
                // the payload.
                dropContinuationBit = ((tmp & (1L << baseBits)) == 0);
            } while (!dropContinuationBit);

            if (((b & signBMask) != 0) && (shift < 64))
            {
                val |= (-1L) << shift;
            }

            curBitPos = bit_pos;
            return val;
        }

        /// <summary>
        /// The 32-bit counterpart of DecodeInt64 over a BitStreamReader, used by
        /// DecodeBuffer_BitReader, DecodeBuffer_v2_Safe and CheckRecode.
        /// </summary>
        internal static int DecodeInt32_v1_BitReader(int baseBits, BitStreamReader buffer)
        {
            int val = 0;
            int shift = 0;

            uint b = 0;
            int signBMask = 1 << (baseBits - 1);
            int mask = (1 << baseBits) - 1;

            bool dropContinuationBit;
            do
            {
                b = buffer.ReadBits32Unchecked(baseBits + 1);
                val |= (int)((b & mask) << shift);
                shift += baseBits;
                dropContinuationBit = ((b & (1L << baseBits)) == 0);
            } while (!dropContinuationBit);

            // No shift guard is needed here: the fill mask is shifted as a long, so for a shift of
            // 32 to 63 it has no bits in the low half, and the cast to int leaves val unchanged.
            if ((b & signBMask) != 0)
            {
                val |= (int)((-1L) << shift);
            }

            return val;
        }

        /// <summary>
        /// The pointer form of DecodeInt32_v1_BitReader, with one 32-bit fetch per group as in
        /// DecodeInt64_DirectBuffer.
        /// </summary>
        internal static unsafe int DecodeInt32_v2(int baseBits, byte* pSourceBuffer, ref int curBitPos)
        {
            int val = 0;
            int shift = 0;

            uint b = 0;
            int mask = (1 << baseBits) - 1;

            int bit_pos = curBitPos;
            bool dropContinuationBit;
            do
            {
                uint tmp = SafeBinaryIo.ReadUnaligned_uint(pSourceBuffer + (bit_pos >> 3));
                tmp >>= (bit_pos & 7);
                bit_pos += (baseBits + 1);
                b = (uint)(tmp & mask);

                val |= (int)(b << shift);
                shift += baseBits;
                dropContinuationBit = ((tmp & (1L << baseBits)) == 0);
            } while (!dropContinuationBit);

            int signBMask = 1 << (baseBits - 1);
            if ((b & signBMask) != 0)
            {
                val |= (int)((-1L) << shift);
            }

            curBitPos = bit_pos;
            return val;
        }

        /// <summary>
        /// The unrolled pointer decoder used by DecodeBuffer and DecodeBuffer_v3, where one fetch
        /// serves up to three groups. After the initial shift of at most 7 bits, the word still
        /// holds 25 valid bits, and three groups of at most 8 bits need 24. bit_pos advances per
        /// group, so after three non-final groups the next pass fetches again from exactly the next
        /// group.
        /// </summary>
        internal static unsafe int DecodeInt32(int baseBits, byte* pSourceBuffer, ref int curBitPos)
        {
            int val = 0;
            int shift = 0;

            uint b = 0;
            int mask = (1 << baseBits) - 1;

            int bit_pos = curBitPos;
            while (true)
            {
                uint tmp = SafeBinaryIo.ReadUnaligned_uint(pSourceBuffer + (bit_pos >> 3));
                tmp >>= (bit_pos & 7);
                b = (uint)(tmp & mask);

                val |= (int)(b << shift);
                shift += baseBits;
                bit_pos += (baseBits + 1);
                // mask + 1 equals 1 << baseBits, the continuation bit of the group that now sits
                // in the low bits of tmp.
                if ((tmp & (mask + 1)) == 0)
                {
                    break;
                }

                // Drops the consumed group so the next one starts at bit 0 of tmp.
                tmp >>= (baseBits + 1);
                b = (uint)(tmp & mask);

                val |= (int)(b << shift);
                shift += baseBits;
                bit_pos += (baseBits + 1);
                if ((tmp & (mask + 1)) == 0)
                {
                    break;
                }

                tmp >>= (baseBits + 1);
                b = (uint)(tmp & mask);

                val |= (int)(b << shift);
                shift += baseBits;
                bit_pos += (baseBits + 1);
                if ((tmp & (mask + 1)) == 0)
                {
                    break;
                }

                tmp >>= (baseBits + 1);
            }

            {
                // b still holds the last payload, whose top bit decides the sign. With baseBits 4,
                // the single group 01110 has payload 14 with its top bit set, so val = 14 | (-1 <<
                // 4) = -2.
                int signBMask = 1 << (baseBits - 1);
                if ((b & signBMask) != 0)
                {
                    val |= (int)((-1L) << shift);
                }
            }

            curBitPos = bit_pos;
            return val;
        }

        /// <summary>
        /// Encodes sampleCount consecutive samples, each compared with prevInput at the same byte
        /// offset; one curByteOffset indexes both views, so they must share a layout. Raw fields
        /// are copied unchanged and prevInput is not read for them. Every other element's delta,
        /// cur - prev, goes through EncodeInt32, or EncodeInt64 for 8-byte fields.
        /// FieldWidthInBytes can only return 1, 2, 4 or 8, so one of the branches always handles a
        /// field.
        /// </summary>
        internal static void EncodeBuffer(
            DLebDescriptor dlebDescriptor,
            ByteArrayView input,
            int sampleCount,
            ByteArrayView prevInput,
            BitStreamWriter outputBitStream)
        {
            if (prevInput == null)
            {
                throw new CALDAREX.C4Exception(ErrorCode.InvalidParameter);
            }

            DLebFieldDescriptor[] fieldDescs = dlebDescriptor.Fields;
            int fieldCount = fieldDescs.Length;

            int curByteOffset = 0;
            for (int sample = 0; sample < sampleCount; sample++)
            {
                for (int fieldIdx = 0; fieldIdx < fieldCount; fieldIdx++)
                {
                    DLebFieldDescriptor fd = fieldDescs[fieldIdx];

                    int byteLength = fd.FieldWidthInBytes;
                    int elemCount = fd.ElementCount;

                    if (fd.LebWidth == 0)
                    {
                        // Write in uncompressed format. No modification for negative-values required here.
                        outputBitStream.Write(input, curByteOffset, (elemCount * byteLength));
                        curByteOffset += (elemCount * byteLength);
                    }
                    else if (byteLength == 1)
                    {
                        for (int elem = 0; elem < elemCount; elem++)
                        {
                            byte prev_val = prevInput.ReadByteUnchecked(curByteOffset);
                            byte cur_val = input.ReadByteUnchecked(curByteOffset);
                            // Bytes widen to int, so the delta lies in -255..255. A step from 250
                            // to 3 gives -247, and the decoder's unchecked (byte)(250 - 247)
                            // restores 3.
                            int dv = cur_val - prev_val;
                            EncodeInt32(fd.LebWidth, dv, outputBitStream);
                            curByteOffset += byteLength;
                        }
                    }
                    else if (byteLength == 2)
                    {
                        for (int elem = 0; elem < elemCount; elem++)
                        {
                            ushort prev_val = prevInput.ReadUshortUnchecked(curByteOffset);
                            ushort cur_val = input.ReadUshortUnchecked(curByteOffset);
                            // As with bytes, the ushort difference is exact in int, from -65535 to
                            // 65535.
                            int dv = cur_val - prev_val;
                            EncodeInt32(fd.LebWidth, dv, outputBitStream);
                            curByteOffset += byteLength;
                        }
                    }
                    else if (byteLength == 4)
                    {
                        for (int elem = 0; elem < elemCount; elem++)
                        {
                            uint prev_val = prevInput.ReadUintUnchecked(curByteOffset);
                            uint cur_val = input.ReadUintUnchecked(curByteOffset);
                            // The uint subtraction wraps before the cast, so a step from
                            // 0xFFFFFFFF to 1 is stored as 2, and the decoder's unchecked uint
                            // addition wraps back to 1.
                            int dv = (int)(cur_val - prev_val);
                            EncodeInt32(fd.LebWidth, dv, outputBitStream);
                            curByteOffset += byteLength;
                        }
                    }
                    else if (byteLength == 8)
                    {
                        for (int elem = 0; elem < elemCount; elem++)
                        {
                            ulong prev_val = prevInput.Read<ulong>(curByteOffset);
                            ulong cur_val = input.Read<ulong>(curByteOffset);
                            // The same wrap-around holds modulo 2^64 for 8-byte fields, which need
                            // the 64-bit encoder.
                            long dv = (long)(cur_val - prev_val);
                            EncodeInt64(fd.LebWidth, dv, outputBitStream);
                            curByteOffset += byteLength;
                        }
                    }
                }
            }

            // Samples are packed back to back with no alignment between them, matching
            // DecodeBuffer, which keeps one bit position across samples; the flush comes once,
            // after the last sample.
            outputBitStream.Flush();
        }

        /// <summary>
        /// Needs at least two samples. The first sample of rawData goes out raw as the base, then
        /// samples 1..n-1 are encoded against samples 0..n-2 through two views of rawData set one
        /// sample apart. With 3 samples of 10 bytes, bytes 0-9 go out raw, input spans bytes 10-29
        /// and prevInput spans bytes 0-19. The views line up only if SampleSize equals the total
        /// width of the descriptor's fields, which EncodeBuffer uses to step through a sample.
        /// </summary>
        internal static void EncodeBurstIn(
            DLebDescriptor dlebDescriptor,
            int sampleCount,
            ByteArrayView rawData,
            BitStreamWriter bitWriter)
        {
            if (sampleCount < 2)
            {
                throw new CALDAREX.C4Exception(ErrorCode.InvalidParameter);
            }

            int sampleSize = dlebDescriptor.SampleSize;

            // Write the first header/sample at full-length to the output bitstream.
            // It will be used as the basis for all deltas following it.
            bitWriter.Write(rawData, 0, sampleSize);

            int newSampleCount = sampleCount - 1;
            int newTotalSize = newSampleCount * sampleSize;
            EncodeBuffer(
                dlebDescriptor,
                // source data (with first sample removed)
                rawData.Range(sampleSize, newTotalSize),
                // number of samples to encode
                newSampleCount,
                // previous samples
                rawData.Range(0, newTotalSize),
                // output
                bitWriter);
        }

        /// <summary>
        /// Undoes EncodeBurstIn. The first SampleSize bytes of encodedData are copied to output
        /// unchanged, and the delta part is taken to start on the next byte. The remaining
        /// sampleCount - 1 samples are decoded with prevOutput and output as two views of the same
        /// buffer, one sample apart. DecodeBuffer handles samples in order, so each previous sample
        /// has already been written, either by the raw copy or by the step before.
        /// </summary>
        internal static void DecodeBurstIn(
            DLebDescriptor dlebDescriptor,
            int sampleCount,
            ByteArrayView encodedData,
            ByteArrayView output)
        {
            // Since there is no prevOutput, it must be the first record in the sequence.
            // Output the first header on its own.
            ushort sampleSize = dlebDescriptor.SampleSize;

            ByteArrayView firstHeaderView = encodedData[0, sampleSize];
            output.Write(0, firstHeaderView);

            // decode remaining headers
            int newSampleCount = sampleCount - 1;
            DecodeBuffer(
                dlebDescriptor,
                encodedData[sampleSize, encodedData.Length - sampleSize],
                newSampleCount,
                output[0, newSampleCount * sampleSize],
                output[sampleSize, newSampleCount * sampleSize]);
        }

        /// <summary>
        /// Decodes one sample against prevSample. When the first field is a raw 4-byte field, its
        /// value is read as the SIN, and a nonzero SIN must be exactly one more than the first four
        /// bytes of prevSample. With SIN 42, a previous value of 41 passes and 40 throws. A zero
        /// SIN, or a layout without that leading field, skips the check, but a null prevSample
        /// always throws.
        /// </summary>
        internal static void DecodeSample(DLebDescriptor dlebDescriptor, ByteArrayView encodedData, ByteArrayView prevSample, ByteArrayView output)
        {
            // Sanity checks SIN
            uint sin = 0;
            if ((dlebDescriptor.fields.Length > 0) &&
                (dlebDescriptor.fields[0].LebWidth == 0) &&
                (dlebDescriptor.fields[0].FieldWidthInBytes == 4))
            {
                // A raw field at the start of the stream fills the first four bytes, so its value
                // can be read straight from encodedData.
                sin = encodedData.ReadUintUnchecked(0);
            }

            if (prevSample == null)
            {
                // This is ALWAYS an error.
                throw new C4Exception(ErrorCode.Ydf_DecodingError_MissingPrevSample, $"Sample({sin}): Cannot decode: missing previous sample");
            }

            // If we have a previous record then lets validate its SIN.
            if (sin != 0)
            {
                // Sanity check SIN of previous sample.
                uint prevSin = prevSample.ReadUintUnchecked(0);
                if (sin != (prevSin + 1))
                {
                    // Always a sanity error.
                    throw new C4Exception(ErrorCode.Ydf_DecodingError_MissingPrevSample, $"Sample({sin}): Cannot decode: missing previous sample");
                }
            }

            // Now go ahead and decode the rest of the sample.
            DecodeBuffer(dlebDescriptor, encodedData, 1, prevSample, output);
        }

        private static void Error(string msg)
        {
        }

        /// <summary>
        /// The 8 bytes of padding exceed the 3 that a fetch can reach past its first byte. They
        /// also give an empty input a nonempty array, so DecodeBuffer can pin &amp;sourceData[0].
        /// </summary>
        private static byte[] CopyWithReadPadding(byte[] data, int start, int length)
        {
            // The LEB decoders fetch a 32-bit word ahead of the current bit position,
            // so the copy carries zeroed bytes after the encoded data.
            byte[] result = new byte[length + 8];
            Buffer.BlockCopy(data, start, result, 0, length);
            return result;
        }

        /// <summary>
        /// Throws Ydf_InvalidEncoding when bitPos lies past the real data; ending exactly on its
        /// last bit is allowed, so with 3 source bytes a value ending at bit 24 passes and one
        /// ending at bit 26 throws. Raw fields are checked before their copy, and delta values
        /// after decoding. The padding is zero, so a group fetched from it has its continuation bit
        /// clear, and a value running off the data stops inside the padding before being rejected
        /// here.
        /// </summary>
        private static void CheckSourcePosition(long bitPos, int sourceLength)
        {
            // Widening to long keeps sourceLength * 8 from overflowing for sources of 256 MiB or
            // more.
            if (bitPos > (long)sourceLength * 8)
            {
                throw new CALDAREX.C4Exception(ErrorCode.Ydf_InvalidEncoding);
            }
        }

        /// <summary>
        /// Requires sampleCount samples of the fields' unencoded size to fit in both the output and
        /// the previous-sample lengths. The product is taken as long so a huge count cannot wrap to
        /// a small int. With 3 samples of 14 bytes, 42 bytes are needed, so an output of 40 throws.
        /// </summary>
        private static void CheckDecodedSize(DLebFieldDescriptor[] fieldDescs, int sampleCount, int outputLength, int prevLength)
        {
            long decodedSize = (long)sampleCount * fieldDescs.UnencodedSampleSizeInBytes();
            if ((decodedSize > outputLength) || (decodedSize > prevLength))
            {
                throw new CALDAREX.C4Exception(ErrorCode.Ydf_InvalidEncoding);
            }
        }

        /// <summary>
        /// Copies size bytes that begin sourceBitOffset bits into pSource. Whole bytes of the
        /// offset move the pointer; each output byte then joins the current byte shifted right with
        /// the next byte shifted left, and the byte cast drops the overflow. With an offset of 3,
        /// each output byte is (s0 &gt;&gt; 3) | (s1 &lt;&lt; 5). The next byte is read only for a
        /// nonzero offset, so an aligned copy stops at the last source byte.
        /// </summary>
        private static unsafe void WriteWithBitOffset(byte* pDest, void* pSource, int sourceBitOffset, int size)
        {
            byte* pSource_Bytes = (byte*)pSource;
            pSource_Bytes += (sourceBitOffset / 8);
            sourceBitOffset %= 8;
            for (int byteIdx = 0; byteIdx < size; byteIdx++)
            {
                uint result = (uint)(*pSource_Bytes >> sourceBitOffset);
                if (sourceBitOffset != 0)
                {
                    result |= ((uint)(*(pSource_Bytes + 1))) << (8 - sourceBitOffset);
                }
                pDest[byteIdx] = (byte)(result);
                pSource_Bytes++;
            }
        }

        /// <summary>
        /// The main inverse of EncodeBuffer. It checks the buffer sizes, copies the encoded bytes
        /// into a padded array, and pins output, prevOutput and that copy for the pointer decoders.
        /// One bit position runs through all samples, and one byte position is shared by output and
        /// prevOutput. Raw fields are bit-offset copies; each other element's delta is added to the
        /// previous value with unchecked wrap-around in the field's width. prevOutput and output
        /// may view the same array, as DecodeBurstIn arranges.
        /// </summary>
        internal static unsafe void DecodeBuffer(
            DLebDescriptor dlebDescriptor,
            ByteArrayView encodedData,
            int sampleCount,
            ByteArrayView prevOutput,
            ByteArrayView output)
        {
            if (prevOutput == null)
            {
                throw new CALDAREX.C4Exception(ErrorCode.InvalidParameter);
            }

            DLebFieldDescriptor[] fieldDescs = dlebDescriptor.Fields;
            int fieldCount = fieldDescs.Length;

            int outputDataPos = 0;

            byte[] srcData;
            int srcData_start;
            int srcData_length;
            encodedData.GetRawBuffer(out srcData, out srcData_start, out srcData_length);

            byte[] outputData;
            int ouputData_start;
            int ouputData_length;
            output.GetRawBuffer(out outputData, out ouputData_start, out ouputData_length);

            byte[] prevData;
            int prevData_start;
            int prevData_length;
            prevOutput.GetRawBuffer(out prevData, out prevData_start, out prevData_length);

            // The size check runs before any write, so a short output fails before it is touched.
            CheckDecodedSize(fieldDescs, sampleCount, ouputData_length, prevData_length);
            // Decoding reads the padded copy rather than the caller's array, so the 32-bit
            // lookahead stays inside memory allocated here.
            byte[] sourceData = CopyWithReadPadding(srcData, srcData_start, srcData_length);

            int sourceBitPos = 0;
            // Each pin is taken at its view's start offset, so the pointer offsets below are
            // relative to the views.
            fixed (byte* pOutput = &outputData[ouputData_start], pPrev = &prevData[prevData_start], pSource = &sourceData[0])
            {
                for (int sampleIdx = 0; sampleIdx < sampleCount; sampleIdx++)
                {
                    for (int fieldIdx = 0; fieldIdx < fieldCount; fieldIdx++)
                    {
                        DLebFieldDescriptor fd = fieldDescs[fieldIdx];

                        int byteLength = fd.FieldWidthInBytes;
                        int elemCount = fd.ElementCount;

                        if (fd.LebWidth == 0)
                        {
                            // Copies directly from decoded data into byte array
                            // need to use different method that uses a bitOffset to TYPE-pun into source data

                            CheckSourcePosition((long)sourceBitPos + (elemCount * byteLength * 8L), srcData_length);
                            // Raw bytes usually begin mid-byte because they follow variable-length
                            // values, hence the bit-offset copy; the position check comes first,
                            // as nothing after the copy would catch an overrun.
                            WriteWithBitOffset(pOutput + outputDataPos, pSource, sourceBitPos, (elemCount * byteLength));
                            sourceBitPos += (elemCount * byteLength * 8);

                            outputDataPos += (elemCount * byteLength);
                        }
                        else if (byteLength == 1)
                        {
                            for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                            {
                                int dv = DecodeInt32(fd.LebWidth, pSource, ref sourceBitPos);
                                CheckSourcePosition(sourceBitPos, srcData_length);
                                byte prev_val = *(pPrev + outputDataPos);
                                // The int delta is added and then truncated to the field's width,
                                // undoing the encoder's widening.
                                byte cur_val = unchecked((byte)(prev_val + dv));
                                *(pOutput + outputDataPos) = cur_val;

                                outputDataPos += byteLength;
                            }
                        }
                        else if (byteLength == 2)
                        {
                            for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                            {
                                int pos_start = sourceBitPos;
                                int dv = DecodeInt32(fd.LebWidth, pSource, ref sourceBitPos);
                                CheckSourcePosition(sourceBitPos, srcData_length);
                                ushort prev_val = SafeBinaryIo.ReadUnaligned_ushort(pPrev + outputDataPos);
                                ushort cur_val = unchecked((ushort)(prev_val + dv));
                                SafeBinaryIo.WriteUnaligned_ushort(pOutput + outputDataPos, cur_val);

                                outputDataPos += byteLength;
                            }
                        }
                        else if (byteLength == 4)
                        {
                            for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                            {
                                int dv = DecodeInt32(fd.LebWidth, pSource, ref sourceBitPos);
                                CheckSourcePosition(sourceBitPos, srcData_length);
                                uint prev_val = SafeBinaryIo.ReadUnaligned_uint(pPrev + outputDataPos);
                                uint cur_val = unchecked((uint)(prev_val + dv));
                                SafeBinaryIo.WriteUnaligned_uint(pOutput + outputDataPos, cur_val);

                                outputDataPos += byteLength;
                            }
                        }
                        else if (byteLength == 8)
                        {
                            for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                            {
                                int pos_start = sourceBitPos;
                                long dv = DecodeInt64_DirectBuffer(fd.LebWidth, pSource, ref sourceBitPos);
                                CheckSourcePosition(sourceBitPos, srcData_length);
                                ulong prev_val = SafeBinaryIo.ReadUnaligned_ulong(pPrev + outputDataPos);
                                // Adding the long delta reinterpreted as ulong wraps modulo 2^64,
                                // which gives the same bits as a signed addition.
                                ulong cur_val = unchecked(prev_val + (ulong)dv);
                                SafeBinaryIo.WriteUnaligned_ulong(pOutput + outputDataPos, cur_val);
                                *(long*)(pOutput + outputDataPos) = (long)cur_val;

                                outputDataPos += byteLength;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the same stream, with the same checks and padding, as DecodeBuffer, but pins only
        /// the padded source; output and prevOutput go through ByteArrayView accessors, and the
        /// size check uses the views' Length.
        /// </summary>
        internal static unsafe void DecodeBuffer_v3(
            DLebDescriptor dlebDescriptor,
            ByteArrayView encodedData,
            int sampleCount,
            ByteArrayView prevOutput,
            ByteArrayView output)
        {
            if (prevOutput == null)
            {
                throw new CALDAREX.C4Exception(ErrorCode.InvalidParameter);
            }

            DLebFieldDescriptor[] fieldDescs = dlebDescriptor.Fields;
            int fieldCount = fieldDescs.Length;

            int outputDataPos = 0;

            byte[] srcData;
            int srcData_start;
            int srcData_length;
            encodedData.GetRawBuffer(out srcData, out srcData_start, out srcData_length);

            CheckDecodedSize(fieldDescs, sampleCount, output.Length, prevOutput.Length);
            byte[] sourceData = CopyWithReadPadding(srcData, srcData_start, srcData_length);

            int sourceBitPos = 0;
            fixed (byte* pSource = &sourceData[0])
            {
                for (int sampleIdx = 0; sampleIdx < sampleCount; sampleIdx++)
                {
                    for (int fieldIdx = 0; fieldIdx < fieldCount; fieldIdx++)
                    {
                        DLebFieldDescriptor fd = fieldDescs[fieldIdx];

                        int byteLength = fd.FieldWidthInBytes;
                        int elemCount = fd.ElementCount;

                        if (fd.LebWidth == 0)
                        {
                            // Copies directly from decoded data into byte array
                            // need to use different method that uses a bitOffset to TYPE-pun into source data

                            CheckSourcePosition((long)sourceBitPos + (elemCount * byteLength * 8L), srcData_length);
                            output.WriteWithBitOffset(outputDataPos, (void*)pSource, sourceBitPos, (elemCount * byteLength));
                            sourceBitPos += (elemCount * byteLength * 8);

                            outputDataPos += (elemCount * byteLength);
                        }
                        else if (byteLength == 1)
                        {
                            for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                            {
                                int dv = DecodeInt32(fd.LebWidth, pSource, ref sourceBitPos);
                                CheckSourcePosition(sourceBitPos, srcData_length);
                                byte prev_val = prevOutput.ReadByteUnchecked(outputDataPos);
                                byte cur_val = unchecked((byte)(prev_val + dv));
                                output.WriteByteUnchecked(outputDataPos, cur_val);

                                outputDataPos += byteLength;
                            }
                        }
                        else if (byteLength == 2)
                        {
                            for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                            {
                                int pos_start = sourceBitPos;
                                int dv = DecodeInt32(fd.LebWidth, pSource, ref sourceBitPos);
                                CheckSourcePosition(sourceBitPos, srcData_length);
                                ushort prev_val = prevOutput.ReadUshortUnchecked(outputDataPos);
                                ushort cur_val = unchecked((ushort)(prev_val + dv));
                                output.WriteUshortUnchecked(outputDataPos, cur_val);

                                outputDataPos += byteLength;
                            }
                        }
                        else if (byteLength == 4)
                        {
                            for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                            {
                                int dv = DecodeInt32(fd.LebWidth, pSource, ref sourceBitPos);
                                CheckSourcePosition(sourceBitPos, srcData_length);
                                uint prev_val = prevOutput.ReadUintUnchecked(outputDataPos);
                                uint cur_val = unchecked((uint)(prev_val + dv));
                                output.WriteUintUnchecked(outputDataPos, cur_val);

                                outputDataPos += byteLength;
                            }
                        }
                        else if (byteLength == 8)
                        {
                            for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                            {
                                int pos_start = sourceBitPos;
                                long dv = DecodeInt64_DirectBuffer(fd.LebWidth, pSource, ref sourceBitPos);
                                CheckSourcePosition(sourceBitPos, srcData_length);
                                ulong prev_val = prevOutput.Read<ulong>(outputDataPos);
                                ulong cur_val = unchecked(prev_val + (ulong)dv);
                                output.Write(outputDataPos, cur_val);

                                outputDataPos += byteLength;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the same format through a BitStreamReader over encodedData. Raw fields are
        /// copied by ReadToByteArray, and deltas are read by DecodeInt32_v1_BitReader or
        /// DecodeInt64.
        /// </summary>
        internal static void DecodeBuffer_BitReader(
            DLebDescriptor dlebDescriptor,
            ByteArrayView encodedData,
            int sampleCount,
            ByteArrayView prevOutput,
            ByteArrayView output)
        {
            if (prevOutput == null)
            {
                throw new CALDAREX.C4Exception(ErrorCode.InvalidParameter);
            }

            BitStreamReader bitReader = new CALDAREX.Collections.BitStreamReader(encodedData);

            DLebFieldDescriptor[] fieldDescs = dlebDescriptor.Fields;
            int fieldCount = fieldDescs.Length;

            int outputDataPos = 0;

            // sampleCount itself is the countdown, so the loop uses up the parameter's value.
            while ((sampleCount--) > 0)
            {
                for (int fieldIdx = 0; fieldIdx < fieldCount; fieldIdx++)
                {
                    DLebFieldDescriptor fd = fieldDescs[fieldIdx];

                    int byteLength = fd.FieldWidthInBytes;
                    int elemCount = fd.ElementCount;

                    if (fd.LebWidth == 0)
                    {
                        bitReader.ReadToByteArray(output, outputDataPos, (elemCount * byteLength));
                        outputDataPos += (elemCount * byteLength);
                    }
                    else if (byteLength == 1)
                    {
                        for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                        {
                            int dv = DecodeInt32_v1_BitReader(fd.LebWidth, bitReader);
                            byte prev_val = prevOutput.ReadByteUnchecked(outputDataPos);
                            byte cur_val = unchecked((byte)(prev_val + dv));
                            output.WriteByteUnchecked(outputDataPos, cur_val);

                            outputDataPos += byteLength;
                        }
                    }
                    else if (byteLength == 2)
                    {
                        for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                        {
                            int dv = DecodeInt32_v1_BitReader(fd.LebWidth, bitReader);
                            ushort prev_val = prevOutput.ReadUshortUnchecked(outputDataPos);
                            ushort cur_val = unchecked((ushort)(prev_val + dv));
                            output.WriteUshortUnchecked(outputDataPos, cur_val);

                            outputDataPos += byteLength;
                        }
                    }
                    else if (byteLength == 4)
                    {
                        for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                        {
                            int dv = DecodeInt32_v1_BitReader(fd.LebWidth, bitReader);
                            uint prev_val = prevOutput.ReadUintUnchecked(outputDataPos);
                            uint cur_val = unchecked((uint)(prev_val + dv));
                            output.WriteUintUnchecked(outputDataPos, cur_val);

                            outputDataPos += byteLength;
                        }
                    }
                    else if (byteLength == 8)
                    {
                        for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                        {
                            long dv = DecodeInt64(fd.LebWidth, bitReader);
                            ulong prev_val = prevOutput.Read<ulong>(outputDataPos);
                            ulong cur_val = unchecked(prev_val + (ulong)dv);
                            output.Write(outputDataPos, cur_val);

                            outputDataPos += byteLength;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decodes from a BitStreamReader the caller supplies into BinaryStreamBuffer cursors over
        /// output and prevOutput, so positions advance with each read and write rather than through
        /// an offset. Raw elements are read one at a time as FieldWidthInBytes * 8 bits.
        /// </summary>
        internal static void DecodeBuffer_v2_Safe(
            DLebDescriptor dlebDescriptor,
            BitStreamReader bitReader,
            int sampleCount,
            ByteArrayView prevOutput,
            ByteArrayView output)
        {
            if (prevOutput == null)
            {
                throw new CALDAREX.C4Exception(ErrorCode.InvalidParameter);
            }

            BinaryStreamBuffer dst_buf = new CALDAREX.Collections.BinaryStreamBuffer(output);
            BinaryStreamBuffer prev_buf = new CALDAREX.Collections.BinaryStreamBuffer(prevOutput);

            DLebFieldDescriptor[] fieldDescs = dlebDescriptor.Fields;
            int fieldCount = fieldDescs.Length;

            while ((sampleCount--) > 0)
            {
                for (int fieldIdx = 0; fieldIdx < fieldCount; fieldIdx++)
                {
                    DLebFieldDescriptor fd = fieldDescs[fieldIdx];

                    int byteLength = fd.FieldWidthInBytes;
                    int elemCount = fd.ElementCount;

                    if (fd.LebWidth == 0)
                    {
                        for (int elem = 0; elem < fd.ElementCount; elem++)
                        {
                            // Skipping keeps prev_buf on the same element as dst_buf, even though
                            // raw fields need no previous value.
                            prev_buf.Skip(fd.FieldWidthInBytes);
                            ulong b = bitReader.ReadBits64(fd.FieldWidthInBytes * 8);
                            dst_buf.WriteBytes8(fd.FieldWidthInBytes, b, CALDAREX.Peldetro.PeldetroDataType.CustomData);
                        }
                    }
                    else if (byteLength == 1)
                    {
                        for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                        {
                            int dv = DecodeInt32_v1_BitReader(fd.LebWidth, bitReader);
                            byte prev_val = prev_buf.Read<byte>();
                            byte cur_val = unchecked((byte)(prev_val + dv));
                            dst_buf.Write(cur_val);
                        }
                    }
                    else if (byteLength == 2)
                    {
                        for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                        {
                            int dv = DecodeInt32_v1_BitReader(fd.LebWidth, bitReader);
                            ushort prev_val = prev_buf.Read<ushort>();
                            ushort cur_val = unchecked((ushort)(prev_val + dv));
                            dst_buf.Write(cur_val);
                        }
                    }
                    else if (byteLength == 4)
                    {
                        for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                        {
                            int dv = DecodeInt32_v1_BitReader(fd.LebWidth, bitReader);
                            uint prev_val = prev_buf.Read<uint>();
                            uint cur_val = unchecked((uint)(prev_val + dv));
                            dst_buf.Write(cur_val);
                        }
                    }
                    else if (byteLength == 8)
                    {
                        for (int elemIdx = 0; elemIdx < elemCount; elemIdx++)
                        {
                            long dv = DecodeInt64(fd.LebWidth, bitReader);
                            ulong prev_val = prev_buf.Read<ulong>();
                            ulong cur_val = unchecked(prev_val + (ulong)dv);
                            dst_buf.Write(cur_val);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like DecodeBuffer_v2_Safe, but every delta field, whatever its width, goes through
        /// DecodeInt64 and the width-taking ReadBytes8 and WriteBytes8, so one path serves 1, 2, 4
        /// and 8 bytes. The 64-bit delta is added with unchecked ulong arithmetic before being
        /// stored at the field's width.
        /// </summary>
        internal static void DecodeBuffer_v1_Safe_Slow(
            DLebDescriptor dlebDescriptor,
            BitStreamReader inputBitStream,
            int sampleCount,
            ByteArrayView prevOutput,
            ByteArrayView output)
        {
            if (prevOutput == null)
            {
                throw new CALDAREX.C4Exception(ErrorCode.InvalidParameter);
            }

            BinaryStreamBuffer dst_buf = new CALDAREX.Collections.BinaryStreamBuffer(output);
            BinaryStreamBuffer prev_buf = new CALDAREX.Collections.BinaryStreamBuffer(prevOutput);

            DLebFieldDescriptor[] fieldDescs = dlebDescriptor.Fields;
            int fieldCount = fieldDescs.Length;

            while ((sampleCount--) > 0)
            {
                for (int fieldIdx = 0; fieldIdx < fieldCount; fieldIdx++)
                {
                    DLebFieldDescriptor fd = fieldDescs[fieldIdx];

                    if (fd.LebWidth == 0)
                    {
                        for (int elem = 0; elem < fd.ElementCount; elem++)
                        {
                            prev_buf.Skip(fd.FieldWidthInBytes);
                            ulong b = inputBitStream.ReadBits64(fd.FieldWidthInBytes * 8);
                            dst_buf.WriteBytes8(fd.FieldWidthInBytes, b, CALDAREX.Peldetro.PeldetroDataType.CustomData);
                        }
                    }
                    else
                    {
                        for (int elem = 0; elem < fd.ElementCount; elem++)
                        {
                            ulong prev_val = prev_buf.ReadBytes8(fd.FieldWidthInBytes);
                            long dv = DecodeInt64(fd.LebWidth, inputBitStream);
                            ulong cur_val = unchecked(prev_val + (ulong)dv);
                            dst_buf.WriteBytes8(fd.FieldWidthInBytes, cur_val, CALDAREX.Peldetro.PeldetroDataType.CustomData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Conditional attribute removes calls to this method from callers compiled without
        /// DEBUG. It encodes dv into a 16-byte scratch view, flushes, and decodes it back with a
        /// reader given the written bit count.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private static void CheckRecode(int lebWidth, int dv)
        {
            ByteArrayView tmp1 = new ByteArrayView(16);
            BitStreamWriter sw = new CALDAREX.Collections.BitStreamWriter(tmp1);

            EncodeInt32(lebWidth, dv, sw);

            sw.Flush();

            BitStreamReader sr = new CALDAREX.Collections.BitStreamReader(tmp1, sw.CurrentBitPosition);

            int dv_verify = DecodeInt32_v1_BitReader(lebWidth, sr);
            var read_bits = sr.CurrentBitPosition;
            var write_bits = sw.CurrentBitPosition;
        }

        /// <summary>
        /// The 64-bit form, pairing EncodeInt64 with DecodeInt64.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private static void CheckRecode(int lebWidth, long dv)
        {
            ByteArrayView tmp1 = new ByteArrayView(16);
            BitStreamWriter sw = new CALDAREX.Collections.BitStreamWriter(tmp1);

            EncodeInt64(lebWidth, dv, sw);

            sw.Flush();

            BitStreamReader sr = new CALDAREX.Collections.BitStreamReader(tmp1, sw.CurrentBitPosition);

            long dv_verify = DecodeInt64(lebWidth, sr);
            var read_bits = sr.CurrentBitPosition;
            var write_bits = sw.CurrentBitPosition;
        }
    }
}
