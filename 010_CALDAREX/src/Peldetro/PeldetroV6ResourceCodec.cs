using System;
using System.Collections.Generic;
using CALDAREX.Collections;

namespace CALDAREX.Peldetro
{
    /// <summary>
    /// Class for encoding and decoding PELDETRO definitions.
    /// </summary>
    /// <remarks><p>
    /// This class supports both version 1.0 and 2.0 of PELDETRO definition
    /// resources. This codec always generates version 2.0, no matter the
    /// source format. The version 1.0 codec is implemented by PeldetroResourceCodec.
    /// The method Decode() will call the version 1.0
    /// decoder if the resource is version 1.0. This allows seamless data exchange
    /// between both versions, at the expense of some extra overhead.
    /// </p><p>
    /// Since this class must keep track of unit names and structure definitions
    /// in a heap, it is also implemented as a class which is
    /// instantiated when the encode and decode functions are called.
    /// </p>
    /// </remarks>
    public class PeldetroV6ResourceCodec
    {
        private BinaryStreamBuffer infoHeap;
        private BinaryStreamBuffer unitHeap;

        private PeldetroTypeSet structs = new PeldetroTypeSet();

        private struct UnitInfo
        {
            internal string name;
            internal float multiplier;
        }

        private List<UnitInfo> unitTable = new List<UnitInfo>();

        /********************************************************/
        // helper
        private string ReadName(BinaryStreamBuffer heap)
        {
            // Names are stored as a one-byte length followed by that many characters.
            byte len = heap.Read<byte>();
            return heap.ReadFixedString(len);
        }

        /********************************************************/
        // helper
        private void WriteName(BinaryStreamBuffer heap, string name)
        {
            int len = name.Length;
            // Names longer than 127 characters are silently truncated, so a round trip can change
            // them.
            if (len > 127)
            {
                len = 127;
                name = name.Substring(0, len);
            }
            heap.Write<byte>((byte)len);
            heap.WriteFixedString(name, len);
        }

        /********************************************************/
        // helper
        private byte WriteUnit(string name, float mul)
        {
            // Identical name and multiplier pairs share one table entry, and its index is what
            // gets written.
            int count = unitTable.Count;
            for (int i = 0; i < count; i++)
            {
                UnitInfo existing = unitTable[i];
                if (existing.name == name && existing.multiplier == mul)
                    return (byte)i;
            }
            WriteName(unitHeap, name);
            unitHeap.Write<float>(mul);

            UnitInfo newUnit = new UnitInfo()
            {
                name = name,
                multiplier = mul
            };
            unitTable.Add(newUnit);

            // The table index must fit in a byte. This check runs after the entry is already
            // written to the heap and added to the table.
            if (count > 0xff)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);

            return ((byte)count);
        }

        /********************************************************/
        // Helper.
        // Ideally, we should keep a heap with units. Since PELDETRO
        // blobs are so small, we choose to deal with the intricacies
        // of simply validating an index against a number.
        private void ReadUnit(byte index, out string name, out float mul)
        {
            // A unit index must refer to an entry already loaded from the unit heap.
            if (index >= unitTable.Count)
                throw new C4Exception(ErrorCode.Peldetro_UnitNotFound);
            name = unitTable[index].name;
            mul = unitTable[index].multiplier;
        }

        /********************************************************/
        // Helper function, specific to V2.
        private void LoadUnits(int unitCount)
        {
            unitTable.Clear();
            while (unitCount > 0)
            {
                string name = ReadName(unitHeap);
                float mul = unitHeap.Read<float>();
                UnitInfo info = new UnitInfo
                {
                    name = name,
                    multiplier = mul
                };
                unitTable.Add(info);
                unitCount--;
            }
        }

        /********************************************************/
        // Helper function, specific to V2.
        private void LoadStructures(int structCount)
        {
            // Structures are loaded in order, so a struct reference can only point to a struct
            // read earlier.
            structs = new PeldetroTypeSet();
            while (structCount > 0)
            {
                PeldetroStructureType type = ReadStructDef();
                structs.Add(type);
                structCount--;
            }
        }

        /********************************************************/
        // Helper function, specific to V2.
        private PeldetroStructureType ReadStructDef()
        {
            PeldetroDataType type = (PeldetroDataType)infoHeap.Read<byte>();
            if (!type.IsStructure())
                throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
            int count = infoHeap.Read<byte>();
            string name = ReadName(infoHeap);

            PeldetroMemberDef[] members = new PeldetroMemberDef[count];
            ushort offset = 0;
            for (int i = 0; i < count; i++)
            {
                string memName = ReadName(infoHeap);
                PeldetroType memType = ReadTypeDef();
                // Member offsets passed here are recomputed by the PeldetroStructureType constructor.
                members[i] = new PeldetroMemberDef(memName, memType, offset);
                offset += memType.DataSize;
            }
            PeldetroStructureType st = new PeldetroStructureType(name, "", members);
            return st;
        }

