/*
 * Reads and writes 8-, 16-, 32- and 64-bit integers and 32- and 64-bit floating point values at
 * any byte address through raw pointers. The multi-byte integer and float routines assemble and
 * split values one byte at a time, so no multi-byte load or store touches the buffer. Every
 * multi-byte value is little-endian, with the least significant byte at the lowest address,
 * whatever the byte order of the host. The floating point methods go through the matching unsigned
 * integer routine and reinterpret its bits, so a value written by a write method reads back bit
 * for bit with the paired read method. Callers must supply pointers with enough valid bytes behind
 * them, because no bounds are checked.
 */
using System.Runtime.CompilerServices;

namespace CALDAREX
{
    /// <summary>
    /// Does safe binary reading/writing to arbitrary alignment regardless of platform. Exists due to limitations of underlying platform.
    /// </summary>
    /// <remarks>Take care about endiannessof multibyte data - standard endinness consideration for RALLEZO is little-endian.</remarks>
    /// <example>Read 16 bit value from header at byte index 14 - <code> SafeBinaryIo.Read16( header, 14); </code> 
    /// Read 16 bit value from 0x1234FF00 at byte index 2 - <code> unsafe {   byte* buf = (byte*) 0x1234FF00;  SafeBinaryIo.Read16( buf, 2); } </code>  
    /// </example> 
    public class SafeBinaryIo
    {
        /// <summary>
        /// Read byte from a possibly unaligned buffer.
        /// </summary>
        /// <param name="pbuf">Pointer to the buffer.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static byte ReadUnaligned_byte(void* pbuf)
        {
            byte* pb = (byte*)pbuf;
            return *pb;
        }

        /// <summary>
        /// Read sbyte from a possibly unaligned buffer.
        /// </summary>
        /// <param name="pbuf">Pointer to the buffer.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static sbyte ReadUnaligned_sbyte(void* pbuf)
        {
            byte* pb = (byte*)pbuf;
            // The byte is reinterpreted rather than range-checked, so 0xFF comes back as -1.
            return (sbyte)*pb;
        }

        /// <summary>
        /// Read ushort from a possibly unaligned buffer.
        /// </summary>
        /// <param name="pbuf">Pointer to the buffer.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static ushort ReadUnaligned_ushort(void* pbuf)
        {
            byte* pb = (byte*)pbuf;
            // Byte 0 supplies the low half and byte 1 the high half, so bytes 0x34, 0x12 give
            // 0x1234.
            ushort val = (ushort)pb[0];
            val |= (ushort)((ushort)pb[1] << 8);
            return val;
        }

        /// <summary>
        /// Read short from a possibly unaligned buffer.
        /// </summary>
        /// <param name="pbuf">Pointer to the buffer.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static short ReadUnaligned_short(void* pbuf)
        {
            byte* pb = (byte*)pbuf;
            ushort val = (ushort)pb[0];
            val |= (ushort)((ushort)pb[1] << 8);
            // The unsigned value is reinterpreted, so bytes 0xFE, 0xFF read as 0xFFFE, which is
            // -2.
            return (short)val;
        }

        /// <summary>
        /// Read uint from a possibly unaligned buffer.
        /// </summary>
        /// <param name="pbuf">Pointer to the buffer.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static uint ReadUnaligned_uint(void* pbuf)
        {
            byte* pb = (byte*)pbuf;
            // Each byte is shifted into its place and ORed in, lowest address least significant.
            // Bytes 0x78, 0x56, 0x34, 0x12 give 0x12345678.
            uint val = (uint)pb[0];
            val |= (uint)pb[1] << 8;
            val |= (uint)pb[2] << 16;
            val |= (uint)pb[3] << 24;
            return val;
        }

