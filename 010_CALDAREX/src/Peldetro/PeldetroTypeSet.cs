using System;
using System.Collections.Generic;
using CALDAREX.Ydff;

namespace CALDAREX.Peldetro
{
    /// <summary>
    /// Represents a set of PELDETRO structures.
    /// </summary>
    public class PeldetroTypeSet : IEnumerable<PeldetroStructureType>
    {
        /// <summary>
        /// Gets an structure given it index.
        /// </summary>
        public PeldetroStructureType this[int index]
        {
            get
            {
                return types[index];
            }
        }

        /********************************************************/
        /// <summary>
        /// Gets an structure given it name.
        /// </summary>
        /// <exception cref="C4Exception">
        /// The structure was not found: Peldetro_DataNotFound
        /// </exception>
        public PeldetroStructureType this[string index]
        {
            get
            {
                int count = types.Count;
                for (int i = 0; i < count; i++)
                {
                    PeldetroStructureType type = types[i];
                    // Name lookup ignores case and returns the first match, so duplicate names
                    // hide the later entries.
                    if (string.Compare(type.TypeName, index,
                        StringComparison.OrdinalIgnoreCase) == 0)
                        return type;
                }
                throw new C4Exception(ErrorCode.Peldetro_DataNotFound);
            }
        }

        /********************************************************/
        /// <summary>
        /// Finds a structure given its name, returning null if not found.
        /// </summary>
        /// <param name="name">Name of the structure.</param>
        /// <returns>The PeldetroStructureType or null.</returns>
        public PeldetroStructureType FindByNameOrNull(string name)
        {
            int count = types.Count;
            for (int i = 0; i < count; i++)
            {
                PeldetroStructureType type = types[i];
                if (string.Compare(type.TypeName, name,
                    StringComparison.OrdinalIgnoreCase) == 0)
                    return type;
            }
            return null;
        }

        /********************************************************/
        /// <summary>
        /// Finds a structure given its alias name, returning null if
        /// not found.
        /// </summary>
        /// <param name="name">Alias name of the structure.</param>
        /// <returns>The PeldetroStructureType or null.</returns>
        public PeldetroStructureType FindByAliasOrNull(string name)
        {
            int count = types.Count;
            for (int i = 0; i < count; i++)
            {
                PeldetroStructureType type = types[i];
                if (string.Compare(type.AliasName, name,
                    StringComparison.OrdinalIgnoreCase) == 0)
                    return type;
            }
            return null;
        }

        /********************************************************/
        /// <summary>
        /// Adds a new structure to the set.
        /// </summary>
        /// <param name="type">Structure to add.</param>
        public void Add(PeldetroStructureType type)
        {
            types.Add(type);
        }

        /********************************************************/
        /// <summary>
        /// Gets the structure set count.
        /// </summary>
        public int Count { get { return types.Count; } }

        /********************************************************/
        private List<PeldetroStructureType> types =
            new List<PeldetroStructureType>();

        /********************************************************/
        /// <summary>
        /// Constructs a new empty set.
        /// </summary>
        public PeldetroTypeSet()
        {
        }

        /********************************************************/
        /// <summary>
        /// Workaround for malformed YDFFs.
        /// </summary>
        /// <remarks>If the YDFF is in YDFF_2 format, the instrument is
        /// FlowTracker and the PELDETRO blob is missing or incomplete,
        /// this function will fix it.
        /// May return NULL if no fix is required.
        /// </remarks>
        /// <param name="startSection">The YDFF start section.</param>
        /// <returns>A PELDETRO set, or NULL if no fix is required.</returns>
        public static PeldetroTypeSet LoadYdffMissingTypeSetOrNull(
            YdffStartSection startSection)
        {

            // Only the version 2, "FlowTracker" combination gets the built-in resource. The
            // instrument name is compared exactly, with case.
            if (startSection.YdffVersion == 2)
                if (startSection.InstrumentType == "FlowTracker")
                    return PeldetroHelp.LoadPeldetroResource("FlowTracker.bin");
            return null;
        }

        /********************************************************/
        /// <summary>Returns the enumerator.</summary>
        public IEnumerator<PeldetroStructureType> GetEnumerator()
        {
            return types.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return types.GetEnumerator();
        }
    }
}
