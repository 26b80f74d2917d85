/*
 * Gives typed read and write access to one sample stored in a ByteArrayView and laid out by a
 * YdfSampleStructure. The structure resolves a field path into an access descriptor. The view
 * turns that descriptor into a byte offset, or into a bit offset for fields that are not
 * byte-aligned. Reads go from raw bytes to a variant and then to the requested unit; writes
 * convert back to the stored unit before encoding. The text dumps walk every field and recurse
 * into sub-structures through views over the same buffer.
 */
using System;
using System.Text;

using CALDAREX.Peldetro;
using CALDAREX.Collections;
using System.Runtime;


namespace CALDAREX.Ydf
{
    public class YdfDataView : IEquatable<YdfDataView>
    {
        protected internal ByteArrayView dataBuffer;
        protected internal YdfSampleStructure structure;
        protected internal int sampleIndex;

        #region Misc

        public override int GetHashCode()
        { return base.GetHashCode(); }

        /// <summary>
        /// Two views are equal when their structures are equal and their buffers' CompareTo returns
        /// 0; the sample index is not compared.
        /// </summary>
        public bool Equals(YdfDataView other)
        {
            if (other == null) { return false; }
            if (!this.structure.Equals(other.structure)) { return false; }
            return dataBuffer.CompareTo(other.dataBuffer) == 0;
        }

        /// <summary>
        /// A null argument still throws, although the fields are assigned first. A structure that
        /// is not a sub-sample needs a buffer exactly TotalSampleSize bytes long; sub-sample
        /// structures skip this check.
        /// </summary>
        public YdfDataView(ByteArrayView rawDataBuffer, YdfSampleStructure structure, int sampleIndex)
        {
            this.dataBuffer = rawDataBuffer;
            this.structure = structure;
            this.sampleIndex = sampleIndex;
            if (structure == null || dataBuffer == null) {
                throw new ArgumentNullException();
            }
            if (!structure.IsSubSample && dataBuffer.Length != structure.TotalSampleSize) {
                throw new ArgumentException();
            }
        }
        #endregion


        #region Read access

        public PeldetroVariant ReadFieldDirect(string path, int elemIndex = 0)
        {
            YdfDirectDataAccess acc = structure.GetDirectFieldAccess(path, elemIndex);
            return ReadFieldDirect(acc);
        }
        /// <summary>
        /// Checks run in this order: a NoData type gives an empty variant, a zero-width element
        /// gives the 1-based sample number (sampleIndex 4 reads as 5), and an unaligned width or
        /// start goes to ReadBitFieldItem; otherwise whole bytes are read. Example: startBitIn 64
        /// with 16-bit elements and elemIndex 3 gives byte (64 + 48) / 8 = 14, and 2 bytes are read
        /// there.
        /// </summary>
        public PeldetroVariant ReadFieldDirect(YdfDirectDataAccess access, int elemIndex = 0)
        {
            if (access.dataType == PeldetroDataType.NoData) { return new PeldetroVariant(); }
            if (access.ElemSizeBits == 0) {
                return (PeldetroVariant)(sampleIndex + 1);
            }
            if (access.ElemSizeBits % 8 != 0 || access.startBitIn % 8 != 0) {
                return ReadBitFieldItem(access, elemIndex);
            }
            int idx = (access.startBitIn + access.ElemSizeBits * elemIndex) / 8;
            ulong val = dataBuffer.ReadBytes8(idx, access.ElemSizeBits / 8);
            // A value equal to the bad-value pattern reads as an empty variant, but zero is never
            // treated as bad.
            if (val == access.badVal64 && val != 0) { return new PeldetroVariant(); }
            return PeldetroVariant.ConstructFrom64Bits(val, access.dataType);
        }

        public PeldetroVariant ReadField(string path, string unit = "", int elemIndex = 0)
        {
            YdfDataAccess dataAccess = structure.GetFieldAccess(path, unit, elemIndex);
            return ReadField(dataAccess);
        }

