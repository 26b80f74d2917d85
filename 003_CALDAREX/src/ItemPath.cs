/*
 * Parses a path string into a sequence of name and integer-index elements, and offers read-only
 * views of a range of those elements. The constructor splits on dots, brackets and both slashes,
 * so "a.b[2]/c" gives the elements a, b, 2 and c. SubPath views share the parent's element array
 * and change only a start offset and a length. The indexer maps a view position onto that shared
 * array.
 */
using System;

namespace CALDAREX
{
    public class ItemPath
    {
        /// <summary>
        /// An element is an index exactly when name is null; a name element keeps index -1.
        /// </summary>
        public struct PathElement
        {
            internal string name;
            internal int index;

            public bool IsString
            {
                get { return this.name != null; }
            }

            public bool IsIndex
            {
                get { return this.name == null; }
            }

            public string String
            {
                get { return this.name; }
            }

            public int Index
            {
                get { return this.index; }
            }

            /// <summary>
            /// The name, or for an index element its decimal text.
            /// </summary>
            public override string ToString()
            {
                return IsIndex ? this.index.ToString() : this.name;
            }
        }

        /// <summary>
        /// Every view made through SubPath shares this array, and nothing writes to it after the
        /// constructor fills it.
        /// </summary>
        PathElement[] elements;

        char[] delimiters = new char[] { '.', '[', ']', '\\', '/' };

        /// <summary>
        /// Offset of this view's first element in elements. Nested SubPath calls add their offsets
        /// together.
        /// </summary>
        int startIndex = 0;

        int length = 0;

        private ItemPath()
        {
        }

        public int Length
        {
            get { return this.length; }
        }

        public PathElement LastElement
        {
            // On an empty path this throws IndexOutOfRangeException, because the indexer rejects
            // position -1.
            get { return this[this.length - 1]; }
        }

        public PathElement this[int index]
        {
            get
            {
                int tmp = index + this.startIndex;
                // Checks against the view's own length, so a view can't reach shared elements
                // outside its range.
                if (index < 0 || index >= this.length)
                {
                    throw new IndexOutOfRangeException();
                }
                return this.elements[tmp];
            }
        }

        public ItemPath(string path)
        {
            string[] split = NetCfMissing.String_Split(path, delimiters,
                NetCfMissing.StringSplitOptions.RemoveEmptyEntries);

            this.elements = new PathElement[split.Length];

            for (int i = 0; i < split.Length; i++)
            {
                string s = split[i].Trim();
                int index = -1;

                // Only text that starts with a digit and parses as a whole int becomes an index.
                // "12ab" fails the parse and stays a name with index -1.
                if (char.IsDigit(s, 0) && NetCfMissing.Int32_TryParse(s, out index))
                {
                    s = null;
                }
                else
                {
                    index = -1;
                }

                this.elements[i] = new PathElement { name = s, index = index };
            }

            this.length = this.elements.Length;
        }

        public ItemPath SubPath(int startIndex)
        {
            return SubPath(startIndex, -1);
        }

        public ItemPath SubPath(int startIndex, int length)
        {
            // Any negative length means "to the end". SubPath(1) on four elements gives startIndex
            // 1 and length 3, so this[0] is the old second element.
            if (length < 0)
            {
                length = this.length - startIndex;
            }

            if (startIndex < 0 || startIndex + length > this.length)
            {
                throw new ArgumentOutOfRangeException();
            }

            var subPath = new ItemPath();

            subPath.elements = this.elements;
            subPath.length = length;
            subPath.startIndex = this.startIndex + startIndex;

            return subPath;
        }

        public static implicit operator ItemPath(string path)
        {
            return new ItemPath(path);
        }
    }
}
