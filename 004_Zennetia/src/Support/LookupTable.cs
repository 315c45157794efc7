using System;
using System.Collections.Generic;

namespace Support
{
    /// <summary>
    /// A bounded cache: it holds at most capacity entries, and adding to a full table drops the
    /// entry added first. Adding a key already held replaces its value. Thread-safe.
    /// </summary>
    internal class LookupTable<TKey, TValue>
    {
        private readonly int _capacity;
        private readonly Dictionary<TKey, TValue> _values = new Dictionary<TKey, TValue>();
        private readonly Queue<TKey> _order = new Queue<TKey>();
        private readonly object _lock = new object();

        public LookupTable(int capacity)
        {
            if (capacity < 1)
                throw new ArgumentOutOfRangeException("capacity");
            _capacity = capacity;
        }

        public int Count
        {
            get { lock (_lock) return _values.Count; }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (_lock)
                return _values.TryGetValue(key, out value);
        }

        /// <summary>Reading a missing key throws KeyNotFoundException; setting one adds it as Add does.</summary>
        public TValue this[TKey key]
        {
            get { lock (_lock) return _values[key]; }
            set { Add(key, value); }
        }

        public bool ContainsKey(TKey key)
        {
            lock (_lock)
                return _values.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            lock (_lock)
            {
                if (_values.ContainsKey(key))
                {
                    _values[key] = value;
                    return;
                }
                while (_values.Count >= _capacity)
                    _values.Remove(_order.Dequeue());
                _values.Add(key, value);
                _order.Enqueue(key);
            }
        }
    }
}