        public PeldetroVariant ReadFieldOrDefault(PeldetroVariant defaultValue, string path, string unit = "", int elemIndex = 0)
        {
            YdfDataAccess dataAccess = structure.GetFieldAccessOrNullAccess(path, unit, elemIndex);
            return ReadFieldOrDefault(defaultValue, dataAccess);
        }
        /// <summary>
        /// Returns the default when the field has no data type or its element would start at or
        /// past the end of the buffer; only the start byte is checked.
        /// </summary>
        public PeldetroVariant ReadFieldOrDefault(PeldetroVariant defaultValue, YdfDataAccess access, int elemIndex = 0)
        {
            if (access.directDataAccess.dataType == PeldetroDataType.NoData) { return defaultValue; }
            int idx = (access.directDataAccess.startBitIn + access.directDataAccess.ElemSizeBits * elemIndex) / 8;
            if (idx >= dataBuffer.Length) { return defaultValue; }
            PeldetroVariant val = ReadFieldDirect(access.directDataAccess, elemIndex);
            return PeldetroUnit.Convert(val, access.conversion);
        }

        /// <summary>
        /// An elemCount of 0 means the access's own element count. The method returns null, not an
        /// empty array, when the access is null or the count is still 0.
        /// </summary>
        public T[] ReadFieldArray<T>(
            YdfDataAccess access,
            int elemCount = 0)
        {
            if (elemCount == 0) { elemCount = access.DirectDataAccess.elemCount; }
            if (access.IsNull || elemCount == 0)
            { return null; }

            T[] arr = new T[elemCount];

            for (int i = 0; i < elemCount; ++i) {
                arr[i] = ReadField(access, i).To<T>();
            }
            return arr;
        }
        public PeldetroVariant ReadField(YdfDataAccess access, int elemIndex = 0)
        {
            PeldetroVariant val = ReadFieldDirect(access.directDataAccess, elemIndex);
            return PeldetroUnit.Convert(val, access.conversion);
        }
        /// <summary>
        /// The access is resolved for element 0, and the element index is applied only in the
        /// offset calculation of WriteFieldDirect.
        /// </summary>
        public void WriteField(string path, string unit,  int elemIndex, PeldetroVariant val)
        {
            YdfDataAccess dataAccess = structure.GetFieldAccess(path, unit, 0);
            WriteField(dataAccess, elemIndex, val);
        }
        /// <summary>
        /// The order is the reverse of ReadField: convert back to the stored unit first, then
        /// encode.
        /// </summary>
        public void WriteField(YdfDataAccess access, int elemIndex, PeldetroVariant val)
        {
            val = PeldetroUnit.ConvertReverse(val, access.conversion);
            WriteFieldDirect(access.directDataAccess, elemIndex, val);
        }
        public void WriteFieldDirect(string path, int elemIndex, PeldetroVariant val)
        {
            var access = structure.GetDirectFieldAccess(path, 0);
            WriteFieldDirect(access, elemIndex, val);
        }
        /// <summary>
        /// Mirrors ReadFieldDirect. Unaligned fields go to WriteBitFieldItem. Aligned values are
        /// changed to the field's data type, turned into their 64-bit binary form and written as
        /// ElemSizeBits / 8 bytes at the same offset a read uses. There is no NoData or bad-value
        /// handling here.
        /// </summary>
        public void WriteFieldDirect(YdfDirectDataAccess access, int elemIndex, PeldetroVariant val)
        {
            if (access.ElemSizeBits % 8 != 0 || access.startBitIn % 8 != 0) {
                WriteBitFieldItem(access, elemIndex, val);
                return;
            }
            int idx = (access.startBitIn + access.ElemSizeBits * elemIndex) / 8;
            val = val.ChangeType(access.dataType);
            var val64 = val.Get64BitBinary();
            dataBuffer.WriteBytes8(idx, access.ElemSizeBits / 8, val64);
        }
        #endregion


        #region To string

        /// <summary>
        /// Produces a one-line summary such as Data(name)[3] fields=5 size=40 bursts=2. The index
        /// is left out when sampleIndex is negative, and the burst count when there are no burst
        /// structures.
        /// </summary>
        public override string ToString()
        {
            string str = string.Format("Data({0})", structure.Name);
            if (sampleIndex >= 0) {
                str += string.Format("[{0}]", sampleIndex);
            }
            str += " fields=" + structure.Fields.Length.ToString()
                 + " size=" + structure.TotalSampleSize.ToString();
            if (structure.BurstStructures != null) {
                str += " bursts=" + structure.BurstStructures.Length.ToString();
            }
            return str;
        }
        #endregion


        public int SampleIndex
        { get { return sampleIndex; } }


        #region More to string

        public string FullString
        {
            get {
                StringBuilder sb = new StringBuilder();
                PrintToString(sb, 0, true);
                sb.AppendLine();
                return sb.ToString();
            }
        }
        protected internal static void PrintIndent(StringBuilder sb, int level)
        {
            for (int i = 0; i < level; ++i) {
                sb.Append("   ");
            }
        }