        /********************************************************/
        // Helper function, specific to V2.
        // Can fail: Peldetro_InvalidResourceBuffer, Peldetro_UnitNotFound
        internal PeldetroType ReadTypeDef()
        {
            PeldetroDataType type = (PeldetroDataType)infoHeap.Read<byte>();
            if (type.IsArray())
            {
                ushort elemCount = infoHeap.Read<ushort>();
                PeldetroType elemType = ReadTypeDef();
                PeldetroType arrayType = new PeldetroArrayType(elemType, elemCount);
                return arrayType;
            }
            // Nested structs are stored as one-byte references into the struct list, not inline.
            if (type == PeldetroDataType.StructureRefV6)
            {
                byte index = infoHeap.Read<byte>();
                if (index >= structs.Count)
                    throw new C4Exception(ErrorCode.Peldetro_InvalidResourceBuffer,
                        "Invalid struct index");
                return structs[index];
            }
            // A full struct definition is only valid at the top level of the heap, read by
            // ReadStructDef.
            if (type.IsStructure())
                throw new C4Exception(ErrorCode.Peldetro_InvalidResourceBuffer,
                    "Unexpected struct def");
            ushort size = PeldetroHelp.DataSize(type);
            string unit = "";
            float mul = 1;
            if (type.IsFixedString())
                size = infoHeap.Read<ushort>();
            if (type.HasUnit() || type.HasUnitMultiplier())
            {
                byte index = infoHeap.Read<byte>();
                ReadUnit(index, out unit, out mul);
            }
            return new PeldetroType(type, unit, mul, size);
        }

        /********************************************************/
        // Helper function, specific to V2.
        // Returns the index of the struct.
        private byte SaveStructDef(PeldetroStructureType structType)
        {
            // see if it already exists
            int count = structs.Count;
            for (int i = 0; i < count; i++)
            {
                PeldetroStructureType type = structs[i];
                // Structs count as the same if they are the same instance or have the same name,
                // so differing definitions that share a name collapse into the first one.
                if (structType == type || type.TypeName == structType.TypeName)
                {
                    return (byte)i;
                }
            }

            // struct does not exist. We must save it. We save it to
            // a local heap, this allows nested structs to come out in the
            // right order. Then we transfer to the main heap.
            BinaryStreamBuffer localHeap = new BinaryStreamBuffer();
            localHeap.Write<byte>((byte)structType.DataType);
            PeldetroMemberDef[] members = structType.Members;
            localHeap.Write<byte>((byte)members.Length);
            WriteName(localHeap, structType.TypeName);
            for(int i=0;i<members.Length;i++)
            {
                PeldetroMemberDef member = members[i];
                WriteName(localHeap, member.Name);
                SaveTypeDef(localHeap, member.MemberType);
            }

            // Everything was OK. Can save the struct index now. We did not
            // do it before, so nested structures will use the correct ref count.
            // We don't really need a heap, since StructIndex are fixed width.
            int structIndex = structs.Count;
            structs.Add(structType);

            // The buffered definition goes to the main heap only after its nested structs, so the
            // decoder meets each referenced struct before it is used.
            infoHeap.Write<ByteArrayView>(localHeap.UsedBuffer);
            if (structIndex > 0xff)
                throw new C4Exception(ErrorCode.Buffer_OutOfBounds);
            
            return (byte)structIndex;
        }

        /********************************************************/
        // Helper function, specific to V2.
        // Takes 'localHeap' in order to support nested structs.
        private void SaveTypeDef(BinaryStreamBuffer localHeap, PeldetroType type)
        {
            PeldetroDataType enc = type.DataType;
            if (enc.IsArray())
            {
                // Arrays are written as the array type byte, a 16-bit element count, then the
                // element type recursively.
                localHeap.Write<byte>((byte)enc);
                PeldetroArrayType arrayType = (PeldetroArrayType)type;
                localHeap.Write<ushort>(arrayType.ElementCount);
                SaveTypeDef(localHeap, arrayType.ElementType);
                return;
            }
            if (enc.IsStructure())
            {
                localHeap.Write<byte>((byte)PeldetroDataType.StructureRefV6);
                PeldetroStructureType stru = (PeldetroStructureType)type;
                byte index = SaveStructDef(stru);
                localHeap.Write<byte>(index);
                return;
            }
            string unit = type.UnitName;
            float mul = type.UnitMultiplier;
            if (unit != null && unit.Length > 0)
            {
                enc |= PeldetroDataType.UnitFlag;
            }
            if (mul != 1.0f)
            {
                enc |= PeldetroDataType.UnitMultiplierFlag;
            }
            // The flags set above are written in the type byte, and the decoder uses them to know
            // whether a unit index follows.
            localHeap.Write<byte>((byte)enc);
            if ((enc & (PeldetroDataType.UnitFlag | PeldetroDataType.UnitMultiplierFlag)) != 0)
            {
                WriteUnit(unit, mul);
            }
            if (enc.IsFixedString())
            {
                localHeap.Write<ushort>(type.DataSize);
                if (enc.HasUnit() || enc.HasUnitMultiplier())
                    localHeap.Write<byte>(WriteUnit(unit, mul));
                return ;
            }
            if (enc.HasUnit() || enc.HasUnitMultiplier())
            {
                // write index of element
                byte index = WriteUnit(unit, mul);
                localHeap.Write<byte>(index);
                return;
            }
        }

