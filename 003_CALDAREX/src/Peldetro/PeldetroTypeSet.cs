/*
 * Ordered list of structure type definitions that can be looked up by position, name or alias, and
 * serialized to or rebuilt from one resource byte block. The block begins with a uint total length
 * and a ushort type count. A directory follows, with each type's name and the ushort offset and
 * length of its definition. The definitions come after the directory. WriteToResourceBuffer sizes
 * every type first with PeldetroHelp.CalculatePeldetroInfoSize, allocates the whole block once,
 * and then fills the directory and the definitions side by side.
 */
using System;
using System.Collections.Generic;
using CALDAREX.Collections;

namespace CALDAREX.Peldetro
{
    public class PeldetroTypeSet
    {
        List<PeldetroStructureType> types = new List<PeldetroStructureType>();

        public PeldetroStructureType this[int index]
        {
            get { return types[index]; }
        }

        /// <summary>
        /// Find a type by name (ignore case)
        /// </summary>
        public PeldetroStructureType this[string index]
        {
            // Linear, case-insensitive match on TypeName where the first match wins; a missing
            // name throws C4Exception with Peldetro_DataNotFound rather than returning null.
            get
            {
                int c = types.Count;
                for (int i = 0; i < c; i++)
                {
                    PeldetroStructureType type = types[i];
                    if (string.Compare(type.TypeName, index, true) == 0)
                    {
                        return type;
                    }
                }
                throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
            }
        }

        /// <summary>
        /// Same linear, case-insensitive search as the name indexer, but on AliasName; it also
        /// throws Peldetro_DataNotFound when nothing matches.
        /// </summary>
        public PeldetroStructureType FindByAlias(string index)
        {
            int c = types.Count;
            for (int i = 0; i < c; i++)
            {
                PeldetroStructureType type = types[i];
                if (string.Compare(type.AliasName, index, true) == 0)
                {
                    return type;
                }
            }
            throw new C4Exception(ErrorCode.Peldetro_DataNotFound);;
        }

        public void Add(PeldetroStructureType type)
        {
            types.Add(type);
        }

        public int Count
        {
            get { return types.Count; }
        }

        public byte[] WriteToResourceBuffer()
        {
            int totalDataSize = 0;
            int totalNamesSize = 0;
            int typesCount = types.Count;

            for (int i = 0; i < typesCount; i++)
            {
                PeldetroStructureType type = types[i];
                int typeInfoSize = 0;
                int structInfoSize = 0;

                PeldetroHelp.CalculatePeldetroInfoSize(type, ref typeInfoSize, ref structInfoSize);
                totalDataSize += typeInfoSize + structInfoSize;
                // Directory entry size: the name's character count plus 3 bytes, plus 4 bytes for
                // the offset and length ushorts written after it.
                totalNamesSize += type.TypeName.Length + 3 + 4;
            }

            int totalResourceLength = totalDataSize + totalNamesSize + 2 + 8;

            // Limiting the block to 65535 bytes keeps every offset and length small enough for the
            // ushort directory fields.
            if (totalResourceLength > 65535)
            {
                throw new C4Exception(ErrorCode.Peldetro_TypesDontFit);
            }


            byte[] data = new byte[totalResourceLength];

            // Definitions start right after the directory region. For two types named "A" and
            // "BC", the names size is 8 + 9 = 17, so the first definition sits at offset 27.
            int ptr = totalNamesSize + 2 + 8;
            BinaryStreamBuffer namesbuff = new BinaryStreamBuffer(data.Range(0, ptr));
            namesbuff.Write((uint)totalResourceLength);
            namesbuff.Write((ushort)types.Count);

            for (int i = 0; i < typesCount; i++)
            {
                PeldetroStructureType type = types[i];

                int typeInfoSize = 0;
                int structInfoSize = 0;

                PeldetroHelp.CalculatePeldetroInfoSize(type, ref typeInfoSize, ref structInfoSize);

                // Each type writes into its own slice of the block. PeldetroBuffer receives
                // typeInfoSize so that, after SaveTypeDef, exactly structInfoSize bytes should
                // remain.
                PeldetroBuffer b = new PeldetroBuffer(data.Range(ptr, typeInfoSize + structInfoSize), typeInfoSize); ;

                PeldetroHelp.SaveTypeDef(type, b);

                // If the bytes written differ from the precomputed sizes, the layout is invalid
                // and Peldetro_TypesDontFit is thrown.
                if (b.BytesLeft != structInfoSize)
                {
                    throw new C4Exception(ErrorCode.Peldetro_TypesDontFit);
                }

                namesbuff.Write(type.TypeName);
                // Directory entry for this type: the offset of its definition inside the block,
                // then its length.
                namesbuff.Write((ushort)ptr);
                namesbuff.Write((ushort)(typeInfoSize + structInfoSize));

                ptr += typeInfoSize + structInfoSize;
            }

            if (ptr > totalResourceLength)
            {
                throw new C4Exception(ErrorCode.Peldetro_TypesDontFit);
            }

            return data;
        }

        /// <summary>
        /// Checks that the stored length equals the size of the view. For each directory entry it
        /// then decodes the definition found at the given offset and length. Every definition must
        /// be a structure type, or Peldetro_DataTypeNotSupported is thrown. Types are appended
        /// after any that are already in the set.
        /// </summary>
        public void ReadFromResourceBuffer(ByteArrayView resourceData)
        {
            BinaryStreamBuffer buffer = new BinaryStreamBuffer(resourceData);
            int length = (int)buffer.Read<uint>();
            if (length != buffer.Size)
            {
                throw new C4Exception(ErrorCode.Peldetro_DataSizeMismatch);
            }
            ushort numTypes = buffer.Read<ushort>();

            for(int i=0;i<numTypes;i++)
            {
                string typeName = buffer.Read<string>();
                int ptr = buffer.Read<ushort>();
                int len = buffer.Read<ushort>();

                PeldetroBuffer yes = new PeldetroBuffer(resourceData.Range(ptr,len));

                PeldetroType ty = PeldetroHelp.ReadTypeDef(yes);
                if (!ty.DataType.IsStructure())
                {
                    throw new C4Exception(ErrorCode.Peldetro_DataTypeNotSupported);
                }

                types.Add((PeldetroStructureType)ty);
            }
        }


    }
}
