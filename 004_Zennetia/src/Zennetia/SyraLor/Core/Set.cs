using System;
using System.Collections;
using System.Collections.Generic;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// An unordered collection without duplicates: adding an item already held does nothing.
    /// Enumeration follows insertion order.
    /// </summary>
    [Serializable]
    public class Set<T> : ICollection<T>
    {
        private readonly List<T> _items = new List<T>();
        private readonly HashSet<T> _lookup = new HashSet<T>();

        public Set()
        {
        }

        public Set(IEnumerable<T> items)
        {
            AddRange(items);
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>Adds the item; false when it was already held.</summary>
        public bool Add(T item)
        {
            if (!_lookup.Add(item))
                return false;
            _items.Add(item);
            return true;
        }

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
                Add(item);
        }

        public bool Remove(T item)
        {
            if (!_lookup.Remove(item))
                return false;
            _items.Remove(item);
            return true;
        }

        public void Clear()
        {
            _items.Clear();
            _lookup.Clear();
        }

        /// <summary>Whether every item of other is in this set.</summary>
        public bool HasSubset(IEnumerable<T> other)
        {
            foreach (T item in other)
                if (!Contains(item))
                    return false;
            return true;
        }

        public bool Contains(T item)
        {
            return _lookup.Contains(item);
        }

        /// <summary>Some item of the set (the first added), or the default value when it is empty.</summary>
        public T Any()
        {
            return _items.Count > 0 ? _items[0] : default(T);
        }

        public T[] ToArray()
        {
            return _items.ToArray();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
