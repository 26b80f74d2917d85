/*
 * Describes where and how one field of a sample is stored: burst membership, data type, starting
 * bit, element count, sample size, field description and bad-value pattern. It also holds per-type
 * tables of read and write delegates. YdfDataView locates elements from the starting bit and
 * ElemSizeBits, while ReadFunction and WriteFunction pick a delegate by target CLR type.
 */
using System;

using CALDAREX.Peldetro;

namespace CALDAREX.Ydf
{
    public struct YdfDirectDataAccess
    {
        internal sbyte burstIndex;  // -1: master sample, 0...n-1 burst samples
        internal PeldetroDataType dataType;
        internal ushort startBitIn;
        internal byte elemCount;
        internal ushort sampleSizeBytes;
        internal YdfFieldInfo fieldInfo;
        internal ulong badVal64;

        internal YdfDataAccessFunctions.ReadDataDelegate[] readFunctionTable;
        /// <summary>
        /// The table index is T's PeldetroDataType minus NumericTypes_Start. A missing table, an
        /// index outside it or an empty slot throws, with both type names in the message.
        /// </summary>
        internal YdfDataAccessFunctions.ReadDataDelegate ReadFunction<T>()
        {
            PeldetroDataType tyT = PeldetroDataType_Help.FromClrType<T>();
            int i = (byte)tyT - (byte)PeldetroDataType.NumericTypes_Start;
            YdfDataAccessFunctions.ReadDataDelegate rdge = null;
            if (readFunctionTable != null && i >= 0 && i < readFunctionTable.Length) {
                rdge = readFunctionTable[i];
            }
            if (rdge == null) {
                throw new C4Exception(ErrorCode.Ydf_InvalidDataConversion,
                    "No conversion from '" + fieldInfo.DataType.CSharpName() + "' to '" + tyT.CSharpName() + "'.");
            }
            return rdge;
        }

        internal YdfDataAccessFunctions.WriteDataDelegate[] writeFunctionTable;
        /// <summary>
        /// Same lookup as ReadFunction; here the message names the conversion from T to the field
        /// type.
        /// </summary>
        internal YdfDataAccessFunctions.WriteDataDelegate WriteFunction<T>()
        {
            PeldetroDataType tyT = PeldetroDataType_Help.FromClrType<T>();
            int i = (byte)tyT - (byte)PeldetroDataType.NumericTypes_Start;
            YdfDataAccessFunctions.WriteDataDelegate wdge = null;
            if (writeFunctionTable != null && i >= 0 && i < writeFunctionTable.Length) {
                wdge = writeFunctionTable[i];
            }
            if (wdge == null) {
                throw new C4Exception(ErrorCode.Ydf_InvalidDataConversion,
                    "No conversion from '" + tyT.CSharpName() + "' to '" + fieldInfo.DataType.CSharpName() + "'.");
            }
            return wdge;
        }

        // -1: Master sample, otherwise burst sample index
        public int BurstIndex
        { get { return burstIndex; } }

        public PeldetroDataType DataType
        { get { return dataType; } }

        // Bit access
        public int StartBitIn
        { get { return startBitIn; } }

        // Byte access
        public int StartByteIn
        { get { return startBitIn / 8; } }

        /// <summary>
        /// Taken from the field description's BitCount; without a field description the width is 32
        /// bits.
        /// </summary>
        public ushort ElemSizeBits
        { get { if (fieldInfo != null) return fieldInfo.BitCount; else return 32; } }

        public int ElemCount
        { get { return elemCount; } }

        public int SampleSizeBits
        { get { return sampleSizeBytes * 8; } }

        public int SampleSize
        { get { return sampleSizeBytes; } }

        public bool IsSigned
        { get { return PeldetroDataType_Help.IsSignedInteger(dataType); } }
    }
}
