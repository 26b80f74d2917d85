using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace TalteVan.Framework.Tools
{
    /// <summary>
    /// A list that only grows. Items may be appended from one thread (e.g. a sampling worker)
    /// while others read: a reader sees the items present when it started enumerating, and
    /// CollectionChanged tells listeners about each append.
    /// </summary>
    public class ObservableAppendOnlyThreadSafeCollection<T> : IReadOnlyList<T>, INotifyCollectionChanged
    {
        private readonly List<T> _items;
        private readonly object _syncRoot = new object();

        public ObservableAppendOnlyThreadSafeCollection()
        {
            _items = new List<T>();
        }

        public ObservableAppendOnlyThreadSafeCollection(IEnumerable<T> items)
        {
            _items = new List<T>(items);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get
            {
                lock (_syncRoot)
                {
                    return _items.Count;
                }
            }
        }

        public T this[int index]
        {
            get
            {
                lock (_syncRoot)
                {
                    return _items[index];
                }
            }
        }

        public void Add(T item)
        {
            int index;
            lock (_syncRoot)
            {
                index = _items.Count;
                _items.Add(item);
            }
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public void AddRange(IEnumerable<T> items)
        {
            var newItems = new List<T>(items);
            if (newItems.Count == 0)
                return;
            int index;
            lock (_syncRoot)
            {
                index = _items.Count;
                _items.AddRange(newItems);
            }
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems, index));
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (_syncRoot)
            {
                _items.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// Enumerates the items present when enumeration starts; later appends are not seen.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            var count = Count;
            for (var i = 0; i < count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