        /********************************************************/
        private ByteArrayView ToByteArray()
        {
            int infoSize = infoHeap.CurrentPosition;
            int unitSize = unitHeap.CurrentPosition;
            // The 8-byte header is the "YTSC" signature, a 16-bit total length, a one-byte unit
            // count and a one-byte struct count.
            int len = infoSize + unitSize + 8; // size of header + heaps
            // The total length is stored in 16 bits, so the blob cannot exceed 65535 bytes.
            if (len > 65535)
                throw new C4Exception(ErrorCode.Peldetro_TypesDontFit,
                    "Buffer exceeds 64K");
            ByteArrayView buffer = new ByteArrayView(len);
            buffer.WriteFixedStringAt(0, "YTSC", 4);
            buffer.Write<ushort>(4, (ushort)len);
            buffer.Write<byte>(6, (byte)unitTable.Count);
            buffer.Write<byte>(7, (byte)structs.Count);
            // The unit heap comes before the info heap, so the decoder can load the unit table
            // before it reads any type that refers to a unit.
            buffer.Write(8, unitHeap.UsedBuffer);
            buffer.Write(8 + unitSize, infoHeap.UsedBuffer);
            return buffer;
        }

        /********************************************************/
        private PeldetroTypeSet InternalDecode(ByteArrayView buffer)
        {
            string fp = buffer.ReadFixedStringAt(0, 4);
            if (fp != "YTSC")
                throw new C4Exception(ErrorCode.Peldetro_InvalidResourceBuffer,
                    "Missing YTSC signature.");
            int totSize = buffer.Read<ushort>(4);
            if (totSize != buffer.Length)
                throw new C4Exception(ErrorCode.Peldetro_InvalidResourceBuffer,
                    "Resource buffer size mismatch.");
            // Both counts are single bytes, limiting a blob to 255 units and 255 structs.
            int unitCount = buffer.Read<byte>(6);
            int structCount = buffer.Read<byte>(7);
            unitHeap = new BinaryStreamBuffer(
                buffer[8, totSize - 8]);
            LoadUnits(unitCount);
            // Both heaps share one cursor. Once the units are read, the same stream continues into
            // the struct definitions.
            infoHeap = unitHeap;
            LoadStructures(structCount);
            return structs;
        }

        /********************************************************/
        private ByteArrayView InternalEncode(PeldetroTypeSet typeSet)
        {
            // The state is reset so that struct and unit indexes start at 0 for this blob.
            structs = new PeldetroTypeSet();
            unitTable.Clear();
            infoHeap = new BinaryStreamBuffer();
            unitHeap = new BinaryStreamBuffer();

            int count = typeSet.Count;
            for (int i = 0; i < count; i++)
            {
                // Structs are encoded in set order. Nested structs not in the set are added as
                // they are met.
                SaveStructDef(typeSet[i]);
            }
            return ToByteArray();
        }

        /********************************************************/
        /// <summary>Encodes the PELDETRO definition in V2 format.</summary>
        /// <param name="typeSet">The set of type definitions.</param>
        /// <returns>An array containing the encoded PELDETRO definition.</returns>
        public static ByteArrayView Encode(PeldetroTypeSet typeSet)
        {
            PeldetroV6ResourceCodec codec = new PeldetroV6ResourceCodec();
            return codec.InternalEncode(typeSet);
        }

        /********************************************************/
        /// <summary>Encodes the PELDETRO definition in V2 format.</summary>
        /// <param name="structList">The list of structure values.</param>
        /// <returns>An array containing the encoded PELDETRO definition.</returns>
        public static ByteArrayView Encode(PeldetroStructureList structList)
        {
            PeldetroTypeSet set = new PeldetroTypeSet();
            foreach (PeldetroValue value in structList)
                set.Add((PeldetroStructureType)value.Type);
            return Encode(set);
        }

        /********************************************************/
        /// <summary>Decodes a PELDETRO definition from a byte array buffer.</summary>
        /// <remarks>The caller must inspect the output to locate the location
        /// of the root structure. All the structures are returned in a
        /// convenient format: an array with header. Use the 'this' indexer
        /// to locate a structure by index.</remarks>
        /// <param name="buffer">The byte array buffer.</param>
        /// <returns>The PELDETRO definitions.</returns>
        public static PeldetroTypeSet Decode(ByteArrayView buffer)
        {
            string fp = buffer.ReadFixedStringAt(0, 4);
            // A buffer without the "YTSC" signature goes to the version 1.0 decoder instead of
            // being rejected.
            if (fp != "YTSC")
                return PeldetroResourceCodec.Decode(buffer);
            PeldetroV6ResourceCodec codec = new PeldetroV6ResourceCodec();
            return codec.InternalDecode(buffer);
        }
    }
}
