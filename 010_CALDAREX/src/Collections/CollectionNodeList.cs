using System;
using System.Collections.Generic;

namespace CALDAREX.Collections
{
    /// <summary>
    /// A list with collection-based nodes
    /// </summary>
    public class CollectionNodeList : IEnumerable<NameValuePair<Collection>>
    {
        /// <summary>
        /// The path list
        /// </summary>
        internal List<NameValuePair<Collection>> items = new List<NameValuePair<Collection>>();

        /// <summary>
        /// Gets or sets the <see cref="Collection"/> at the specified index.
        /// </summary>
        /// <value>
        /// The <see cref="Collection"/>.
        /// </value>
        /// <param name="index">The index.</param>
        /// <returns>The node at the position specified.</returns>
        /// <exception cref="C4Exception">ParameterOutOfRange</exception>
        public Collection this[int index]
        {
            get
            {
                // The getter throws for out-of-range indexes while the setter appends empty
                // unnamed entries up to the index.
                if (index < 0 || index >= items.Count)
                {
                    throw new C4Exception(ErrorCode.ParameterOutOfRange);
                }
                return items[index].value;
            }
            set
            {
                // set an item and create/add empty items it they do not exst
                for (int n = items.Count; n <= index; n++)
                    items.Add(new NameValuePair<Collection>());

                items[index].value = value;
            }
        }

        /// <summary>
        /// Gets the number of the items within this list.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// Gets or sets the node at the specified path.
        /// </summary>
        /// <value>The node</value>
        public Collection this[string path]
        {
            get
            {
                var en = FindItem(path, false);
                if (en == null)
                    return null;
                return en.value;
            }
            set
            {
                var en = FindItem(path, true);
                en.value = value;
            }
        }

        /// <summary>
        /// Finds the index of a node by its name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The index of the node; -1 if a node with the name is not found</returns>
        internal int IndexOf(string name)
        {
            // Resolves to the case-insensitive name extension method, not List.IndexOf.
            return items.IndexOf(name);
        }

        /// <summary>
        /// Adds a node to this collection.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="value">The node.</param>
        public void Add(string name, Collection value)
        {
            var elems = new ItemPath(name);
            // A dotted name creates or reuses the intermediate nodes and replaces the final node;
            // a plain name is always appended, even when that name already exists.
            if (elems.Length > 1)
            {
                FindItem(name, true).value = value;
                return;
            }

            var en = new NameValuePair<Collection>(name, value);
            items.Add(en);
        }

        /// <summary>
        /// Deletes the node(s) by index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        /// <exception cref="C4Exception">ParameterOutOfRange</exception>
        public void Delete(int index, int count = 1)
        {
            if (index < 0 || index >= items.Count || count < 0)
            {
                throw new C4Exception(ErrorCode.ParameterOutOfRange);
            }

            if (count == 0)
                return;

            int cnt = index + count;
            if (cnt > items.Count)
                throw new C4Exception(ErrorCode.ParameterOutOfRange);

            items.RemoveRange(index, count);
        }

        /// <summary>
        /// Gets the name of the node by its index.
        /// </summary>
        /// <param name="index">The index of the node.</param>
        /// <returns>The name</returns>
        public string Name(int index)
        {
            if (index < 0 || index >= Count)
                return "";

            return items[index].name;
        }

        /// <summary>
        /// Examimes whether this collection contains a node.
        /// </summary>
        /// <param name="itemPath">The node path.</param>
        /// <returns>The result</returns>
        public bool Has(string itemPath)
        {
            return FindItem(itemPath, false) != null;
        }

        /// <summary>
        /// Returns all nodes that match a name filter.
        /// </summary>
        /// <param name="nameMatchString">The name match string. The asterisk is matched to any character sequence, the question mark matches any character.</param>
        /// <returns></returns>
        public NameValuePair<Collection>[] MatchByName(string nameMatchString)
        {
            var en = new List<NameValuePair<Collection>>();
            foreach (NameValuePair<Collection> val in this)
            {
                if (val.name.Match(nameMatchString))
                    en.Add(val);
            }
            return en.ToArray();
        }

        /// <summary>
        /// Creates a node at the specified path.
        /// </summary>
        /// <param name="nodePath">The path.</param>
        /// <returns>The node</returns>
        public Collection CreateNode(ItemPath nodePath)
        {
            var en = FindItem(nodePath, true);
            return en.value;
        }

        /// <summary>
        /// Finds the node.
        /// </summary>
        /// <param name="itemPath">The item path.</param>
        /// <param name="create">if set to <c>true</c> the node will be created if it does not exist.</param>
        /// <returns>The node or null if the node could not be located and was not created.</returns>
        internal NameValuePair<Collection> FindItem(ItemPath itemPath, bool create)
        {
            int pathLen = itemPath.Length;
            if (pathLen == 0)
            {
                // An empty path never resolves to a node, even with create set.
                return null;
            }

            var col = this;
            NameValuePair<Collection> item = null;
            // The next items are accessing child collections.
            for (int n = 0; n < pathLen; n++)
            {
                ItemPath.PathElement pe = itemPath[n];

                string sub = pe.String;
                if (pe.IsIndex)
                    sub = pe.Index.ToString();


                int en = col.IndexOf(sub);
                if (en < 0)
                {
                    if (!create)
                        return null;

                    // Missing path elements are added as empty collections at the end of their
                    // level.
                    en = col.items.Count;
                    col.items.Add(new NameValuePair<Collection>(sub, new Collection()));
                }

                item = col.items[en];
                col = null;
                // The next element is looked up among the child nodes of the node just found.
                if (n < pathLen - 1)
                    col = item.value.Nodes;
            }

            return item;
        }

        /// <summary>
        /// Clears the list
        /// </summary>
        public void Clear()
        {
            items.Clear();
        }


        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An enumerator that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<NameValuePair<Collection>> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }


        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("count={0}", Count);
        }
    }


}
