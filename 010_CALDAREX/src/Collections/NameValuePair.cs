using System;

namespace CALDAREX.Collections
{
    /// <summary>
    /// A name-value pair
    /// </summary>
    public class NameValuePair<T>
    {
        /// <summary>
        /// The name
        /// </summary>
        public string name;

        /// <summary>
        /// The value
        /// </summary>
        public T value;

        /// <summary>
        /// Initializes a new instance of the <see cref="NameValuePair{T}" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public NameValuePair(string name = "", T value = default)
        {
            this.name = name;
            this.value = value;
        }


        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // A null name prints as an empty name before the '='.
            if (name == null)
                return "=" + value?.ToString();
            return name + "=" + value?.ToString();
        }

        /// <summary>
        /// Name comparison function to be used with List.Sort.
        /// Compares the names of two parameters.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns> -1 if the name of the left operand sorts before the name of the right operand.
        /// 0 if the names of both operands are equal (case insensitive).
        /// 1 if the name of the left operand sorts after the name of the right operand.</returns>
        public static int CompareByName(NameValuePair<T> left, NameValuePair<T> right)
        {
            // Ordinal and case-insensitive, so the order ignores culture; List.Sort is not stable,
            // so items with equal names may swap.
            return string.Compare(left.name, right.name, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Extension method for a name-value pair list.
    /// </summary>
    public static class NamedValuePairExtensions
    {
        /// <summary>
        /// Finds the index of a node by its name.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="name">The name.</param>
        /// <returns>The index of the node; -1 if a node with the name is not found</returns>
        public static int IndexOf<T>(this System.Collections.Generic.IList<NameValuePair<T>> list, string name) where T : new()
        {
            int cnt = list.Count;
            for (int n = 0; n < cnt; n++)
            {
                // Case is ignored; the first matching entry is returned.
                if (string.Compare(list[n].name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    return n;
            }
            return -1;
        }
    }
}
