/*
 * Describes the sample layouts the DLeb codec works with. A DLebFieldDescriptor packs one field
 * into a single byte: LebWidth in bits 0-2, the base-2 logarithm of the element width in bits 3-4,
 * and the element count minus one in bits 5-7, with implicit conversions to and from byte. A
 * DLebDescriptor groups these fields under a SIN and a sample size. The extensions find a
 * descriptor by SIN and total a layout's unencoded bytes.
 */
namespace CALDAREX.Ydf.DLeb
{
    using CALDAREX;

    /// <summary>
    /// For example, byte 0x5B holds LebWidth 3, width code 3 (8 bytes) and count code 2, so it
    /// describes 3 elements of 8 bytes and prints as 3x8b,leb:3.
    /// </summary>
    internal struct DLebFieldDescriptor
    {
        private byte val;

        internal int LebWidth
        {
            get
            {
                return (val & 0x7);
            }

            // value must be 0 to 7: it is ORed in without a mask, so a larger value would spill
            // into the width bits.
            set
            {
                var oldVal = unchecked((int)val);
                oldVal &= unchecked((int)0xFFFFFFF8);
                oldVal |= value;
                val = unchecked((byte)oldVal);
            }
        }

        internal int ElementCount
        {
            get
            {
                return ((val >> 5) & 0x7) + 1;
            }

            set
            {
                // Stores value - 1, so counts 1 to 8 fit in three bits, and a count of 1 is stored
                // as 0.
                value--;
                var oldVal = unchecked((int)val);
                oldVal &= unchecked((int)0xFFFFFF1F);
                oldVal |= (value << 5);
                val = unchecked((byte)oldVal);
            }
        }
        
        internal int FieldWidthInBytes
        {
            get
            {
                int n = (this.val >> 3) & 0x3;
                return 1 << n;
            }

            // Accepts only 1, 2, 4 or 8, stored as its base-2 logarithm; any other width throws
            // Ydf_InvalidEncoding before val is assigned, leaving the byte unchanged.
            set
            {
                var oldVal = unchecked((int)val);

                oldVal &= unchecked((int)0xFFFFFFE7);
                int n;
                if (value == 1)
                {
                    n = 0;
                }
                else if (value == 2)
                {
                    n = 1;
                }
                else if (value == 4)
                {
                    n = 2;
                }
                else if (value == 8)
                {
                    n = 3;
                }
                else
                {
                    throw new CALDAREX.C4Exception(ErrorCode.Ydf_InvalidEncoding);
                }
                oldVal |= (n << 3);

                val = unchecked((byte)oldVal);
            }
        }

        public override string ToString()
        {
            return string.Format("{0}x{1}b,leb:{2}", this.ElementCount, this.FieldWidthInBytes, this.LebWidth);
        }

        public static implicit operator DLebFieldDescriptor(byte b)
        {
            return new DLebFieldDescriptor() { val = b };
        }

        public static implicit operator byte(DLebFieldDescriptor d)
        {
            return d.val;
        }
    }

    internal class DLebDescriptor
    {
        internal ushort sin;
        internal ushort sampleSize;
        internal DLebFieldDescriptor[] fields;

        internal ushort Sin
        {
            get
            {
                return this.sin;
            }
        }

        internal ushort SampleSize
        {
            get
            {
                return this.sampleSize;
            }
        }

        internal DLebFieldDescriptor[] Fields
        {
            get
            {
                return this.fields;
            }
        }

        internal DLebDescriptor(
            ushort sin, 
            ushort sampleSize, 
            DLebFieldDescriptor[] fields)
        {
            this.sin = sin;
            this.sampleSize = sampleSize;
            this.fields = fields;
        }
    }

    internal static class DLebDescriptorExtensions
    {
        /// <summary>
        /// A linear search that returns the first descriptor with a matching SIN, or null when none
        /// matches.
        /// </summary>
        internal static DLebDescriptor FindBySin(this DLebDescriptor[] descriptors, ushort sin)
        {
            var cnt = descriptors.Length;
            for (int i = 0; i < cnt; i++)
            {
                var d = descriptors[i];
                if (d.sin == sin)
                {
                    return d;
                }
            }

            return null;
        }

        /// <summary>
        /// Sums width × count over all fields; one 4-byte field and three 2-byte elements give 10
        /// bytes.
        /// </summary>
        internal static int UnencodedSampleSizeInBytes(this DLebFieldDescriptor[] fields)
        {
            int sum = 0;
            foreach (DLebFieldDescriptor f in fields)
            {
                sum += f.FieldWidthInBytes * f.ElementCount;
            }
            return sum;
        }
    }
}
