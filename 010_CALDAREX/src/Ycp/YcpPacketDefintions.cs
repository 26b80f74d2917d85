using CALDAREX.Peldetro;

namespace CALDAREX.Ycp
{
	/// <summary>
	/// Contains information about YCP packets deffinitions
	/// </summary>
	public class YcpPacketDefintions
	{
		static PeldetroTypeSet ycpStructures;
		static PeldetroTypeSet st24Structures;

		static YcpPacketDefintions()
		{
			// Runs once per process; if either resource fails to load, the type initializer throws
			// and the class cannot be used afterwards.
			ycpStructures = PeldetroHelp.LoadPeldetroResource("ycpStructures.bin");
			st24Structures = PeldetroHelp.LoadPeldetroResource("taltevan24_packets.bin");
			// Merges the second set into the first, so lookups search both sets through one
			// collection.
			foreach (var packet in st24Structures)
				ycpStructures.Add(packet);
		}

		/// <summary>
		/// Gets the structure definition for the given packet name and version
		/// </summary>
		public static PeldetroStructureType GetPacketDefinition(string name)
		{
			var nameFound = ycpStructures.FindByNameOrNull(name);

			// Exact names are tried before aliases, so an alias never hides a structure with that
			// exact name.
			if (nameFound == null)	// Name cannot be found. Try alias
				nameFound = ycpStructures.FindByAliasOrNull(name);

			return nameFound;
		}

		/// <summary>
		/// Gets the packet structure collection
		/// </summary>
		public static PeldetroTypeSet PacketStructures => ycpStructures;
	}
}
