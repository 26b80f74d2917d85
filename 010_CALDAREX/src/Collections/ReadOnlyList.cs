using System.Collections.Generic;

namespace CALDAREX.Collections
{
    /// <summary>
    /// A readonly list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ReadOnlyList<T> : IReadOnlyList<T>
    {

        /// <summary>
        /// Gets the count of the items within this list.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public abstract int Count { get; }

        /// <summary>
        /// Gets the <see cref="T" /> at the specified index.
        /// </summary>
        /// <value>
        /// The <see cref="T" />.
        /// </value>
        /// <param name="index">The index.</param>
        public abstract T this[int index] { get; }


        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Count is read once, so the enumeration covers the length seen when it started.
            for (int n = Count, i = 0; i < n; i++)
                yield return this[i];
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
