/*
 * Describes the binary layout of YDF samples and resolves named paths to bit positions inside
 * them. A structure holds an ordered field list whose bit offsets SetOffsetFromMaster assigns
 * cumulatively. A master built with substructures places each substructure's fields right after
 * its own and grows TotalSampleSize, while burst structures keep offsets counted from their own
 * start. ReadFromBuffer and WriteToBuffer convert one structure to and from a header plus field
 * records. OrganizeDataStructures turns the flat list read from a file into masters that carry
 * their children, and GetFieldAccess walks an ItemPath through that nesting to a YdfDataAccess.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ydf
{
    /// <summary>
    /// The YdfSampleStructure class describes the structure of YdfSamples which are stored in tables. 
    /// A sample has a master structure, optionally some burst structures, and optional subsample structures. 
    /// Burst structures are shorter than a master structure and provide high speed sampling of data. All bursts have the same number of samples. 
    /// The samples of the different structures are correlated. E.g. a sonar with a master structure containing 64 beams, and a burst structure containing 
    /// bursts with 256 samples per beam consumes 256 samples in time. 
    /// 
    /// For each sample delivered from a sonar to C4 a combined sample is generated (with may contain one or multiple bursts) and added as a row in the sample table. 
    /// 
    /// YdfSampleStructure defines the structure of the combined samples stored in a YDF table. Both, the structures and the table are are fixed once they have been initialized.
    /// </summary>
    public class YdfSampleStructure : YdfObject
    {
        /// <summary>
        /// Bit position where this structure's first field begins, counted from the start of the
        /// master sample. It is 0 until a master constructor places the structure after its own
        /// fields.
        /// </summary>
        int offsetFromMasterInBits;

        YdfStructureRole role;
        /// <summary>
        /// Bytes of one combined sample: the structure's own fields plus, for a master built with
        /// substructures, all of theirs. ReadFromBuffer takes it from the header instead.
        /// </summary>
        ushort totalSampleSize = 0;
        ushort parentSin = 0;
        /// <summary>
        /// The flag byte with the two role bits cleared.
        /// </summary>
        byte extraDataOrder = 0;
        string type;
        /// <summary>
        /// Bytes of this structure's own fields only; substructures are not included.
        /// </summary>
        ushort sampleSize;
        YdfFieldInfo[] fields;
        YdfSampleStructure[] subStructures = null;
        YdfSampleStructure[] burstStructures = null;

        /// <summary>
        /// Reserved for internal use
        /// </summary>
        YdfSampleStructure():base("")
        {

        }

        /// <summary>
        /// Reserved for internal use
        /// </summary>
        internal YdfSampleStructure(YdfSampleStructure main, YdfSampleStructure[] subStructures, YdfSampleStructure[] burstStructures)
            : base(main.name, main.sin)
        {
            // Builds a master from a raw master. The fields array is the same array object as
            // main's, and the offsets are recomputed below so each substructure follows the
            // master's bytes.
            this.parentSin = 0;
            this.role = YdfStructureRole.Master;
            this.extraDataOrder = 0;
            this.type = main.type;
            this.fields = main.fields;
            this.subStructures = subStructures;
            this.burstStructures = burstStructures;
            this.totalSampleSize = this.sampleSize = (ushort) this.fields.SampleSizeInBytes();
            SetOffsetFromMaster(0);

            if (subStructures != null)
            {
                foreach (var subStruct in subStructures)
                {
                    // Each substructure starts where the bytes counted so far end. With a 12-byte
                    // master and substructures of 4 and 6 bytes, they get offsets 96 and 128 bits
                    // and the total becomes 22.
                    subStruct.SetOffsetFromMaster(this.totalSampleSize * 8);
                    this.totalSampleSize += (ushort)subStruct.fields.SampleSizeInBytes();

                }
            }
        }


        /// <summary>
        /// Constructor for a YdfSampleStructure
        /// </summary>
        public YdfSampleStructure(string name, string type, ushort sin, YdfFieldInfo[] fields)
            : this(name,type,sin,fields,null,null)
        {

        }


        /// <summary>
        /// Constructor for YdfSampleStructure.
        /// </summary>
        public YdfSampleStructure(string name, string type, ushort sin, YdfFieldInfo[] fields, YdfSampleStructure[] subStructures, YdfSampleStructure[] burstStructures)
            : base(name, sin)
        {
            this.type = type;
            this.fields = fields;
            this.subStructures = subStructures;
            this.burstStructures = burstStructures;
            this.parentSin = 0;
            this.role = YdfStructureRole.Master;
            this.extraDataOrder = 0;
            SetOffsetFromMaster(0);
            // sampleSize keeps the structure's own size, while totalSampleSize accumulates the
            // substructures placed in the loop below.
            this.totalSampleSize = sampleSize = (ushort) fields.SampleSizeInBytes();
            
            if (subStructures != null)
            {
                foreach (var subStruct in subStructures)
                {
                    // Same placement as in the internal constructor. The substructures passed in
                    // get their field offsets reassigned here.
                    subStruct.SetOffsetFromMaster(totalSampleSize * 8);
                    totalSampleSize += (ushort)subStruct.fields.SampleSizeInBytes();

                }
            }
        }

        /// <summary>
        /// Reserved for internal use
        /// </summary>
        public YdfSampleStructure(string name, string type, ushort sin, YdfFieldInfo[] fields, YdfStructureRole role,  byte extraDataOrder, ushort parentSin)
            : base(name, sin)
        {
            this.type = type;
            this.fields = fields;
            this.subStructures = null;
            this.burstStructures = null;
            this.parentSin = parentSin;
            this.role = role;
            // Every non-master role needs a nonzero parent SIN, because OrganizeDataStructures
            // attaches children by ParentSin.
            if (role != YdfStructureRole.Master && parentSin == 0)
            {
                throw new C4Exception(ErrorCode.InvalidParameter);
            }

            this.extraDataOrder = extraDataOrder;
            // Starts at offset 0; a substructure is placed later, when a master constructor
            // receives it.
            SetOffsetFromMaster(0);
            this.totalSampleSize = sampleSize = (ushort) fields.SampleSizeInBytes();
        }

        /// <summary>
        /// Type of the structure - similar to XTF version string
        /// </summary>
        public string Type { get { return this.type; } }
        
        /// <summary>
        /// Size of the sample in Bytes. Main (master) structure only. 
        /// Sizes of all subsamples is >= 0. All bursts have the same (single master) sample size that is >0. 
        /// </summary>
        public ushort TotalSampleSize { get { return this.totalSampleSize; } }

        /// <summary>
        /// Reserved for internal use
        /// Parent SIN for subsamples and bursts, or 0 for master structures
        /// </summary>
        public ushort ParentSin { get { return this.parentSin; } }


        /// <summary>
        /// The role of YdfSampleStructure
        /// </summary>
        public YdfStructureRole TableRole { get { return role; } }


        /// <summary>
        /// Reserved for internal use.
        /// The order (of bursts) for extra symbol per ensemble (only valid for external subsamples):
        /// 0 - not yet known. 
        /// 1 - order is before master. 
        /// 2 - order is after master.
        /// </summary>
        public byte ExtraDataOrder { get { return this.extraDataOrder; } }

        /// <summary>
        /// Specifies whether the YdfSampleStructure is a SubSample structure
        /// </summary>
        public bool IsSubSample
        {
            get
            {
                return role == YdfStructureRole.SubSample;
            }
        }

        /// <summary>
        /// Specifies whether the YdfSampleStructure is a Burst structure
        /// </summary>
        public bool IsBurst
        {
            get
            {
                // External subsample roles count as bursts too, so OrganizeDataStructures puts
                // them in the burst list and PrintToString labels them "(burst)".
                return role == YdfStructureRole.BurstAfterMaster || role == YdfStructureRole.BurstBeforeMaster ||
                       role == YdfStructureRole.ExternalSubSampleBeforeMaster || role == YdfStructureRole.ExternalSubSampleAfterMaster;
            }
        }

        /// <summary>
        /// Specifies whether the YdfSampleStructure is the Master structure
        /// </summary>
        public bool IsMaster
        {
            get
            {
                return role == YdfStructureRole.Master;
            }
        }
        
        /// <summary>
        /// Offset in bits from the start of Master structure.
        /// </summary>
        public int OffsetFromMasterInBits { get { return offsetFromMasterInBits; } }
        
        /// <summary>
        /// The Fields of the YdfSampleStructure
        /// </summary>
        public YdfFieldInfo[] Fields { get { return fields; } }

        /// <summary>
        /// The subStructures of the YdfSampleStructure. These are YdfSampleStructures.
        /// </summary>
        public YdfSampleStructure[] SubStructures { get { return subStructures; } }

        /// <summary>
        /// The burstStructures of the YdfSampleStructure. These are YdfSampleStructures.
        /// </summary>
        public YdfSampleStructure[] BurstStructures { get { return burstStructures; } }

        /// <summary>
        /// String representation for the YdfSampleStructure
        /// </summary>
        public override string ToString()
        {
            string str = string.Format("SampleInfo({0}) name={1} type={2}", sin, name, type);
            if (fields != null)

                str += " fields=" + fields.Length + " size=" + sampleSize;

            // The total appears only when it differs from the own size, for example after
            // substructures added their bytes.
            if (this.totalSampleSize != sampleSize)
            {
                str += " total=" + totalSampleSize;
            }

            if (subStructures != null)
            {
                str += " children=" + subStructures.Length;
            }

            if (burstStructures != null)
            {
                str += " bursts=" + burstStructures.Length;
            }

            return str;
        }

        public string FullString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Renders this structure and its fields, substructures and bursts as an indented
                // tree.
                PrintToString(sb, 0);
                sb.AppendLine();
                return sb.ToString();
            }
        }

        
        void PrintIndent(StringBuilder sb, int level)
        {
            for (int i = 0; i < level; i++)
            {
                // Each level indents by three spaces.
                sb.Append("   ");
            }
        }

        void PrintToString(StringBuilder sb, int level)
        {
            PrintIndent(sb, level);

            sb.Append(this.name);

            if(this.IsBurst)
            {
                sb.Append("(burst)");
            }

            if(this.IsSubSample)
            {
                sb.Append("(sub)");
            }

            sb.AppendFormat(":  sin={0} type={1} ", sin, type);

            // Subsamples omit the size; ReadFromBuffer leaves their total at 0 when the header
            // holds 0.
            if (!this.IsSubSample)
            {
                sb.AppendFormat("size={0} ", this.totalSampleSize);
            }

            foreach (var fld in fields)
            {
                sb.AppendLine();
                PrintIndent(sb, level + 1);
                sb.Append(fld.ToString());
            }

            if (subStructures != null)
            {
                foreach (var subStruct in subStructures)
                {
                    sb.AppendLine();
                    subStruct.PrintToString(sb, level + 1);
                }
            }

            if (burstStructures != null)
            {
                foreach (var burstStruct in burstStructures)
                {
                    sb.AppendLine();
                    burstStruct.PrintToString(sb, level + 1);
                }
            }

        }

        public int GetYdfPacketSize()
        {
            // A fixed 53 plus 44 per field; three fields give 53 + 132 = 185.
            return 53 + (this.fields.Length * 44);
        }

        /// <summary>
        /// Reserved for internal use
        /// </summary>
        public static YdfSampleStructure ReadFromBuffer(BinaryStreamBuffer buffer)
        {
            // The private constructor leaves every member at its default until the buffer fills
            // them in.
            YdfSampleStructure structure = new YdfSampleStructure();
            
            // The header must begin with the bytes 225 and 2 and carry a nonzero SIN, otherwise
            // Ydf_InvalidFormat is thrown before anything else is read.
            byte major = buffer.Read<byte>();
            if (major != 225)
            {
                throw new C4Exception(ErrorCode.Ydf_InvalidFormat); 
            }

            byte minor = buffer.Read<byte>();
            if (minor != 2)
            {
                throw new C4Exception(ErrorCode.Ydf_InvalidFormat);
            }

            structure.sin = buffer.Read<ushort>();
            if(structure.sin == 0)
            {
                throw new C4Exception(ErrorCode.Ydf_InvalidFormat);
            }
            
            structure.totalSampleSize = buffer.Read<ushort>();
            structure.parentSin = buffer.Read<ushort>();

            // Bit 128 marks a subsample role and bit 64 an external one. With a nonzero parent,
            // flags 0xC2 gives ExternalSubSampleAfterMaster with extraDataOrder 2, flags 0x01
            // gives BurstBeforeMaster, and flags 0x02 gives BurstAfterMaster with extraDataOrder
            // 2. With parent 0 and bit 128 clear, role keeps its default value.
            byte flags = buffer.Read<byte>();
            if (structure.parentSin != 0)
            {
                // sub structure

                if ((flags & 128) != 0)
                {
                    if ((flags & 64) != 0)
                    {
                        structure.role = YdfStructureRole.ExternalSubSampleAfterMaster;
                    }
                    else
                    {
                        structure.role = YdfStructureRole.SubSample;
                    }
                }
                else
                {
                    if (flags == 1)
                    {
                        structure.role = YdfStructureRole.BurstBeforeMaster;
                    }
                    else
                    {
                        structure.role = YdfStructureRole.BurstAfterMaster;
                    }
                }
            }
            else if ((flags & 128) != 0)
            {
                if ((flags & 64) != 0)
                {
                    structure.role = YdfStructureRole.ExternalSubSampleAfterMaster;
                }
                else
                {
                    structure.role = YdfStructureRole.SubSample;
                }
            }

            // Only the low six bits remain as extraDataOrder, so 0xC2 stores 2.
            flags = (byte)(flags & ~(128 | 64));
            structure.extraDataOrder = flags;

                
            structure.name = buffer.ReadFixedString(20);
            structure.type = buffer.ReadFixedString(20);

            // The field count is followed by the structure's own sample size, then one record per
            // field.
            int fieldCt = buffer.Read<ushort>();
            structure.sampleSize = buffer.Read<ushort>();

            structure.fields = new YdfFieldInfo[fieldCt];
            for(int i=0;i<fieldCt;i++)
            {
                YdfFieldInfo info = YdfFieldInfo.ReadFromBuffer(buffer);
                structure.fields[i] = info;
            }

            // Field offsets start at 0 here; a master built by OrganizeDataStructures later moves
            // its subsamples' fields behind its own.
            structure.SetOffsetFromMaster(0);
            // A zero header total falls back to the own size for every role except SubSample.
            if (structure.totalSampleSize == 0 && structure.role != YdfStructureRole.SubSample)
            {
                structure.totalSampleSize = structure.sampleSize;
            }
            return structure;
        }

        /// <summary>
        /// Writes the same layout that ReadFromBuffer expects. The role bits are set here for
        /// subsample roles, and a burst before the master is the flag value 1; for other roles the
        /// flag byte is just extraDataOrder.
        /// </summary>
        public void WriteToBuffer(BinaryStreamBuffer buffer)
        {
            // Writes the fields in the order ReadFromBuffer reads them.
            int fieldCt = fields.Length;

            buffer.Write<byte>(225);
            buffer.Write<byte>(2);
            buffer.Write<ushort>(sin);
            buffer.Write<ushort>(totalSampleSize);
            buffer.Write<ushort>(parentSin);

            // For BurstBeforeMaster the flag byte is replaced by 1. SubSample adds bit 128, and
            // both external roles add 128 and 64, which ReadFromBuffer reads back as
            // ExternalSubSampleAfterMaster.
            byte flags = extraDataOrder;
            if(role == YdfStructureRole.BurstBeforeMaster)
            {
                flags = 1;
            }
            if(role == YdfStructureRole.SubSample)
            {
                flags |= 128;
            }
           
            if(role == YdfStructureRole.ExternalSubSampleAfterMaster || role == YdfStructureRole.ExternalSubSampleBeforeMaster)
            {
                flags |= 128 | 64;
            }

            buffer.Write<byte>(flags);
            
            buffer.WriteFixedString(name, 20);
            buffer.WriteFixedString(type, 20);
            buffer.Write<ushort>((ushort) fieldCt);
            buffer.Write<ushort>(sampleSize);

            for(int i=0;i<fieldCt;i++)
            {
                YdfFieldInfo field = fields[i];
                field.WriteToBuffer(buffer);
            }

        }

        /// <summary>
        /// Reserved for internal use
        /// </summary>
        public static YdfSampleStructure[] OrganizeDataStructures(YdfSampleStructure[] rawStructures)
        {
            // The first pass counts masters so the result array can be sized exactly.
            int ctMasters = 0;
            int len = rawStructures.Length;
            for(int i=0;i<len;i++)
            {
                YdfSampleStructure struct1 = rawStructures[i];
                if(struct1.IsMaster)
                {
                    ctMasters++;
                }
            }

            YdfSampleStructure[] organizedStructures = new YdfSampleStructure[ctMasters];

            int isc = 0;
            // The second pass keeps masters in their raw order. For each master it scans the whole
            // list for entries whose ParentSin equals its SIN.
            for (int i = 0; i < len; i++)
            {
                YdfSampleStructure ss = rawStructures[i];
                if (ss.IsMaster)
                {
                    List<YdfSampleStructure> subStructs = new List<YdfSampleStructure>();
                    List<YdfSampleStructure> burstStructs = new List<YdfSampleStructure>();
                    foreach (YdfSampleStructure rss in rawStructures)
                    {
                        // Entries whose ParentSin matches no master are not carried into the
                        // result. Matched subsamples keep their raw order, which decides their bit
                        // offsets.
                        if (rss.ParentSin == ss.Sin)
                        {
                            if (rss.IsSubSample)
                            {
                                subStructs.Add(rss);
                            }
                            else if (rss.IsBurst)
                            {
                                burstStructs.Add(rss);
                            }
                        }
                    }

                    // The internal constructor places the subsamples behind the master and
                    // recomputes the combined size.
                    organizedStructures[isc] = new YdfSampleStructure(ss, subStructs.ToArray(), burstStructs.ToArray());
                    isc++;
                }
            }

            return organizedStructures;
        }


        public YdfDataAccess GetFieldAccess(ItemPath path)
        {
            // An empty unit makes GetFieldAccess use the field's own unit.
            return this.GetFieldAccess(path, "", 0);
        }

        public YdfDataAccess GetFieldAccess(ItemPath path, string unit)
        {
            return this.GetFieldAccess(path, unit, 0);
        }

        public YdfDataAccess GetFieldAccessOrNullAccess(ItemPath path, string unit)
        {
            // Any failure, such as an unknown name or an index out of range, yields an access
            // whose data type is NoData and whose other members are default.
            try
            {
                return this.GetFieldAccess(path, unit, 0);
            }
            catch
            {
                YdfDataAccess dataAccess = new YdfDataAccess();
                dataAccess.directDataAccess.dataType = PeldetroDataType.NoData;
                return dataAccess;
            }
        }

        public YdfDataAccess GetFieldAccessOrNullAccess(ItemPath path)
        {
            try
            {
                return this.GetFieldAccess(path, "", 0);
            }
            catch
            {
                YdfDataAccess dataAccess = new YdfDataAccess();
                dataAccess.directDataAccess.dataType = PeldetroDataType.NoData;
                return dataAccess;
            }
        }
        
        public YdfDataAccess GetFieldAccess(ItemPath path, string unit, int elemIndex)
        {
            YdfDataAccess access = new YdfDataAccess();
            access.directDataAccess = this.GetDirectFieldAccess(path, elemIndex);
            YdfFieldInfo info = access.directDataAccess.fieldInfo;

            // An empty or null unit means the field's own unit is requested.
            if (string.IsNullOrEmpty(unit))
            {
                unit = info.UnitName;
            }
            // The conversion maps the field's unit and multiplier onto the requested unit.
            access.conversion = PeldetroUnit.GetConversion(info.UnitName, info.UnitsMultiplier, unit, 1d);
            return access;

        }

        public YdfDirectDataAccess GetDirectFieldAccess(ItemPath path)
        {
            return this.GetDirectFieldAccess(path, 0);
        }

        public YdfDirectDataAccess GetDirectFieldAccess(ItemPath path, int elemIndex)
        {
            if (path == null)
            {
                throw new ArgumentNullException();
            }

            // The length is read before the path is shortened, so len > 1 means more segments
            // follow the first name.
            int len = path.Length;

            var ds = path[0];

            string fldName = ds.String;
            if(fldName == null)
            {
                throw new C4Exception(ErrorCode.Ydf_ItemNotFound);
            }

            // From here on, path holds only the segments after the first name.
            path = path.SubPath(1);

            // With more segments, a substructure of that name is tried first, then a burst; if
            // neither matches, lookup falls through to this structure's own fields.
            if (len > 1)
            {
                if (this.subStructures != null)
                {
                    var subStruct = this.subStructures.GetByNameOrNull(fldName);
                    if (subStruct != null)
                    {
                        var dataAccess = subStruct.GetDirectFieldAccess(path, elemIndex);
                        // Substructure fields already have master-relative offsets, so the row
                        // stride becomes the full combined master size.
                        dataAccess.sampleSizeBits = this.totalSampleSize * 8;
                        return dataAccess;
                    }
                }

                if (this.burstStructures != null)
                {
                    int burstIndex = this.burstStructures.IndexOfName(fldName);
                    if (burstIndex >= 0)
                    {
                        var dataAccess = burstStructures[burstIndex].GetDirectFieldAccess(path, elemIndex);
                        // burstIndex selects the burst table; the stride stays the burst
                        // structure's own size.
                        dataAccess.burstIndex = burstIndex;
                        return dataAccess;
                    }
                }

            }

            YdfFieldInfo fieldInfo = fields.GetByNameOrNull(fldName);
            if (fieldInfo == null)
            {
                throw new C4Exception(ErrorCode.Ydf_ItemNotFound);
            }

            if (path.Length > 0)
            {
                var ds0 = path[0];
                // After a field name, only an index segment is accepted; it adds to elemIndex.
                if(!ds0.IsIndex)
                    throw new C4Exception(ErrorCode.Ydf_ItemNotFound);

                elemIndex += path[0].Index;
            }

            // For a field with 10 elements, indexes 0 to 9 pass and 10 throws Ydf_ItemNotFound.
            if (elemIndex >= fieldInfo.ElementCount)
            {
                throw new C4Exception(ErrorCode.Ydf_ItemNotFound);
            }

            YdfDirectDataAccess dataAccess2 = new YdfDirectDataAccess();
            dataAccess2.burstIndex = -1;
            dataAccess2.dataType = fieldInfo.DataType;
            // Example: offset 32, 16-bit elements, index 3 gives start bit 32 + 48 = 80 and seven
            // remaining elements.
            dataAccess2.startBitIn = fieldInfo.OffsetInBitsFromMasterSample + (elemIndex * fieldInfo.BitCount);
            dataAccess2.elemSizeBits = fieldInfo.BitCount;
            dataAccess2.elemCount = fieldInfo.ElementCount - elemIndex;
            dataAccess2.sampleSizeBits = this.totalSampleSize * 8;
            dataAccess2.fieldInfo = fieldInfo;

            // Only the data types listed here are read as signed values.
            dataAccess2.isSigned = dataAccess2.dataType == PeldetroDataType.NumericTypes_Start ||
                                  dataAccess2.dataType == PeldetroDataType.Short ||
                                  dataAccess2.dataType == PeldetroDataType.Long ||
                                  dataAccess2.dataType == PeldetroDataType.Int64 ||
                                  dataAccess2.dataType == PeldetroDataType.Time64;
            
            return dataAccess2;
        }

        /// <summary>
        /// Offsets accumulate BitCount × ElementCount per field. Starting at 0, a 16-bit scalar
        /// gets 0 and a following four-element 8-bit field gets 16, leaving the next offset at 48.
        /// </summary>
        internal void SetOffsetFromMaster(int offsetInBits)
        {
            this.offsetFromMasterInBits = offsetInBits;
            int fieldCt = fields.Length;
            for (int fieldIndex = 0; fieldIndex < fieldCt; fieldIndex++)
            {
                YdfFieldInfo field = fields[fieldIndex];
                field.OffsetInBitsFromMasterSample = offsetInBits;
                offsetInBits += (int)(field.BitCount * field.ElementCount);
            }
        }

    }

    /// <summary>
    /// Pairs where a value sits in a sample with how to convert it into the requested unit.
    /// </summary>
    public struct YdfDataAccess
    {
        internal YdfDirectDataAccess directDataAccess;

        internal PeldetroUnitConversion conversion;

        public YdfDirectDataAccess DirectDataAccess { get { return directDataAccess; } }

        public PeldetroUnitConversion Conversion { get { return conversion; } }

    }

}
