using System;
using System.Collections;
using System.Collections.Generic;

namespace TalteVan.Globals.Common
{
    /// <summary>
    /// A growing array that one thread appends to while others read it: an item is stored before
    /// Length counts it, and a full buffer is copied to a larger one before that one is used, so
    /// every index below Length can be read without a lock.
    /// </summary>
    public sealed class AppendOnlyArray<T> : IEnumerable<T>
    {
        private T[] _items = new T[16];
        private volatile int _length;

        public int Length
        {
            get { return _length; }
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= _length)
                    throw new ArgumentOutOfRangeException("index");
                return _items[index];
            }
        }

        public void Append(T item)
        {
            if (_length == _items.Length)
            {
                var larger = new T[_items.Length * 2];
                Array.Copy(_items, larger, _length);
                _items = larger;
            }
            _items[_length] = item;
            _length++;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Length first: whatever array is read after it holds at least that many items.
            var length = _length;
            var items = _items;
            for (int i = 0; i < length; i++)
                yield return items[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
