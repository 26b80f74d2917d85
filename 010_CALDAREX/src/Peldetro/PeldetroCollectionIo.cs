using System;
using CALDAREX.Collections;

namespace CALDAREX.Peldetro
{
    /// <summary>
    /// Moves PELDETRO structure values to and from collections (and so ini files). Each structure
    /// is a node named after its type; simple members are items holding the value in the
    /// member's own unit, and nested structures and arrays are nodes whose children are named by
    /// member name or index.
    /// </summary>
    public static class PeldetroCollectionIo
    {
        /// <summary>
        /// With no names given every structure is written. Otherwise a structure is written when
        /// its name matches one of the names, which may hold '*' wildcards; empty names match
        /// nothing.
        /// </summary>
        public static Collection ToCollection(PeldetroStructureList structList, params string[] structNames)
        {
            var col = new Collection();
            foreach (PeldetroValue value in structList)
            {
                string name = value.StructTypeName;
                if (structNames.Length == 0 || Array.Exists(structNames, n => n != "" && name.Match(n)))
                    WriteNode(col, name, value);
            }
            return col;
        }

        /// <summary>
        /// Returns a copy of each structure of the list that the collection has a node for, with
        /// the node's values read in. Nodes naming no structure of the list are skipped.
        /// </summary>
        public static PeldetroStructureList ApplyCollection(PeldetroStructureList structList, Collection col, ErrorHandler errorHandler)
        {
            var result = new PeldetroStructureList();
            for (int i = 0; i < col.Nodes.Count; i++)
            {
                PeldetroValue value = structList.FindStructByName(col.Nodes.Name(i));
                if (value == null)
                    continue;
                value = value.Copy();
                ReadFromCollection(value, col.Nodes[i], errorHandler);
                result.Add(value);
            }
            return result;
        }

        /// <summary>
        /// Members the collection does not name keep their values. A value that does not fit its
        /// member is reported to the error handler and the member keeps its value.
        /// </summary>
        public static void ReadFromCollection(PeldetroValue value, Collection col, ErrorHandler errorHandler)
        {
            int count = value.Count;
            for (int i = 0; i < count; i++)
            {
                string name = value.Name(i);
                PeldetroValue member = value[i];
                if (!member.IsSimpleValue)
                {
                    if (col.Nodes.Has(name))
                        ReadFromCollection(member, col.Nodes[name], errorHandler);
                    continue;
                }
                PeldetroVariant item = col[name];
                if (item.IsNull)
                    continue;
                try
                {
                    member.Set(item);
                }
                catch (Exception x) when (x is C4Exception || x is FormatException || x is OverflowException)
                {
                    errorHandler?.Invoke(new ErrorInfo(ErrorCode.Peldetro_TypesDontFit, name + "=" + item + ": " + x.Message));
                }
            }
        }

        static void WriteNode(Collection parent, string name, PeldetroValue value)
        {
            var node = new Collection();
            int count = value.Count;
            for (int i = 0; i < count; i++)
            {
                PeldetroValue member = value[i];
                if (member.IsSimpleValue)
                    node.Add(value.Name(i), member.Get(""));
                else
                    WriteNode(node, value.Name(i), member);
            }
            parent.Nodes.Add(name, node);
        }
    }
}
