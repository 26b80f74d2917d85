using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using CALDAREX.Collections;
using CALDAREX.Peldetro;
using CALDAREX.Ydf.DLeb;

namespace CALDAREX.Ydf
{
   /// <summary>
   /// Describes one sample layout: its own fields, plus, for a master, the sub-sample structures
   /// packed after it and the burst structures recorded alongside it.
   /// </summary>
   public class YdfSampleStructure : NamedObject, IYdfObject
   {
      #region Creators
      /// <summary>
      /// Only used by ReadFromBuffer, which fills every member from the stream.
      /// </summary>
      private YdfSampleStructure() : base("")
      {
      }

      /// <summary>
      /// Builds a master from a raw structure read from file; the fields array is shared with main,
      /// so the offsets set below also change main's fields.
      /// </summary>
      internal YdfSampleStructure(YdfSampleStructure main, YdfSampleStructure[] subStructures, YdfSampleStructure[] burstStructures) : base(main.name)
      {
         sin = main.sin;
         parentSin = 0;
         role = YdfStructureRole.Master;
         extraDataOrder = 0;
         type = main.type;
         fields = main.fields;
         this.subStructures = subStructures;
         this.burstStructures = burstStructures;
         // The master's own fields start at bit 0; each sub-sample is laid out after the bytes
         // counted so far, e.g. a 12-byte master and a 4-byte sub give the sub an offset of 96
         // bits and a total of 16.
         totalSampleSize = sampleSize = (ushort)fields.SampleSizeInBytes();
         SetOffsetFromMaster(0);
         if (subStructures != null) {
            foreach (YdfSampleStructure s in subStructures){
               // Must run before totalSampleSize grows by this sub-sample, so the offset points at
               // the end of the previous part.
               s.SetOffsetFromMaster(totalSampleSize * 8);
               s.role = YdfStructureRole.SubSample;
               s.parentSin = main.sin;
               s.extraDataOrder = 0;
               totalSampleSize += (ushort)s.fields.SampleSizeInBytes();
            }
         }
         if (burstStructures != null) {
            foreach (YdfSampleStructure s in burstStructures) {
               // Bursts are not packed into the master sample, so they get no offset and add
               // nothing to totalSampleSize.
               s.role = YdfStructureRole.BurstAfterMaster;
               s.parentSin = main.sin;
               s.extraDataOrder = 0;
            }
         }
         // Runs last because the descriptor reads totalSampleSize and the sub-sample fields set
         // above.
         BuildDlebDescriptor();
      }

      public YdfSampleStructure(string name, string type, ushort sin, YdfFieldInfo[] fields, YdfSampleStructure[] subStructures = null, YdfSampleStructure[] burstStructures = null) : base(name)
      {
         this.sin = sin;
         this.type = type;
         this.fields = fields;
         this.subStructures = subStructures;
         this.burstStructures = burstStructures;

         parentSin = 0;
         role = YdfStructureRole.Master;
         extraDataOrder = 0;
         SetOffsetFromMaster(0);
         // Unlike the internal constructor, sub-sample roles are not set here; SetOffsetFromMaster
         // makes a sub a SubSample only when its offset is non-zero.
         totalSampleSize = sampleSize = (ushort)fields.SampleSizeInBytes();
         if (subStructures != null) {
            foreach (YdfSampleStructure s in subStructures) {
               s.SetOffsetFromMaster(totalSampleSize * 8);
               s.parentSin = sin;
               s.extraDataOrder = 0;
               totalSampleSize += (ushort)s.fields.SampleSizeInBytes();
            }
         }
         if (burstStructures != null) {
            foreach (YdfSampleStructure s in burstStructures) {
               s.role = YdfStructureRole.BurstAfterMaster;
               s.parentSin = sin;
               s.extraDataOrder = 0;
            }
         }

         // Set NITFS SampleNumber field DLEB width to 0. This disables its use.
         if (fields.Length>0 && string.Compare(fields[0].Name, "SampleNumber") == 0) {
            // Must happen before BuildDlebDescriptor, which reads DlebWidth.
            fields[0].DlebWidth = 0;
         }
         BuildDlebDescriptor();
      }