        /// <summary>
        /// The title line shows the name, a (burst) and/or (sub) mark, the index for non-sub
        /// structures with a non-negative index, the sin and type, and the size except for
        /// sub-samples. Each field then gets its own line one level deeper, listing every element
        /// in its converted unit. When the multiplier is not 1, the raw value follows in
        /// parentheses, and arrays are wrapped in brackets.
        /// </summary>
        internal void PrintToString(StringBuilder sb, int level, bool printTitleLine = true)
        {
            if (printTitleLine) {
                PrintIndent(sb, level);
                sb.Append(structure.Name);
                if (structure.IsBurst) {
                    sb.Append("(burst)");
                }
                if (structure.IsSubSample) {
                    sb.Append("(sub)");
                }
                else if (sampleIndex >= 0) {
                    sb.Append(string.Format("[{0}]", sampleIndex));
                }
                sb.AppendFormat(":  sin={0} type={1} ", structure.Sin, structure.Type);
                if (!structure.IsSubSample) {
                    sb.AppendFormat("size={0} ", structure.TotalSampleSize);
                }
            }
            foreach (var fi in structure.Fields) {
                sb.AppendLine();
                PrintIndent(sb, level + 1);
                sb.Append(fi.ToString());
                sb.Append("=");
                if (fi.ElementCount > 1) { sb.Append("["); }
                for (int i = 0; i < fi.ElementCount; ++i) {
                    var val = ReadField(fi.Name, fi.UnitName, i);
                    sb.Append(val.ToString());
                    if (fi.UnitsMultiplier != 1.0f) {
                        PeldetroVariant val2 = ReadFieldDirect(fi.Name, i);
                        sb.Append('(');
                        sb.Append(val2.ToString());
                        sb.Append(')');
                    }
                    sb.Append(' ');
                }
                if (fi.ElementCount > 1) { sb.Append("]"); }
            }
            // Each sub-structure is printed one level deeper through a new view over the same
            // buffer and sample index.
            if (structure.SubStructures != null) {
                foreach (var str in structure.SubStructures) {
                    YdfDataView subv = new YdfDataView(dataBuffer, str, sampleIndex);
                    sb.AppendLine();
                    subv.PrintToString(sb, level + 1);
                }
            }
        }
        #endregion


        public YdfSampleStructure Structure
        {
            get { return structure; }
        }
        public ByteArrayView RawData
        {
            get { return dataBuffer; }
        }


        #region Privates

        /// <summary>
        /// Reads at most 15 bits; wider fields throw. Signed types are sign-extended by shifting
        /// the field to the top of a 32-bit word and back with an arithmetic shift. For example, a
        /// 4-bit 0b1110 is shifted left 28 bits to 0xE0000000 and back to -2.
        /// </summary>
        PeldetroVariant ReadBitFieldItem(YdfDirectDataAccess access, int elemIndex)
        {
            int bitin = access.startBitIn + access.ElemSizeBits * elemIndex;
            if (access.ElemSizeBits > 15) { throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported); }
            uint val = dataBuffer.ReadBits32(bitin, access.ElemSizeBits);
            if (PeldetroDataType_Help.IsSignedInteger(access.dataType)) {
                int moves = 32 - access.ElemSizeBits;
                val = val << moves;
                val = (uint)((int)val >> moves);
            }
            return PeldetroVariant.ConstructFrom32Bits(val, access.dataType);
        }
        /// <summary>
        /// Signed values go through ToInt, so negatives keep their two's-complement bits; unsigned
        /// values go through ToUint. Unlike the byte path, there is no ChangeType to the field
        /// type.
        /// </summary>
        void WriteBitFieldItem(YdfDirectDataAccess access, int elemIndex, PeldetroVariant val)
        {
            int bitin = access.startBitIn + access.ElemSizeBits * elemIndex;
            if (access.ElemSizeBits > 15) { throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported); }
            uint ui;
            if (access.IsSigned) { ui = (uint)val.ToInt(); }
            else { ui = val.ToUint(); }
            dataBuffer.WriteBits32(bitin, access.ElemSizeBits, ui);
            return;
        }
        #endregion


        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            YdfDataView view = obj as YdfDataView;
            if (view == null) { return false; }
            return Equals(view);
        }
    }
}
