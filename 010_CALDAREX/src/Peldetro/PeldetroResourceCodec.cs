using CALDAREX.Collections;

namespace CALDAREX.Peldetro
{
    /// <summary>
    /// Version 1.0 PELDETRO definition resources: a 16-bit structure count, the structure
    /// definitions as PeldetroHelp writes them, then the names area their 16-bit name offsets
    /// point into.
    /// </summary>
    public static class PeldetroResourceCodec
    {
        public static ByteArrayView Encode(PeldetroStructureList structList)
        {
            int infoSize = sizeof(ushort);
            int namesSize = 0;
            foreach (PeldetroValue value in structList)
                PeldetroHelp.CalculatePeldetroInfoSize(value.Type, ref infoSize, ref namesSize);

            ByteArrayView data = new ByteArrayView(infoSize + namesSize);
            PeldetroBuffer buffer = new PeldetroBuffer(data, infoSize);
            buffer.Write((ushort)structList.Count);
            foreach (PeldetroValue value in structList)
                PeldetroHelp.SaveTypeDef(value.Type, buffer);
            return data;
        }

        public static PeldetroTypeSet Decode(ByteArrayView data)
        {
            PeldetroBuffer buffer = new PeldetroBuffer(data);
            int count = buffer.Read<ushort>();
            PeldetroTypeSet set = new PeldetroTypeSet();
            for (int i = 0; i < count; i++)
                set.Add((PeldetroStructureType)PeldetroHelp.ReadTypeDef(buffer));
            return set;
        }
    }
}