      internal YdfSampleStructure(string name, string type, ushort sin, YdfFieldInfo[] fields, YdfStructureRole role, byte extraDataOrder, ushort parentSin) : base(name)
      {
         this.sin = sin;
         this.type = type;
         this.fields = fields;
         subStructures = null;
         burstStructures = null;
         this.parentSin = parentSin;
         this.role = role;
         // Every non-master structure must name its parent, since OrganizeDataStructures attaches
         // children by ParentSin.
         if ( role != YdfStructureRole.Master && parentSin == 0) {
            throw new C4Exception(ErrorCode.InvalidParameter);
         }
         this.extraDataOrder = extraDataOrder;
         SetOffsetFromMaster(0);
         totalSampleSize = sampleSize = (ushort)fields.SampleSizeInBytes();
         BuildDlebDescriptor();
      }
      #endregion

      #region Properties
      /// <summary>
      /// Gets the type description of this data structure
      /// </summary>
      public string Type => type;

      public ushort TotalSampleSize => totalSampleSize;

      public ushort ParentSin => parentSin;

      public YdfStructureRole TableRole => role;

      internal byte ExtraDataOrder => extraDataOrder;

      public bool IsSubSample => role == YdfStructureRole.SubSample;

      public bool IsBurst => role == YdfStructureRole.BurstAfterMaster || role == YdfStructureRole.BurstBeforeMaster || role == YdfStructureRole.ExternalSubSampleBeforeMaster || role == YdfStructureRole.ExternalSubSampleAfterMaster;

      public bool IsMaster => role == YdfStructureRole.Master;

      public int OffsetFromMasterInBits => offsetFromMasterInBits;

      public YdfFieldInfo[] Fields => fields;

      public YdfSampleStructure[] SubStructures => subStructures;

      public YdfSampleStructure[] BurstStructures => burstStructures;

      public override string ToString()
      {
         string s = string.Format("SampleInfo({0}) name={1} type={2}", sin, name, type);
         if (fields != null) {
            s += " fields=" + fields.Length + " size=" + sampleSize;
         }
         if (totalSampleSize != sampleSize) {
            s += " total=" + totalSampleSize;
         }
         if (subStructures != null) {
            s += " children=" + subStructures.Length;
         }
         if (burstStructures != null) {
            s += " bursts=" + burstStructures.Length;
         }
         return s;
      }

      public string FullString
      {
         get {
            StringBuilder sb = new StringBuilder();
            PrintToString(sb, 0);
            sb.AppendLine();
            return sb.ToString();
         }
      }

      private void PrintIndent(StringBuilder sb, int level)
      {
         for (int i = 0; i < level; ++i) {
            sb.Append("   ");
         }
      }


      private void PrintToString(StringBuilder sb, int level)
      {
         PrintIndent(sb, level);
         sb.Append(name);
         if (IsBurst) {
            sb.Append("(burst)");
         }
         if (IsSubSample) {
            sb.Append("(sub)");
         }
         sb.AppendFormat(":  sin={0} type={1} ", sin, type);
         if (!IsSubSample) {
            sb.AppendFormat("size={0} ", totalSampleSize);
         }

         foreach (YdfFieldInfo field in fields) {
            sb.AppendLine();
            PrintIndent(sb, level + 1);
            sb.Append(field.ToString());
         }
         if (subStructures != null) {
            foreach (YdfSampleStructure ss in subStructures) {
               sb.AppendLine();
               ss.PrintToString(sb, level + 1);
            }
         }
         if (burstStructures != null) {
            foreach (YdfSampleStructure ss in burstStructures) {
               sb.AppendLine();
               ss.PrintToString(sb, level + 1);
            }
         }

      }
      #endregion

      #region I/O
      public int GetYdfPacketSize()
      {
         // Fixed header of 53 bytes plus 44 bytes per field, matching what WriteToBuffer emits.
         return YdfConstants.Ydf_SampleStructure_Size + YdfConstants.Ydf_FieldInfo_Size * fields.Length;
      }

      public static YdfSampleStructure ReadFromBuffer(ByteArrayView buffer)
      {
         return ReadFromBuffer(new BinaryStreamBuffer(buffer));
      }


