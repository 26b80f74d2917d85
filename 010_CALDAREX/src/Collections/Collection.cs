using CALDAREX.Peldetro;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CALDAREX.Collections
{
    /// <summary>
    /// A collection based on a name value pairs.
    /// </summary>
    public class Collection : IEnumerable<NameValuePair<PeldetroVariant>>, IBrowsable
    {
        /// <summary>
        /// Longest dense line MakeDenseIniLine will build; once the opening bracket, separators,
        /// names and values reach this length the node falls back to a section.
        /// </summary>
        private const int MAX_DENSE_LINE_LENGTH = 255;


        /// <summary>
        /// The nodes within this collection.
        /// </summary>
        private CollectionNodeList nodes = new CollectionNodeList();

        /// <summary>
        /// The items within this collection.
        /// </summary>
        private List<NameValuePair<PeldetroVariant>> items = new List<NameValuePair<PeldetroVariant>>();



        /// <summary>
        /// Initializes a new instance of the <see cref="Collection"/> class.
        /// </summary>
        public Collection()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Collection"/> class.
        /// </summary>
        /// <param name="iniString">The ini string.</param>
        public Collection(string iniString)
        {
            // Parsing starts from an empty collection; a single bracketed line with a space, comma
            // or '=' inside is read as a dense line, anything else as sectioned INI text.
            ReadIniString(iniString);
        }

        /// <summary>
        /// Gets the nodes within this collection.
        /// </summary>
        /// <value>The nodes.</value>
        public CollectionNodeList Nodes
        {
            get { return nodes; }
        }

        /// <summary>
        /// Gets the number of items in this collection.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            get
            {
                if (items != null)
                    return items.Count;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty
        {
            get
            {
                // Counts only direct items and direct child nodes; a collection with only nodes is
                // not empty.
                return (Count == 0 && nodes.Count == 0);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="PeldetroVariant"/> at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public PeldetroVariant this[int index]
        {
            get
            {
                if (items == null)
                    return PeldetroVariant.Invalid;

                // The getter never grows the list, unlike the setter, so reading past the end
                // throws.
                if (index < 0 || index >= items.Count)
                    throw new IndexOutOfRangeException();

                return items[index].value;
            }
            set
            {
                if (items == null)
                    items = new List<NameValuePair<PeldetroVariant>>();

                // set an item and create/add empty items it they do not exst
                for (int n = items.Count; n <= index; n++)
                    items.Add(new NameValuePair<PeldetroVariant>());

                items[index].value = value;
            }
        }

        /// <summary>
        /// Gets or sets the value at the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public PeldetroVariant this[string path]
        {
            get
            {
                // A missing path yields Invalid and adds nothing; only the setter creates items
                // and intermediate nodes.
                var itm = FindItem(path, false);
                if (itm == null)
                    return PeldetroVariant.Invalid;
                return itm.value;
            }
            set
            {
                var itm = FindItem(path, true);
                itm.value = value;
            }
        }

        /// <summary>
        /// Finds an item index by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The index of the item</returns>
        int IndexOf(string name)
        {
            if (items == null)
                return -1;

            int cnt = items.Count;
            for (int n = 0; n < cnt; n++)
            {
                // Names compare case-insensitively and the first match wins, so duplicate names
                // shadow later ones.
                if (string.Compare(items[n].name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    return n;
            }
            return -1;
        }

        /// <summary>
        /// Gets the name of the item at an index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The name of the item</returns>
        public string Name(int index)
        {
            if (index < 0 || index >= Count)
                return "";

            return items[index].name;
        }

        /// <summary>
        /// Adds an item to this collection.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public void Add(string name, PeldetroVariant value)
        {
            if (items == null)
                items = new List<NameValuePair<PeldetroVariant>>();

            var en = new NameValuePair<PeldetroVariant>(name, value);
            items.Add(en);
        }

        /// <summary>
        /// Adds an item to this collection.
        /// </summary>
        /// <param name="position">The insert position.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">position</exception>
        public void Insert(int position, string name, PeldetroVariant value)
        {
            if (items == null)
                items = new List<NameValuePair<PeldetroVariant>>();

            // A negative position means append.
            if (position < 0)
                position = items.Count;

            if (position > items.Count)
                throw new ArgumentOutOfRangeException("position");

            var en = new NameValuePair<PeldetroVariant>(name, value);
            items.Insert(position, en);
        }

        /// <summary>
        /// Deletes a range of items.
        /// </summary>
        /// <param name="index">The index of the first item to delete.</param>
        /// <param name="count">The number of items to delete.</param>
        public void Delete(int index, int count = 1)
        {
            // An empty list throws here even for count 0, because index 0 is not below Count.
            if (index < 0 || index >= items.Count || count < 0)
            {
                throw new C4Exception(ErrorCode.ParameterOutOfRange);
            }

            if (count == 0)
                return;

            // Example: with 5 items, Delete(3, 3) gives 6 and throws instead of removing a partial
            // range.
            int cnt = index + count;
            if (cnt > items.Count)
                throw new C4Exception(ErrorCode.ParameterOutOfRange);

            items.RemoveRange(index, count);
        }

        /// <summary>
        /// Deletes an item by name.
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        public void Delete(string itemName)
        {
            int index = IndexOf(itemName);
            if (index < 0)
                return;
            Delete(index, 1);
        }

        /// <summary>
        /// Clears this collection contents.
        /// </summary>
        public void Clear()
        {
            items.Clear();
            nodes.Clear();
        }

        /// <summary>
        /// Gets the value of the item at a path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="defaultValue">Returned if no item is located at the path.</param>
        /// <returns></returns>
        public PeldetroVariant GetItemValue(string path, PeldetroVariant defaultValue)
        {
            var ne = FindItem(path, false);
            if (ne == null)
                return defaultValue;
            return ne.value;
        }

        /// <summary>
        /// Creates a node at the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The node</returns>
        public Collection CreateNode(ItemPath path)
        {
            return nodes.CreateNode(path);
        }

        /// <summary>
        /// Examines whether this collection has an item at a path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The result</returns>
        public bool Has(string path)
        {
            return (FindItem(path, false) != null);
        }

        /// <summary>
        /// Examines whether this collection has an item with a value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The result</returns>
        public bool HasValue(string value)
        {
            return items.Exists(x => string.Compare(x.value.ToString(), value, true) == 0);
        }

        /// <summary>
        /// Returns all values that match a name filter.
        /// </summary>
        /// <param name="nameMatchString">The name match string. The asterisk is matched to any character sequence, the question mark matches any character.</param>
        /// <param name="includeUnnamedValues">if set to true this method selects also values with empty names.s</param>
        /// <returns></returns>
        public NameValuePair<PeldetroVariant>[] MatchByName(string nameMatchString, bool includeUnnamedValues = false)
        {
            var en = new List<NameValuePair<PeldetroVariant>>();
            foreach (NameValuePair<PeldetroVariant> val in this)
            {
                // An unnamed value matched through includeUnnamedValues is returned a second time
                // as a new pair whose name is the value text and whose value is empty.
                if (val.name.Match(nameMatchString))
                    en.Add(val);

                if (includeUnnamedValues && val.name == "")
                {
                    if (val.value.ToString().Match(nameMatchString))
                        en.Add(new NameValuePair<PeldetroVariant>((string)val.value, ""));
                }
            }
            return en.ToArray();
        }

        /// <summary>
        /// Returns all values that match a name filter.
        /// </summary>
        /// <param name="valueMatchString">The name match string. The asterisk is matched to any character sequence, the question mark matches any character.</param>
        /// <returns></returns>
        public NameValuePair<PeldetroVariant>[] MatchByValue(string valueMatchString)
        {
            var en = new List<NameValuePair<PeldetroVariant>>();
            foreach (NameValuePair<PeldetroVariant> val in this)
            {
                if (val.value.ToString().Match(valueMatchString))
                    en.Add(val);
            }
            return en.ToArray();
        }

        /// <summary>
        /// Searches for a value within the items of this collection.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The 0-based index of the value; -1 if the value does not exist within the items</returns>
        public int IndexOfValue(string value)
        {
            return items.FindIndex(x => string.Compare(x.value.ToString(), value, true) == 0);
        }

        /// <summary>
        /// Finds an item.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="create">if set to <c>true</c> the item will be created if it does not exist.</param>
        /// <returns></returns>
        NameValuePair<PeldetroVariant> FindItem(ItemPath path, bool create)
        {
            // A path such as "a.b.c" splits into node elements "a" and "b" and the final item name
            // "c".
            var pathLen = path.Length;


            // An empty path resolves to the item with an empty name at this level.
            if (pathLen == 0)
            {
                int pn = IndexOf("");
                if (pn >= 0)
                    return items[pn];
                if (!create)
                    return null;
                Add("", PeldetroVariant.Invalid);
                return items[items.Count - 1];
            }

            Collection col = this;

            var elem = path.LastElement;

            if (path.Length > 1)
            {
                path = path.SubPath(0, path.Length - 1);
                // Intermediate elements are node names; with create set, missing nodes are added
                // along the way.
                var node = nodes.FindItem(path, create);
                if (node == null)
                    return null;
                col = node.value;
            }

            int en = -1;
            string elemPath = elem.String;
            // Index elements are looked up as their decimal text, so element 2 matches an item or
            // node named "2".
            if (elem.IsIndex)
                elemPath = elem.Index.ToString();

            en = col.IndexOf(elemPath);
            if (en < 0)
            {
                // If no item has the name but a node does, the node's unnamed item stands for it;
                // this pairs with ReadIniString storing a dense line as an unnamed-value node.
                int en2 = col.Nodes.IndexOf(elemPath);
                if (en2 >= 0)
                {
                    col = col.Nodes[en2];
                    elemPath = "";
                    en = col.IndexOf(elemPath);
                }
            }




            if (en < 0)
            {
                if (!create)
                    return null;
                en = col.Count;
                // A created item starts Invalid; the caller assigns the value.
                col.Add(elemPath, PeldetroVariant.Invalid);
            }

            return col.items[en];
        }

        /// <summary>
        /// Makes a copy of this collection.
        /// </summary>
        /// <returns>The copy</returns>
        public Collection Copy()
        {
            var cnt = new Collection();
            int cn = items.Count;
            for (int n = 0; n < cn; n++)
            {
                var it = items[n];
                // Item values are shared with the copy while nodes are copied recursively.
                cnt.Add(it.name, it.value);
            }

            int cn2 = nodes.Count;
            for (int n = 0; n < cn2; n++)
            {
                var it = nodes.items[n];
                cnt.nodes.Add(it.name, it.value.Copy());
            }

            return cnt;
        }

        /// <summary>
        /// Saves the value pairs to an INI file.
        /// </summary>
        /// <param name="path">The path of the ini file</param>
        /// <param name="inlineDenseSubNodeLines">whether to save sub nodes with integer names that contain only dense value lines as single lines instead of adding a section tag for each node.</param>
        public void SaveToIniFile(string path, bool inlineDenseSubNodeLines = false)
        {
            string s = ToIniString(inlineDenseSubNodeLines);
            File.WriteAllText(path, s);
        }

        /// <summary>
        /// Reads a collection from an INI file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The collection</returns>
        public static Collection ReadFromIniFile(string path)
        {
            string s = File.ReadAllText(path);
            Collection rs = new Collection();
            rs.ReadIniString(s);
            return rs;
        }

        /// <summary>
        /// Makes an INI file from this collection.
        /// </summary>
        /// <param name="inlineDenseSubNodeLines">whether to save sub nodes with integer names that contain only dense value lines as single lines instead of adding a section tag for each node.</param>
        /// <returns></returns>
        public string ToIniString(bool inlineDenseSubNodeLines = false)
        {
            var sb = new StringBuilder();
            SaveToIniString("", sb, inlineDenseSubNodeLines);
            return sb.ToString();
        }

        /// <summary>
        /// Gets the ini form string of this collection.
        /// </summary>
        /// <value>The ini form string.</value>
        public string IniString
        {
            get
            {
                return ToIniString();
            }
        }

        void SaveIniItem(StringBuilder sb, string name, int index, string val)
        {
            // Values without line breaks are written as name=value, or as the bare value when
            // unnamed.
            if (val.IndexOfAny(new char[] { '\r', '\n' }) < 0)
            {
                if (name.Length > 0)
                {
                    sb.Append(name);
                    sb.Append("=");
                }
                sb.AppendLine(val);
            }
            else
            {
                // multi-line value
                sb.Append("[");
                sb.Append(name);
                sb.AppendLine("=]");
                int cn = val.Length;
                int s = 0;
                int en = 0;
                while (s < cn)
                {
                    char c = val[s];
                    // A "\r\r\n" run counts as a single break, so only one output line ends there.
                    if (c == '\r' && s + 2 < cn && val[s + 1] == '\r' && val[s + 2] == '\n')
                    {
                        sb.AppendLine(val.Substring(en, s - en)); // newline hack
                        s += 3;
                        en = s;
                    }
                    else if (c == '\r' && s + 1 < cn && val[s + 1] == '\n')
                    {
                        sb.AppendLine(val.Substring(en, s - en));
                        s += 2;
                        en = s;
                    }
                    else if (c == '\r' || c == '\n')
                    {
                        sb.AppendLine(val.Substring(en, s - en));
                        s++;
                        en = s;
                    }
                    else
                        s++;
                }

                // Text after the last break is written; a trailing break adds no empty line.
                if (s != en)
                    sb.AppendLine(val.Substring(en, s - en));


                sb.Append("[:");
                sb.Append(name);
                sb.AppendLine("]");
            }
        }

        static readonly char[] denseInvalidChars = new char[] { '\r', '\n', '\t', ' ', ',', '=' };
        /// <summary>
        /// Returns whether this section and its value items are written as a single line (denSe = dense line)
        /// </summary>
        /// <returns>dense line or null</returns>
        string MakeDenseIniLine(bool ignoreNodes = false)
        {
            // Only nodes without child nodes can become a dense line unless the caller handles the
            // children itself.
            if (!ignoreNodes && nodes.Count > 0)
                return null;

            bool pairs = false;
            int cnt = items.Count;


            for (int n = 0; n < cnt; n++)
            {
                var it = items[n];
                if (it.name == "")
                    continue;

                // Names are written only when some named item is not its own index; "0","1","2" at
                // positions 0,1,2 are dropped as implicit.
                if (!int.TryParse(it.name, out int nn) || nn != n)
                    pairs = true;
            }

            var sb = new StringBuilder();
            sb.Append('[');
            bool first = false;
            for (int n = 0; n < cnt; n++)
            {
                var it = items[n];
                string val = it.value.ToString();

                // Spaces, commas, tabs or breaks in a value would split it on reading, so such a
                // node is written as a section.
                if (val.IndexOfAny(denseInvalidChars) >= 0)
                    return null;

                if (val.Length == 0 && !(it.name.Length > 0 && pairs))
                    return null;

                if (first)
                    sb.Append(' ');
                first = true;

                if (it.name.Length > 0 && pairs)
                {
                    sb.Append(it.name);
                    sb.Append('=');
                }

                // Example: with 250 characters already built, a 5-character value reaches 255 and
                // rejects the dense form.
                if ((sb.Length + val.Length) >= MAX_DENSE_LINE_LENGTH)
                    return null;

                sb.Append(val);
            }

            sb.Append(']');

            return sb.ToString();
        }

        List<string> MakeDenseIniLines(string nodePath)
        {
            var sb = new List<string>();

            // Each node with items gives one "path=[...]" line; child nodes add lines with dotted
            // paths such as "a.b=[...]".
            if (items.Count > 0)
            {
                string s = MakeDenseIniLine(true);
                if (s == null)
                    return null;
                sb.Add(nodePath + "=" + s);
            }

            foreach (var c in nodes)
            {
                var lst2 = c.value.MakeDenseIniLines(nodePath + "." + c.name);
                if (lst2 == null)
                    return null; // the node tree has complex nodes that can't be imploded to a single dense line.
                sb.AddRange(lst2);
            }

            return sb;
        }

        void SaveToIniString(string sectionPath, StringBuilder sb, bool inlineDenseSubNodeLines)
        {
            var lsb = new StringBuilder();
            {
                int cnt = items.Count;

                for (int n = 0; n < cnt; n++)
                {
                    var it = items[n];
                    // Items are buffered first so the section header is only written when this
                    // level has content.
                    SaveIniItem(lsb, it.name, n, it.value.ToString());
                }
            }

            // check all nodes whether they can be represented as a dense line
            var complexNodes = new List<NameValuePair<Collection>>();
            {
                int cnt = nodes.Count;

                for (int n = 0; n < cnt; n++)
                {
                    var it = nodes.items[n];
                    if (inlineDenseSubNodeLines)
                    {
                        var lst = it.value.MakeDenseIniLines(it.name);
                        if (lst == null)
                        {
                            complexNodes.Add(it);
                        }
                        else
                        {
                            foreach (var s in lst)
                                lsb.AppendLine(s);
                        }
                    }
                    else
                    {
                        var den = it.value.MakeDenseIniLine();
                        if (den == null || it.name == "")
                        {
                            complexNodes.Add(it);
                        }
                        else
                        {
                            SaveIniItem(lsb, it.name, n, den);
                        }
                    }
                }
            }

            // The root level gets no header, and a level holding only complex nodes gets none
            // either.
            if (lsb.Length > 0 && sectionPath.Length > 0)
            {
                sb.Append('[');
                sb.Append(sectionPath);
                sb.AppendLine("]");
            }
            sb.Append(lsb.ToString());

            int cnt2 = complexNodes.Count;
            for (int n = 0; n < cnt2; n++)
            {
                var it = complexNodes[n];
                string np = sectionPath;
                if (np.Length > 0) np += ".";
                np += it.name;
                // Unnamed nodes get their position among the complex nodes as the section name so
                // they remain separate sections.
                if (it.name == "")
                    np += n.ToString();
                it.value.SaveToIniString(np, sb, inlineDenseSubNodeLines);
            }
        }

        bool RemoveBrackets(ref string text)
        {
            // Only matching outer pairs are removed, so "[a)" is left unchanged.
            if (((text.StartsWith("[")) && (text.EndsWith("]"))) ||
                ((text.StartsWith("{")) && (text.EndsWith("}"))) ||
                ((text.StartsWith("(")) && (text.EndsWith(")"))))
            {
                text = text.Substring(1, text.Length - 2).Trim();
                return true;
            }
            else
                return false;
        }

        void ReadDenseIniLine(string line)
        {
            string[] parts;
            // Commas take precedence as separators; when any is present, spaces inside parts stay
            // and empty parts become empty values.
            if (line.IndexOf(',') >= 0)
                parts = line.Split(new char[] { ',' });
            else
                parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

            int cnt = parts.Length;
            for (int n = 0; n < cnt; n++)
            {
                string name = "";
                string value = parts[n];

                int en = value.IndexOf('=');
                if (en < 0)
                {
                    name = "";
                }
                else
                {
                    name = value.Substring(0, en).Trim();
                    value = value.Substring(en + 1).Trim();
                }

                // A dotted name such as "a.b=1" puts the value into child node "a" under the name
                // "b".
                ItemPath path = name;
                Collection col = this;
                if (path.Length > 1)
                {
                    col = CreateNode(path.SubPath(0, path.Length - 1));
                    name = path.LastElement.ToString();
                }

                col.Add(name, value);
            }

        }

        void ReadIniString(string iniString)
        {
            iniString = iniString.Trim();
            if (iniString.IndexOfAny(new char[] { '\r', '\n' }) < 0)
            {
                string test = iniString;
                if (RemoveBrackets(ref test))
                {
                    test = test.Trim();

                    // A single bracketed token with no separator is left to the line parser and
                    // becomes a section header.
                    if (test.IndexOf(' ') >= 0 || test.IndexOf(',') >= 0 || test.IndexOf('=') >= 0)
                    {
                        ReadDenseIniLine(test);
                        return;
                    }

                }
            }

            var rd = new StringReader(iniString);
            Collection col = this;

            while (true)
            {
                var line = rd.ReadLine();
                if (line == null)
                    break;

                line = line.Trim();
                if (line == "")
                    continue;

                if (line.StartsWith(";"))
                    continue;

                if (line.StartsWith("["))
                {
                    int en = line.IndexOf("]");
                    if (en >= 0)
                    {
                        // A header ending in "=]" opens a multi-line value that runs until the
                        // matching [:name] line, compared case-insensitively.
                        if (line[en - 1] == '=')
                        {
                            // new form of multi line value

                            string name = line.Substring(1, en - 2).Trim();
                            string endTag = "[:" + name + "]";

                            StringBuilder tx = new StringBuilder();
                            while (true)
                            {
                                string s = rd.ReadLine();
                                if (s == null)
                                    break;

                                s = s.Trim();
                                if (string.Compare(s, endTag, StringComparison.OrdinalIgnoreCase) == 0)
                                    break;

                                // Lines are joined with "\n" and trimmed, so the original break
                                // style and indentation are not kept.
                                if (tx.Length > 0)
                                    tx.Append("\n");
                                tx.Append(s);
                            }
                            col[name] = tx.ToString();
                        }
                        else
                        {
                            string title = line.Substring(1, en - 1).Trim();

                            // A dotted header creates the parent nodes, and following lines go
                            // into a fresh node; a repeated header adds a second node with the
                            // same name instead of reusing it.
                            var path = (ItemPath)title;
                            Collection c = this;
                            if (path.Length > 1)
                                c = this.CreateNode(path.SubPath(0, path.Length - 1));
                            col = new Collection();
                            c.Nodes.Add(path.LastElement.ToString(), col);
                        }
                    }
                }
                else
                {
                    string name = "";
                    string value = line;

                    int en = line.IndexOf("=");
                    if (en < 0)
                    {
                        name = "";
                    }
                    else
                    {
                        name = line.Substring(0, en).Trim();
                        value = line.Substring(en + 1).Trim();
                    }

                    // A bracketed value becomes a child node read as a dense line rather than a
                    // text value.
                    if (RemoveBrackets(ref value))
                    {
                        ItemPath path = name;
                        Collection col2 = new Collection();
                        col2.ReadDenseIniLine(value);
                        Collection c = col;
                        if (path.Length > 1)
                            c = col.CreateNode(path.SubPath(0, path.Length - 1));
                        string nodeName = "";
                        if (path.Length > 0)
                            nodeName = path.LastElement.ToString();
                        c.Nodes.Add(nodeName, col2);
                    }
                    else
                    {
                        ItemPath path = name;
                        Collection c = col;
                        if (path.Length > 1)
                        {
                            c = col.CreateNode(path.SubPath(0, path.Length - 1));
                            name = path.LastElement.ToString();
                        }
                        c.Add(name, value);
                    }

                }
            }
        }


        /// <summary>
        /// Includes the items of another collection to this collection. Items with existing names will be overwritten.
        /// </summary>
        /// <param name="col">The col.</param>
        public void Merge(Collection col)
        {
            // The snapshot decides which names already existed, so items added during this loop
            // are not overwritten by later duplicates, and merging a collection into itself does
            // not see its own growth.
            var original = Copy(); // some call magic requires this. Nodes can be the same object (one cannot insert a node in its own children).

            foreach (var en in col.items.ToArray())
            {
                // Unnamed items are always appended, never overwritten.
                if (original.Has(en.name) && en.name != "")
                    this[en.name] = en.value;
                else
                    this.Add(en.name, en.value);
            }

            foreach (var en in col.Nodes)
            {
                Collection cc;
                if (original.Nodes.Has(en.name))
                {
                    cc = this.CreateNode(en.name);
                    cc.Merge(en.value);
                }
                else
                {
                    cc = en.value.Copy();
                    this.Nodes.Add(en.name, cc);
                }
            }
        }

        /// <summary>
        /// Sorts the collection items by their name.
        /// </summary>
        public void SortByName()
        {
            items.Sort(NameValuePair<PeldetroVariant>.CompareByName);
            nodes.items.Sort(NameValuePair<Collection>.CompareByName);
            foreach (var node in nodes)
                node.value.SortByName();
        }



        /// <summary>
        /// Makes a name-value pair collection from an INI string.
        /// </summary>
        /// <param name="iniString">The initialize string.</param>
        /// <returns></returns>
        public static Collection FromIniString(string iniString)
        {
            return new Collection(iniString);
        }



        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(Collection a, Collection b)
        {
            if (object.ReferenceEquals(a, b))
                return true;

            bool aNull = (object)a == null;
            bool bNull = (object)b == null;

            if (aNull && bNull)
                return true;

            if (aNull || bNull)
                return false;

            return AreEqual(a, b);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(Collection a, Collection b)
        {
            // Unlike ==, this goes straight to AreEqual, which returns false for a single null and
            // true for two nulls.
            return !AreEqual(a, b);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object other)
        {
            if (other == null)
                return false;

            if (!(other is Collection))
                return false;
            return AreEqual(this, (Collection)other);
        }

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool Equals(Collection other)
        {
            return AreEqual(this, other);
        }

        /// <summary>
        /// A hash code for this instance.
        /// </summary>
        /// <returns>The result of the operation</returns>
        public override int GetHashCode()
        {
            // The list hashes are reference based, so two collections that are equal by AreEqual
            // can hash differently.
            return nodes.GetHashCode() + items.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified left is equal.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns></returns>
        public static bool AreEqual(Collection left, Collection right)
        {
            if (object.ReferenceEquals(left, right))
                return true;

            if ((object)left == null || (object)right == null)
                return false;

            if (left.items.Count != right.items.Count)
                return false;

            if (left.nodes.Count != right.nodes.Count)
                return false;

            int cn = left.items.Count;
            for (int n = 0; n < cn; n++)
            {
                var eln = left.items[n];
                var erh = right.items[n];
                // Order matters and names compare case-sensitively here, unlike lookup; values
                // compare by their string forms.
                if (eln.name != erh.name)
                    return false;
                if ((string)eln.value != (string)erh.value)
                    return false;
            }

            int cn2 = left.nodes.Count;
            for (int n = 0; n < cn2; n++)
            {
                var eln = left.nodes.items[n];
                var erh = right.nodes.items[n];
                if (eln.name != erh.name)
                    return false;

                if (!AreEqual(eln.value, erh.value))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<NameValuePair<PeldetroVariant>> GetEnumerator()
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
        /// Enumerates the children of this object.
        /// </summary>
        /// <param name="parent">The parent.</param>
        void IBrowsable.EnumChildren(BrowsableItem parent)
        {
            int cn = Nodes.Count;
            for (int n = 0; n < cn; n++)
            {
                var node = Nodes[n];
                string name = Nodes.Name(n);
                // Nodes are listed before items, with brackets marking node names.
                parent.Node("[" + name + "]", node, "", false);
            }

            int cn2 = items.Count;
            for (int n = 0; n < cn2; n++)
            {
                var item = items[n];
                string name = item.name;
                parent.Value(name, n, item.value, "");
            }
        }

        /// <summary>
        /// Sets the value of a child item.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        void IBrowsable.SetChildValue(PeldetroVariant index, PeldetroVariant value)
        {
            this[index.ToInt()] = value;
        }
    }

}
