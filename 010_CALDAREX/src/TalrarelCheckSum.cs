using System.Runtime.CompilerServices;

namespace CALDAREX
{
    using CALDAREX.Collections;

    /// <summary>
    /// The checksum is a 16-bit sum of bytes that wraps on overflow and starts from the fixed seed
    /// checkSumStart. Every overload uses the same rule, so their results can be compared with each
    /// other.
    /// </summary>
    public static class TalrarelCheckSum
    {
        public const ushort checkSumStart = 42390;

        public static ushort Calculate(ByteArrayView buffer, int startOffset, int length)
        {
            // Adding in uint and then truncating gives the same 16-bit wraparound as the per-byte
            // loops, provided the byte sum fits in uint.
            uint sum = checkSumStart + buffer.CalculateByteSum(startOffset, length);
            return (ushort)sum;
        }

        public static unsafe ushort CalculateCheckSumWord(void* buf, int size)
        {
            ushort wSum = checkSumStart;

            byte* ptr = (byte*)buf;
            byte* ptrEnd = (byte*)buf + size;

            while (ptr < ptrEnd)
            {
                // A zero or negative size leaves the seed unchanged.
                wSum = (ushort)((0xFFFF) & (wSum + (*ptr++)));
            }

            return wSum;
        }

        public static ushort CalculateCheckSumWord(ByteArrayView buffer)
        {
            ushort wSum = checkSumStart;

            for (int i = 0; i < buffer.Length; i++)
            {
                wSum = (ushort)((0xFFFF) & (wSum + (buffer[i])));
            }

            return wSum;
        }

        /// <summary>
        /// Continues from a checksum the caller passes in without adding the seed again. Start from
        /// InitCheckSumWord to chain blocks; the result then equals one CalculateCheckSumWord over
        /// the joined data.
        /// </summary>
        public static ushort AddCheckSumWord(ushort checkSum, ByteArrayView buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                checkSum = (ushort)((0xFFFF) & (checkSum + (buffer[i])));
            }
            return checkSum;
        }

        public static ushort CalculateCheckSumWord(byte[] buffer, int offset, int size)
        {
            ushort wSum = checkSumStart;

            for (int i = offset, e = offset + size; i < e; i++)
            {
                wSum = (ushort)((0xFFFF) & (wSum + (buffer[i])));
            }

            return wSum;
        }

        // Reinitializes the check sum.  Call this function to set the
        // checksum value to the starting seed value.
        //
        // Returns:
        //      The checksum seed value.
        public static ushort InitCheckSumWord()
        {
            return checkSumStart;
        }

        // Adds the value of ptr[0..nSize-1] to the current checksum.  Call
        // this function as many times as desired to add the contents of
        // an arbitrary memory block to the checksum value.  Each call
        // updates "checkSum" with the new checksum.
        //
        // Arguments:
        //  buf     - The memory to base the checksum on
        //  nSize   - The size of the buffer
        //  checkSum - (in) The current value of the checksum to be updated.
		//              (out) Updated checksum value.
        public static unsafe void AddCheckSumWord(void* buf, int nSize, ref ushort checkSum)
        {
            byte* ptr = (byte*)buf;
            byte* ptrEnd = (byte*)buf + nSize;

            while (ptr < ptrEnd)
            {
                checkSum = (ushort)((0xFFFF) & (checkSum + (*ptr++)));
            }
        }

        public static unsafe uint ComputeAdlerSum(ByteArrayView buffer, int offset, int length)
        {
            byte[] data;
            int start, end;
            buffer.GetRawBuffer(out data, out start, out end);

            uint result;
            // Pinning at start + offset assumes the length bytes lie inside the view; this is not
            // checked here.
            fixed (void* pbuf = &(data[start + offset]))
            {
                result = TalrarelComputeAdlerSum(pbuf, length);
            }

            return result;
        }

        /// <summary>
        /// Similar to ZLIB's adler32 checksum function, but smaller and faster.
        /// </summary>
        /// <param name="buf">address of buffer to perform checksum over</param>
        /// <param name="len">size of the buffer</param>
        /// <returns></returns>
        public static unsafe uint TalrarelComputeAdlerSum(void* buf, int len)
        {
            byte* src = (byte*)buf;
            uint s1 = 1;
            uint s2 = 0;

            while (len != 0)
            {
                // Blocks of 5550 bytes mean s2 cannot overflow uint before the next modulo: 5550
                // is below zlib's limit of 5552 for 255-valued bytes.
                int inner = (len > 5550) ? 5550 : len;
                len -= inner;
                // The do-while runs at least once, which is safe only because len is non-zero
                // here. A negative len never reaches 0 and does not stop.
                do
                {
                    s1 += *src++;
                    s2 += s1;
                    inner--;
                } while (inner > 0);

                // 65521 is the largest prime below 2^16, the Adler-32 modulus.
                s1 %= 65521;
                s2 %= 65521;
            }

            // s2 goes in the high 16 bits and s1 in the low 16 bits. Empty input gives 1.
            return (s2 << 16) + s1;
        }
    }
}