      public static YdfSampleStructure ReadFromBuffer(BinaryStreamBuffer buffer)
      {
         YdfSampleStructure ss = new YdfSampleStructure();

         byte id = buffer.Read<byte>();
         if (id != YdfConstants.SifMarker) {
            throw new C4Exception(ErrorCode.Ydf_InvalidFormat);
         }

         byte ver = buffer.Read<byte>();
         // Versions 2 to 6 can be read, but WriteToBuffer writes only 2 and 6.
         if (ver < 2 || ver>6) {
            throw new C4Exception(ErrorCode.Ydf_UnsupportedVersion);
         }

         ss.sin = buffer.Read<ushort>();
         if (ss.sin == YdfConstants.InvalidSin) {
            throw new C4Exception(ErrorCode.Ydf_InvalidFormat);
         }
         ss.totalSampleSize = buffer.Read<ushort>();         
         ss.parentSin = buffer.Read<ushort>();
         byte flags = buffer.Read<byte>();
         // Bit 0x80 marks a sub-sample and 0x40 with it an external one; without 0x80 a child with
         // a parent is a burst, and a flags value of exactly 0x01 means before the master.
         if (ss.parentSin != 0) {
            if ((flags & YdfConstants.Ydf_SubSampleFlag) != 0) {
               if ((flags & YdfConstants.Ydf_ExternalSubSampleFlag) != 0) {
                  ss.role = YdfStructureRole.ExternalSubSampleAfterMaster;
               }
               else {
                  ss.role = YdfStructureRole.SubSample;
               }
            }
            else if (flags == 0x01) {
               ss.role = YdfStructureRole.BurstBeforeMaster;
            }
            else {
               ss.role = YdfStructureRole.BurstAfterMaster;
            }
         }
         else if ((flags & YdfConstants.Ydf_SubSampleFlag) != 0) {
            if ((flags & YdfConstants.Ydf_ExternalSubSampleFlag) != 0) {
               ss.role = YdfStructureRole.ExternalSubSampleAfterMaster;
            }
            else {
               ss.role = YdfStructureRole.SubSample;
            }
         }
         // The remaining low bits hold the extra data order; the role bits are stripped so they
         // are not written back twice.
         flags &= unchecked((byte)~0xc0);
         ss.extraDataOrder = flags;
         ss.name = buffer.ReadFixedString(20);
         ss.type = buffer.ReadFixedString(20);
         int fieldCount = buffer.Read<ushort>();
         ss.sampleSize = buffer.Read<ushort>();
         ss.fields = new YdfFieldInfo[fieldCount];
         for (int scount = 0; scount < fieldCount; ++scount) {
            YdfFieldInfo fi = YdfFieldInfo.ReadFromBuffer(buffer, ver);
            ss.fields[scount] = fi;
         }

         ss.SetOffsetFromMaster(0);

         // A zero total is taken to mean the structure has no children, so its own size is used;
         // sub-samples keep zero.
         if (ss.totalSampleSize == 0 && ss.role != YdfStructureRole.SubSample) {
            ss.totalSampleSize = ss.sampleSize;
         }
         ss.BuildDlebDescriptor();

         return ss;
      }

      public void WriteToBuffer(BinaryStreamBuffer buffer, byte ydfVersion = 2)
      {
         switch (ydfVersion) {
            case 2:
            case 6:
               int fieldCount = fields.Length;
               buffer.Write<byte>(YdfConstants.SifMarker);
               buffer.Write<byte>(ydfVersion);
               buffer.Write<ushort>(sin);
               buffer.Write<ushort>(totalSampleSize);
               buffer.Write<ushort>(parentSin);
               // SubSample and the external sub-sample roles set bits; a burst before the master is
               // the flag value 0x01 that ReadFromBuffer reads as BurstBeforeMaster. The format has
               // one encoding for external sub-samples, read back as after the master.
               byte flags = extraDataOrder;
               if (role == YdfStructureRole.BurstBeforeMaster) {
                  flags = 0x01;
               }
               if (role == YdfStructureRole.SubSample) {
                  flags |= (byte)YdfConstants.Ydf_SubSampleFlag;
               }
               if (role == YdfStructureRole.ExternalSubSampleAfterMaster || role == YdfStructureRole.ExternalSubSampleBeforeMaster) {
                  flags |= (byte)(YdfConstants.Ydf_SubSampleFlag | YdfConstants.Ydf_ExternalSubSampleFlag);
               }
               buffer.Write<byte>(flags);
               buffer.WriteFixedString(name, 20);
               buffer.WriteFixedString(type, 20);
               buffer.Write<ushort>((ushort)fieldCount);
               buffer.Write<ushort>(sampleSize);

               for (int scount = 0; scount < fieldCount; ++scount) {
                  YdfFieldInfo fi = fields[scount];
                  fi.WriteToBuffer(buffer, ydfVersion);
               }
               break;
            default:
               throw new C4Exception(ErrorCode.Ydf_UnsupportedVersion);
         }
      }
      #endregion

