/*
 * A ConcurrentDictionary with a soft item limit, used as a keyed cache. AddItem trims about half
 * of the entries when the count is over the limit, then adds with TryAdd. Values that are removed
 * by trimming or by Dispose are disposed when they implement IDisposable.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LanraVia.Geo;


namespace LanraVia
{
    public class ObjectCache<TKey, TValue> : ConcurrentDictionary<TKey, TValue>  
    {
        private string _name;
        private int _maxItems;
        /// <summary>
        /// int.MaxValue as the limit means trimming in AddItem practically never happens.
        /// </summary>
        public ObjectCache() : this(int.MaxValue, "new cache")
        {

        }


        public ObjectCache(int maxitems, string name)
        {
            this._name = name;
            this._maxItems = maxitems;
        }

        /// <summary>
        /// A plain public method, not an IDisposable implementation, so it runs only when called
        /// explicitly; every value that is IDisposable is disposed before the dictionary is
        /// cleared.
        /// </summary>
        public void Dispose()
        {
            foreach (TValue item  in base.Values )
            {
                IDisposable id = item as IDisposable;
                if (id != null) {
                    id.Dispose();
                }
            }
            base.Clear();
        }

       
        private void MakeSpace()
        {
            int i = 0;
            foreach(KeyValuePair<TKey, TValue> kvp in this)
            {
                TValue v;
                if (TryRemove(kvp.Key, out v))
                {
                    IDisposable id = v as IDisposable;
                    if (id != null)
                    {
                        id.Dispose();
                    }
                }
                i++;
                // The count rises for each visited entry, even if another thread removed it first.
                // With _maxItems 10 the loop stops after 5 entries. With _maxItems 1, half is 0
                // and is never reached after the increment, so every entry is removed.
                if (i == _maxItems / 2) { break; }
            }
        }

        public bool AddItem(TKey key, TValue value)
        {
            // The check is strictly greater, so the cache can hold _maxItems + 1 entries before
            // the next add trims it.
            if (this.Count > _maxItems ) { MakeSpace(); }
            if (value != null)
            {
                // Null values are never stored. An existing key keeps its old value and the call
                // returns false.
                return TryAdd(key, value);  
            }
            else
            {
                return false;
            }
        }
        public bool RemoveItem(TKey key)
        {
            TValue oldvalue;
            return TryRemove(key, out oldvalue);
        }
        /// <summary>
        /// A missing key gives default(TValue), which for reference types can't be told apart from
        /// a stored default.
        /// </summary>
        public TValue GetItem(TKey key)
        {
            TValue val;
            if (this.TryGetValue(key, out val)) 
            {
                return val;
            }
            else
            {
                 return default(TValue);
            }
        }
    }
  

 }
