// Stand-in for Itinero's attribute collections (Itinero is not served): the tag sets a vehicle
// profile reads and the ones kept on the edges of the road graph.
using System.Collections;
using System.Collections.Generic;

namespace Itinero.Attributes
{
    public interface IReadonlyAttributeCollection : IEnumerable<KeyValuePair<string, string>>
    {
        int Count { get; }
        bool TryGetValue(string key, out string value);
    }

    public interface IAttributeCollection : IReadonlyAttributeCollection
    {
        void AddOrReplace(string key, string value);
    }

    /// <summary>
    /// Key/value tags in insertion order; a key is held once.
    /// </summary>
    public class AttributeCollection : IAttributeCollection
    {
        private readonly List<KeyValuePair<string, string>> _items = new List<KeyValuePair<string, string>>();

        public AttributeCollection() { }

        public AttributeCollection(IEnumerable<KeyValuePair<string, string>> items)
        {
            foreach (var kv in items)
                AddOrReplace(kv.Key, kv.Value);
        }

        public int Count => _items.Count;

        public void AddOrReplace(string key, string value)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].Key == key)
                {
                    _items[i] = new KeyValuePair<string, string>(key, value);
                    return;
                }
            }
            _items.Add(new KeyValuePair<string, string>(key, value));
        }

        public bool TryGetValue(string key, out string value)
        {
            foreach (var kv in _items)
            {
                if (kv.Key == key)
                {
                    value = kv.Value;
                    return true;
                }
            }
            value = null;
            return false;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}