      #region Data structure hierarchy

      /// <summary>
      /// Returns one merged structure per master, in input order; children whose ParentSin matches
      /// no master are dropped, and a child is attached only to the master with its parent sin.
      /// </summary>
      public static YdfSampleStructure[] OrganizeDataStructures(YdfSampleStructure[] rawStructures)
      {
         int dataTypeCount = 0;
         int rawCount = rawStructures.Length;
         for (int i = 0; i < rawCount; ++i) {
            YdfSampleStructure dt = rawStructures[i];
            if (dt.IsMaster) {
               ++dataTypeCount;
            }
         }

         YdfSampleStructure[] rootDataTypes = new YdfSampleStructure[dataTypeCount];

         int dataTypeIndex = 0;
         for (int i = 0; i < rawCount; ++i) {
            YdfSampleStructure dt = rawStructures[i];
            if (dt.IsMaster) {
               List<YdfSampleStructure> subdts = new List<YdfSampleStructure>();
               List<YdfSampleStructure> burstdts = new List<YdfSampleStructure>();
               foreach (YdfSampleStructure sdt in rawStructures) {
                  if (sdt.ParentSin == dt.Sin) {
                     if (sdt.IsSubSample) {
                        sdt.extraDataOrder = 0;
                        subdts.Add(sdt);
                     }
                     else if (sdt.IsBurst) {
                        sdt.extraDataOrder = 0;
                        burstdts.Add(sdt);
                     }
                  }
               }
               // Building the master sets offsets and roles on the shared child objects, so the
               // raw structures change too.
               rootDataTypes[dataTypeIndex] = new YdfSampleStructure(dt, subdts.ToArray(), burstdts.ToArray());
               ++dataTypeIndex;
            }
         }

         return rootDataTypes;
      }
      #endregion

      #region Field Access

      /// <summary>
      /// Any lookup or unit conversion failure yields a NoData accessor with a 1:1 pass-through
      /// conversion instead of an exception.
      /// </summary>
      public YdfDataAccess GetFieldAccessOrNullAccess(ItemPath path, string unit = "", int elemIndex = 0)
      {
         try {
            return GetFieldAccess(path, unit, elemIndex);
         }
         catch {
            YdfDataAccess noDataAccess = default(YdfDataAccess);
            noDataAccess.directDataAccess.dataType = PeldetroDataType.NoData;
            noDataAccess.directDataAccess.elemCount = 1;
            noDataAccess.directDataAccess.readFunctionTable = YdfDataAccessFunctions.ReadFunctionTableOrNull(PeldetroDataType.NoData);
            noDataAccess.conversion.passThru = true;
            noDataAccess.conversion.intMul = 1;
            noDataAccess.conversion.mul = 1.0;
            return noDataAccess;
         }
      }

      public YdfDataAccess GetFieldAccess(ItemPath path, string unit = "", int elemIndex = 0)
      {
         YdfDataAccess fa = default(YdfDataAccess);
         fa.directDataAccess = GetDirectFieldAccess(path, elemIndex);
         YdfFieldInfo fi = fa.directDataAccess.fieldInfo;

         if (string.IsNullOrEmpty(unit)) {
            unit = fi.UnitName;
         }
         // An empty unit keeps the field's own unit, so the conversion only applies the field's
         // units multiplier.
         fa.conversion = PeldetroUnit.GetConversion(fi.UnitName, fi.UnitsMultiplier, unit, 1.0);
         return fa;
      }