        /// <summary>
        /// Read int from a possibly unaligned buffer.
        /// </summary>
        /// <param name="pbuf">Pointer to the buffer.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static int ReadUnaligned_int(void* pbuf)
        {
            byte* pb = (byte*)pbuf;
            uint val = (uint)pb[0];
            val |= (uint)pb[1] << 8;
            val |= (uint)pb[2] << 16;
            val |= (uint)pb[3] << 24;
            // The value is built as unsigned first, so the top byte sets the sign bit only at the
            // final cast.
            return (int)val;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static ulong ReadUnaligned_ulong(void* pbuf)
        {
            byte* pb = (byte*)pbuf;
            // Each byte is widened to ulong before shifting, because C# masks a 32-bit shift count
            // to five bits and the upper bytes would otherwise never reach the high half.
            ulong val = (uint)pb[0];
            val |= (ulong)pb[1] << 8;
            val |= (ulong)pb[2] << 16;
            val |= (ulong)pb[3] << 24;
            val |= (ulong)pb[4] << 32;
            val |= (ulong)pb[5] << 40;
            val |= (ulong)pb[6] << 48;
            val |= (ulong)pb[7] << 56;
            return val;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static long ReadUnaligned_long(void* pbuf)
        {
            byte* pb = (byte*)pbuf;
            ulong val = (uint)pb[0];
            val |= (ulong)pb[1] << 8;
            val |= (ulong)pb[2] << 16;
            val |= (ulong)pb[3] << 24;
            val |= (ulong)pb[4] << 32;
            val |= (ulong)pb[5] << 40;
            val |= (ulong)pb[6] << 48;
            val |= (ulong)pb[7] << 56;
            // The eight bytes are assembled unsigned and reinterpreted as signed only at the end.
            return (long)val;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static float ReadUnaligned_float(void* pbuf)
        {
            byte* pb = (byte*)pbuf;
            // The bits are first gathered into an aligned local uint and then reinterpreted as a
            // float through its address, so no float is loaded from the buffer itself.
            uint val = ReadUnaligned_uint(pb);
            return *(float*)&val;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static double ReadUnaligned_double(void* pbuf)
        {
            byte* pb = (byte*)pbuf;
            // Uses the same approach as the float reader, with eight bytes gathered into an
            // aligned local ulong before reinterpreting them as a double.
            ulong val = ReadUnaligned_ulong(pb);
            return *(double*)&val;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static void WriteUnaligned_byte(void* pbuf, byte val)
        {
            byte* pb = (byte*)pbuf;
            *pb = val;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static void WriteUnaligned_sbyte(void* pbuf, sbyte val)
        {
            byte* pb = (byte*)pbuf;
            *pb = (byte)val;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static void WriteUnaligned_ushort(void* pbuf, ushort val)
        {
            byte* pb = (byte*)pbuf;
            // Writes the low byte first, mirroring ReadUnaligned_ushort, so 0x1234 is stored as
            // 0x34, 0x12.
            pb[0] = (byte)val;
            pb[1] = (byte)(val >> 8);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static void WriteUnaligned_short(void* pbuf, short sval)
        {
            byte* pb = (byte*)pbuf;
            // The signed value is reinterpreted as unsigned so the shifts keep its
            // two's-complement bits, and -2 is stored as 0xFE, 0xFF.
            ushort val = (ushort)sval;
            pb[0] = (byte)val;
            pb[1] = (byte)(val >> 8);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static void WriteUnaligned_uint(void* pbuf, uint val)
        {
            byte* pb = (byte*)pbuf;
            // Bytes go out lowest first, and each cast to byte keeps only the low 8 bits of the
            // shifted value.
            pb[0] = (byte)val;
            pb[1] = (byte)(val >> 8);
            pb[2] = (byte)(val >> 16);
            pb[3] = (byte)(val >> 24);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static void WriteUnaligned_int(void* pbuf, int sval)
        {
            byte* pb = (byte*)pbuf;
            uint val = (uint)sval;
            pb[0] = (byte)val;
            pb[1] = (byte)(val >> 8);
            pb[2] = (byte)(val >> 16);
            pb[3] = (byte)(val >> 24);
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static void WriteUnaligned_ulong(void* pbuf, ulong val)
        {
            byte* pb = (byte*)pbuf;
            // Writes eight bytes in little-endian order; val >> 56 leaves only the top byte, for
            // pb[7].
            pb[0] = (byte)val;
            pb[1] = (byte)(val >> 8);
            pb[2] = (byte)(val >> 16);
            pb[3] = (byte)(val >> 24);
            pb[4] = (byte)(val >> 32);
            pb[5] = (byte)(val >> 40);
            pb[6] = (byte)(val >> 48);
            pb[7] = (byte)(val >> 56);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static void WriteUnaligned_long(void* pbuf, long sval)
        {
            byte* pb = (byte*)pbuf;
            ulong val = (ulong)sval;
            pb[0] = (byte)val;
            pb[1] = (byte)(val >> 8);
            pb[2] = (byte)(val >> 16);
            pb[3] = (byte)(val >> 24);
            pb[4] = (byte)(val >> 32);
            pb[5] = (byte)(val >> 40);
            pb[6] = (byte)(val >> 48);
            pb[7] = (byte)(val >> 56);
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static void WriteUnaligned_float(void* pbuf, float val)
        {
            byte* pb = (byte*)pbuf;
            // Reads the float's bits through its own aligned address and hands them to the uint
            // writer, the inverse of ReadUnaligned_float.
            uint uVal = *(uint*)&val;
            WriteUnaligned_uint(pb, uVal);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal static void WriteUnaligned_double(void* pbuf, double val)
        {
            byte* pb = (byte*)pbuf;
            // The double's bits are read as a long and reinterpreted as ulong before the eight
            // bytes are written.
            ulong uVal = (ulong)*(long*)&val;
            WriteUnaligned_ulong(pb, uVal);
        }
    }
}