      /// <summary>
      /// Parses and traverses an ItemPath to find the referenced field.
      /// Throws an exception if the specified path does not exist.
      /// </summary>
      public YdfFieldInfo GetField(ItemPath path)
      {
         if (path == null) {
            throw new ArgumentNullException();
         }

         int pathLength = path.Length;
         // first element can refer to this structure name
         string pathItemName = path[0].String;
         if (pathItemName == null) {
            throw new C4Exception(ErrorCode.Ydf_ItemNotFound, path.ToString());
         }
         // The structure's own name is skipped only when more follows, so a field with the same
         // name as the structure is still found.
         if (pathLength>1 /* must be more than 1, not just root node */
            && string.Compare(pathItemName, name, StringComparison.OrdinalIgnoreCase) == 0) {
            path = path.SubPath(1);
            pathItemName = path[0].String;
         }

         if (pathItemName == null) {
            throw new C4Exception(ErrorCode.Ydf_ItemNotFound, path.ToString());
         }
         // From here path holds what follows the current item: a child field path or an element
         // index.
         path = path.SubPath(1);

         // a non-string path element denotes an index into a field element 
         // and must not appear here
         if (pathLength > 1) {
            // check sub samples
            if (subStructures!=null) {
               var subSs = subStructures.GetByNameOrNull<YdfSampleStructure>(pathItemName);
               if (subSs != null) {
                  return subSs.GetField(path);
               }
            }
            // check burst samples
            if (burstStructures != null) {
               int burstIndex = burstStructures.IndexOfName(pathItemName);
               if (burstIndex >= 0) {
                  return burstStructures[burstIndex].GetField(path);
               }
            }         
         }

         YdfFieldInfo fi = fields.GetByNameOrNull<YdfFieldInfo>(pathItemName);
         if (fi == null) {
            throw new C4Exception(ErrorCode.Ydf_ItemNotFound, path.ToString());
         }
         return fi;
      }

      /// <summary>
      /// Parses and traverses an ItemPath to find the referenced field.
      /// Throws an exception if the specified path does not exist.
      /// </summary>
      public YdfDirectDataAccess GetDirectFieldAccess(ItemPath path, int elemIndex = 0)
      {
         if (path == null) {
            throw new ArgumentNullException();
         }

         int pathLength = path.Length;
         // first element can refer to this structure name
         ItemPath.PathElement currentItem = path[0];
         string pathItemName = currentItem.String;

         if (pathItemName == null) {
            throw new C4Exception(ErrorCode.Ydf_ItemNotFound, path.ToString());
         }
         if (pathLength>1 /* must be more than 1, not just root node */
            && string.Compare(pathItemName, name, StringComparison.OrdinalIgnoreCase) == 0) {
            path = path.SubPath(1);
            currentItem = path[0];
            pathItemName = currentItem.String;
         }

         if (pathItemName == null) {
            throw new C4Exception(ErrorCode.Ydf_ItemNotFound, path.ToString());
         }
         path = path.SubPath(1);

         // a non-string path element denotes an index into a field element 
         // and must not appear here
         if (pathLength > 1) {
            // check sub samples
            if (subStructures != null) {
               var subSs = subStructures.GetByNameOrNull<YdfSampleStructure>(pathItemName);
               if (subSs != null) {
                  YdfDirectDataAccess da = subSs.GetDirectFieldAccess(path, elemIndex);
                  // Sub-sample fields live inside the master sample, so the stride is the master's
                  // total size, not the sub's.
                  da.sampleSizeBytes = totalSampleSize;
                  return da;
               }
            }
            // check burst samples
            if (burstStructures != null) {
               int burstIndex = burstStructures.IndexOfName(pathItemName);
               if (burstIndex >= 0) {
                  YdfDirectDataAccess da = burstStructures[burstIndex].GetDirectFieldAccess(path, elemIndex);
                  // A burst accessor is marked with its burst index; its own sample size is kept
                  // because bursts are stored separately.
                  da.burstIndex = (sbyte)burstIndex;
                  return da;
               }
            }
         }

         // found the field in this structure
         YdfFieldInfo fieldInfo = fields.GetByNameOrNull<YdfFieldInfo>(pathItemName);
         if (fieldInfo == null) {
            throw new C4Exception(ErrorCode.Ydf_ItemNotFound, path.ToString());
         }
         // check for element index in path
         if (path.Length > 0) {
            currentItem = path[0];
            if (!currentItem.IsIndex) {
               throw new C4Exception(ErrorCode.Ydf_ItemNotFound, path.ToString());
            }
            // elemIndex may be given externally even when path does not specify it
            // in such cases externally given elementIndex is added to specified path element index
            elemIndex += currentItem.Index; // may extend beyond the field end, so bound check after this
         }
         // check for index out of bounds
         if (elemIndex >= fieldInfo.ElementCount) {
            throw new C4Exception(ErrorCode.Ydf_ItemNotFound, path.ToString());
         }
         YdfDirectDataAccess fa = default(YdfDirectDataAccess);
         fa.burstIndex = -1;
         fa.dataType = fieldInfo.DataType;
         // Start bit is the field's offset plus whole elements skipped, e.g. offset 64 with 16-bit
         // elements and index 2 gives bit 96.
         fa.startBitIn = (ushort)(fieldInfo.OffsetInBitsFromMasterSample + elemIndex * fieldInfo.BitCount);
         fa.elemCount = (byte)(fieldInfo.ElementCount - elemIndex);
         fa.sampleSizeBytes = totalSampleSize;
         fa.fieldInfo = fieldInfo;
         // Read and write tables are set only for byte-aligned elements; other bit widths leave
         // them null.
         if (fieldInfo.BitCount % 8 == 0) {
            fa.readFunctionTable = YdfDataAccessFunctions.ReadFunctionTableOrNull(fieldInfo.DataType);
            fa.writeFunctionTable = YdfDataAccessFunctions.WriteFunctionTableOrNull(fieldInfo.DataType);
         }
         // generate bad data value
         ulong badValue = 0UL;
         // The bad value repeats BadDataByte once per element byte, e.g. 0xFF over 2 bytes gives
         // 0xFFFF.
         for (int i = 0; i < fieldInfo.ElementSize; ++i) {
            badValue <<= 8;
            badValue |= (ulong)fieldInfo.BadDataByte;
         }
         fa.badVal64 = badValue;
         return fa;

      }
      #endregion

      #region Internals

      public ushort Sin => sin;

      internal void SetOffsetFromMaster(int offsetInBits)
      {
         offsetFromMasterInBits = offsetInBits;

         int fCount = fields.Length;

         for (int c = 0; c < fCount; ++c) {
            YdfFieldInfo fi = fields[c];
            fi.OffsetInBitsFromMasterSample = offsetInBits;
            fi.ParentStructure = this;
            offsetInBits += fi.BitCount * fi.ElementCount;
         }

         // Any structure placed after the master start becomes a sub-sample, whatever role it had.
         if (offsetFromMasterInBits != 0) {
            role = YdfStructureRole.SubSample;
         }

      }

      public override bool Equals(object obj)
      {
         if (obj == null) {
            return false;
         }
         var other = obj as YdfSampleStructure;
         if (other == null) {
            return false;
         }
         return Equals(other);
      }

      /// <summary>
      /// Equals compares content but the hash comes from the base, so equal structures may hash
      /// differently.
      /// </summary>
      public override int GetHashCode()
      {
         return base.GetHashCode();
      }

      /// <summary>
      /// Like Equals but ignores name, type, sins, offset and extra data order, so only the data
      /// shape is compared.
      /// </summary>
      public bool EqualsStructureLayout(YdfSampleStructure other)
      {
         if (other == null) {
            return false;
         }
         // check bulk data
         if (role != other.role || totalSampleSize != other.totalSampleSize || sampleSize != other.sampleSize) {
            return false;
         }
         // check fields
         if (fields.Length != other.fields.Length)
            return false;
         for (int i = 0; i < fields.Length; ++i) {
            if (!fields[i].Equals(other.fields[i])) {
               return false;
            }
         }
         int sslen = subStructures == null ? 0 : subStructures.Length;
         int osslen = other.subStructures == null ? 0 : other.subStructures.Length;
         if (sslen != osslen) {
            return false;
         }
         for (int i = 0; i < sslen; ++i) {
            if (!subStructures[i].EqualsStructureLayout(other.subStructures[i])) {
               return false;
            }
         }
         int bslen = burstStructures == null ? 0 : burstStructures.Length;
         int obslen = other.burstStructures == null ? 0 : other.burstStructures.Length;
         if (bslen != obslen) {
            return false;
         }
         for (int i = 0; i < bslen; ++i) {
            if (!burstStructures[i].EqualsStructureLayout(other.burstStructures[i])) {
               return false;
            }
         }

         return true;
      }

      public bool Equals(YdfSampleStructure other)
      {
         if (other == null) {
            return false;
         }
         // check bulk data
         if (offsetFromMasterInBits != other.offsetFromMasterInBits ||
            role != other.role ||
            totalSampleSize != other.totalSampleSize ||
            sin != other.sin ||
            parentSin != other.parentSin ||
            extraDataOrder != other.extraDataOrder ||
            type != other.type ||
            sampleSize != other.sampleSize ||
            name != other.name
            ) {
            return false;
         }
         // check fields
         if (fields.Length != other.fields.Length)
            return false;
         for (int i = 0; i < fields.Length; ++i) {
            if (!fields[i].Equals(other.fields[i])) {
               return false;
            }
         }
         int sslen = subStructures == null ? 0 : subStructures.Length;
         int osslen = other.subStructures == null ? 0 : other.subStructures.Length;
         if (sslen != osslen) {
            return false;
         }
         for (int i = 0; i < sslen; ++i) {
            if (!subStructures[i].Equals(other.subStructures[i])) {
               return false;
            }
         }
         int bslen = burstStructures == null ? 0 : burstStructures.Length;
         int obslen = other.burstStructures == null ? 0 : other.burstStructures.Length;
         if (bslen != obslen) {
            return false;
         }
         for (int i = 0; i < bslen; ++i) {
            if (!burstStructures[i].Equals(other.burstStructures[i])) {
               return false;
            }
         }
         return true;
      }

      private void GetDlebDescriptorFields(List<DLebFieldDescriptor> dlebFields)
      {
         int fieldCount = fields.Length;
         for (int fc = 0; fc < fieldCount; ++fc) {
            YdfFieldInfo f = fields[fc];
            int elems = f.ElementCount;
            int fldBytes = f.ElementSize;
            int width = f.DlebWidth;
            // A fixed string is split into single bytes so the chunking below treats each
            // character as an element.
            if (f.DataType == PeldetroDataType.FixedString) {
               elems *= fldBytes;
               fldBytes = 1;
            }
            else if (!f.DataType.IsInteger()) {
               // Non-integer fields get a zero width so they are not LEB-encoded.
               width = 0;
            }
            // Elements are emitted in chunks of at most 8, e.g. 20 elements become 8, 8 and 4;
            // zero-size elements emit nothing.
            while (elems > 0 && fldBytes != 0) {
               int c = elems;

               if (c > 8) {
                  c = 8;
               }

               DLebFieldDescriptor fd = new DLebFieldDescriptor() {
                  ElementCount = c,
                  FieldWidthInBytes = fldBytes,
                  LebWidth = width
               };
               elems -= c;
               dlebFields.Add(fd);
            }
         }
         // Sub-sample fields follow the master's, matching their packed order; bursts get their
         // own descriptors.
         if (subStructures != null) {
            int sc = subStructures.Length;
            for (int sci = 0; sci < sc; ++sci) {
               YdfSampleStructure ss = subStructures[sci];
               ss.GetDlebDescriptorFields(dlebFields);
            }
         }
      }

      DLebDescriptor dlebDescriptor;
      private void BuildDlebDescriptor()
      {
         List<DLebFieldDescriptor> fields = new List<DLebFieldDescriptor>();
         GetDlebDescriptorFields(fields);

         dlebDescriptor = new DLebDescriptor(Sin, TotalSampleSize, fields.ToArray());
      }
      internal DLebDescriptor DLebDescriptor => dlebDescriptor;

      public YdfFieldInfo[] GetAllFields(bool includeBurstFields = true)
      {
         List<YdfFieldInfo> fiList = new List<YdfFieldInfo>();
         fiList.AddRange(fields);
         if (subStructures!=null){
            foreach (YdfSampleStructure ssInfo in subStructures) {
               fiList.AddRange(ssInfo.fields);
            }
         }
         if (burstStructures != null&& includeBurstFields) {
            foreach (YdfSampleStructure burstInfo in burstStructures) {
               fiList.AddRange(burstInfo.fields);
            }
         }
         return fiList.ToArray();
      }
      #endregion

      #region State

      private int offsetFromMasterInBits;

      private YdfStructureRole role;
      private ushort totalSampleSize;

      internal ushort sin;
      private ushort parentSin;
      private byte extraDataOrder;
      private string type;

      private ushort sampleSize;
      private YdfFieldInfo[] fields;
      private YdfSampleStructure[] subStructures;
      private YdfSampleStructure[] burstStructures;


      #endregion
   }
}
