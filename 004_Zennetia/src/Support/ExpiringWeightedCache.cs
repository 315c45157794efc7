using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Util;

namespace Support
{
	/// <summary>
	/// Keyed cache where each item expires timeToLive after its last store or renewing read. The
	/// total weight is kept near maximumWeight by evicting the soonest-expiring items, but only
	/// those untouched for longer than minimumLifetime. Public mutators lock on this instance.
	/// </summary>
	internal class ExpiringWeightedCache<TKey, TValue> : IDictionary<TKey, TValue>
	{
		private readonly TimeSpan minimumLifetime;
		private readonly TimeSpan timeToLive;
		private readonly int maximumWeight;
		private readonly Function<DateTime> getNow;
		private readonly Combiner<int, TKey, TValue> weightFunction;

		/// <summary>
		/// Expiry is null only between Unschedule and the next Touch. Every entry in the entries
		/// dictionary is expected to have a value.
		/// </summary>
		private class Entry
		{
			public DateTime? Expiry;
			public int Weight;
			public TValue Value;
		}

		/// <summary>
		/// Written only through the compare-and-swap loops below, so subscribing never takes the
		/// cache lock.
		/// </summary>
		private EventHandler<ValueEventArgs<TValue>> itemRemoved = default(EventHandler<ValueEventArgs<TValue>>);


		internal event EventHandler<ValueEventArgs<TValue>> ItemRemoved
		{
			add
			{
				// Delegates are immutable, so the combined list is built aside and swapped in. If
				// another thread swapped first, CompareExchange returns that newer list and the
				// loop retries on it, so no subscription is lost.
				EventHandler<ValueEventArgs<TValue>> current, previous;
				current = itemRemoved;
				do
				{
					previous = current;
					var combined = (EventHandler<ValueEventArgs<TValue>>)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref itemRemoved, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				// Same retry loop as add. Delegate.Remove of a handler that is not subscribed
				// leaves the list unchanged.
				EventHandler<ValueEventArgs<TValue>> current, previous;
				current = itemRemoved;
				do
				{
					previous = current;
					var combined = (EventHandler<ValueEventArgs<TValue>>)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref itemRemoved, combined, previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Sum of Weight over all entries. It is updated with every insert, replace and removal so
		/// that MakeRoom can compare without rescanning.
		/// </summary>
		private int totalWeight = default(int);

		private readonly Dictionary<TKey, Entry> entries = new Dictionary<TKey, Entry>();
		/// <summary>
		/// Maps each expiry instant to the keys due then. A set is used because several keys can be
		/// touched at the same clock reading. Each key appears in exactly one slot, the one equal
		/// to its entry's Expiry, and empty slots are removed so the first slot is always a real
		/// oldest item.
		/// </summary>
		private readonly SortedDictionary<DateTime, Set<TKey>> expiryIndex = new SortedDictionary<DateTime, Set<TKey>>();

		public ExpiringWeightedCache(TimeSpan minimumLifetime, TimeSpan timeToLive, int maximumWeight, Combiner<int, TKey, TValue> weightFunction, Function<DateTime> getNow)
		{
			this.minimumLifetime = minimumLifetime;
			this.timeToLive = timeToLive;
			this.maximumWeight = maximumWeight;
			this.getNow = getNow;
			this.weightFunction = weightFunction;
		}

		/// <summary>
		/// Calls to this method are dropped entirely from builds without DEBUG.
		/// </summary>
		[Conditional("DEBUG")]
		private void AssertValid()
		{
			Validate();
		}

		/// <summary>
		/// Throws if entries and expiryIndex disagree in either direction. A key with a null Expiry
		/// also fails the check.
		/// </summary>
		internal void Validate()
		{
			foreach (var pair in entries)
			{
				if (!expiryIndex[pair.Value.Expiry.Value].Contains(pair.Key))
				{
					throw new InvalidOperationException();
				}
			}
			foreach (var slot in expiryIndex)
			{
				foreach (var key in slot.Value)
				{
					if (entries[key].Expiry != slot.Key)
					{
						throw new InvalidOperationException();
					}
				}
			}
		}

		/// <summary>
		/// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		public void Clear()
		{
			lock (this)
			{
				// No ItemRemoved notifications are raised for the items cleared here.
				entries.Clear();
				expiryIndex.Clear();
				totalWeight = 0;
			}
		}

		/// <summary>
		/// Gets the element with the specified key if it has not expired, and renews its expiry.
		/// </summary>
		/// <returns>
		/// The element with the specified key. If the key is not found or the element has expired, the default value is returned.
		/// </returns>
		/// <param name="key">The key of the element to get.</param>
		/// <exception cref="T:System.ArgumentNullException">key is null.</exception>
		public TValue GetUnexpired(TKey key)
		{
			lock (this)
			{
				Entry item;
				if (entries.TryGetValue(key, out item))
				{
					DateTime now = getNow();
					// The comparison is lifted over DateTime?. An item whose expiry equals now
					// still counts as live.
					if (item.Expiry >= now)
					{
						Touch(key, item);
						return item.Value;
					}
					else
					{
						// An expired item found on read is removed here, which raises ItemRemoved.
						Remove(key);
					}
				}
				return default(TValue);
			}
		}

		/// <summary>
		/// Sets the value for a key.
		/// </summary>
		/// <param name="key">The key associated with the specified value.</param>
		/// <param name="value">The value for the key.</param>
		public void Store(TKey key, TValue value)
		{
			lock (this)
			{
				// Expired items are dropped first, so they free their weight before any live item
				// is considered for eviction.
				RemoveExpired();

				int weight = weightFunction(key, value);
				// The room needed is the full new weight, even when the key is being replaced. The
				// old weight is still counted at this point. MakeRoom may stop early, so the total
				// can end above maximumWeight.
				MakeRoom(weight);

				Entry item;
				if (entries.TryGetValue(key, out item))
				{
					// The old weight is subtracted before the new weight is added, which keeps
					// totalWeight equal to the sum over entries.
					totalWeight -= item.Weight;
				}
				else
				{
					entries[key] = item = new Entry();
				}
				item.Weight = weight;
				item.Value = value;
				totalWeight += item.Weight;
				Touch(key, item);
			}
		}

		private void Touch(TKey key, Entry entry)
		{
			if (entry.Expiry.HasValue)
			{
				// The key's old slot is cleared first, so the key is never listed under two expiry
				// instants.
				Unschedule(key, entry);
			}
			// Every touch resets the full timeToLive from the current clock. Reading an item
			// therefore pushes it back in eviction order.
			entry.Expiry = getNow() + timeToLive;
			Set<TKey> keys;
			if (expiryIndex.TryGetValue(entry.Expiry.Value, out keys))
			{
				keys.Add(key);
				return;
			}
			expiryIndex[entry.Expiry.Value] = new Set<TKey>(){key};
		}

		private void Unschedule(TKey key, Entry entry)
		{
			if (entry.Expiry.HasValue)
			{
				expiryIndex[entry.Expiry.Value].Remove(key);
				if (expiryIndex[entry.Expiry.Value].Count == 0)
				{
					// An emptied slot is dropped so TryPeekOldest never lands on a slot with no
					// keys.
					expiryIndex.Remove(entry.Expiry.Value);
				}
				entry.Expiry = null;
			}
		}

		/// <summary>
		/// Removes the element with the specified key from the <see cref="T:System.Collections.Generic.IDictionary`2"/>.
		/// </summary>
		/// <returns>
		/// true if the element is successfully removed; otherwise, false.  This method also returns false if <paramref name="key"/> was not found in the original <see cref="T:System.Collections.Generic.IDictionary`2"/>.
		/// </returns>
		/// <param name="key">The key of the element to remove.</param><exception cref="T:System.ArgumentNullException"><paramref name="key"/> is null.</exception>
		public bool Remove(TKey key)
		{
			lock (this)
			{
				Entry item;
				if (entries.TryGetValue(key, out item))
				{
					// Weight, entries and expiryIndex are all updated before listeners run, so a
					// handler sees a consistent cache.
					totalWeight -= item.Weight;
					entries.Remove(key);
					Unschedule(key, item);

					// The handler is copied to a local so a concurrent unsubscribe cannot null it
					// between the check and the call. Handlers run while the lock is held.
					var handler = itemRemoved;
					if (handler != null)
						handler(this, new ValueEventArgs<TValue>(){Value = item.Value});
					return true;
				}
				return false;
			}
		}

		private void RemoveExpired()
		{
			lock (this)
			{
				DateTime now = getNow();
				while (expiryIndex.Count > 0)
				{
					TKey key;
					DateTime expiry;
					if (TryPeekOldest(out key, out expiry))
					{
						if (expiry >= now)
						{
							return;
						}
						else
						{
							// If the peeked key cannot be removed, the loop stops instead of
							// spinning on the same key.
							if (!Remove(key))
							{
								return;
							}
						}
					}
				}
			}
		}

		private void MakeRoom(int weight)
		{
			lock (this)
			{
				DateTime now = getNow();
				// Items are evicted in expiry order, which is also last-use order because every
				// touch adds the same timeToLive.
				while (totalWeight + weight > maximumWeight)
				{
					TKey key;
					DateTime expiry;
					if (!TryPeekOldest(out key, out expiry))
					{
						return;
					}
					// Each expiry was set as the last use plus timeToLive, so subtracting
					// timeToLive recovers the last use. For example, with timeToLive at 10 min and
					// minimumLifetime at 2 min, an expiry of 12:10 gives a last use of 12:00. That
					// item is evictable only after 12:02.
					DateTime lastAccess = expiry - timeToLive;
					if (now <= lastAccess + minimumLifetime)
					{
						// The oldest item is still too young, so no later item can qualify either,
						// and eviction stops.
						return;
					}
					else
					{
						Remove(key);
					}
				}
			}
		}

		/// <summary>
		/// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <returns>
		/// The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </returns>
		public int Count
		{
			get { return entries.Count; }
		}

		/// <summary>
		/// Gets the current size of the cache
		/// </summary>
		public int Weight
		{
			get { return totalWeight; }
		}

		/// <summary>
		/// The caller must hold the lock. SortedDictionary enumerates in ascending key order, so
		/// the first slot holds the earliest expiry. Within that slot any key may be returned.
		/// </summary>
		private bool TryPeekOldest(out TKey key, out DateTime expiry)
		{
			if (expiryIndex.Count == 0)
			{
				key = default(TKey);
				expiry = default(DateTime);
				return false;
			}
			var slotEnumerator = expiryIndex.GetEnumerator();
			slotEnumerator.MoveNext();
			var keyEnumerator = slotEnumerator.Current.Value.GetEnumerator();
			keyEnumerator.MoveNext();
			key = keyEnumerator.Current;
			expiry = slotEnumerator.Current.Key;
			return true;
		}

		public TValue PopOldest()
		{
			lock (this)
			{
				TKey key;
				DateTime expiry;
				if (TryPeekOldest(out key, out expiry))
				{
					// The value is read through the indexer, which renews the item's expiry and
					// returns default for an expired item.
					var value = this[key];
					Remove(key);
					return value;
				}
			}
			return default(TValue);
		}

		#region IDictionary Members

		/// <summary>
		/// Adds the element with the specified key to the <see cref="T:System.Collections.Generic.IDictionary`2"/>.
		/// </summary>
		/// <param name="value">The object to use as the value of the element to add.</param>
		/// <param name="key">The object to use as the key of the element to add.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="key"/> is null.</exception>
		public void Add(TKey key, TValue value)
		{
			Store(key, value);
		}

		/// <summary>
		/// Determines whether the <see cref="T:System.Collections.Generic.IDictionary`2"/> contains an element with the specified key.
		/// </summary>
		/// <returns>
		/// true if the <see cref="T:System.Collections.Generic.IDictionary`2"/> contains an element with the key; otherwise, false.
		/// </returns>
		/// <param name="key">The key to locate in the <see cref="T:System.Collections.Generic.IDictionary`2"/>.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="key"/> is null.</exception>
		public bool ContainsKey(TKey key)
		{
			lock (this)
			{
				return entries.ContainsKey(key);
			}
		}

		/// <summary>
		/// Gets an <see cref="T:System.Collections.Generic.ICollection`1"/> containing the keys of the <see cref="T:System.Collections.Generic.IDictionary`2"/>.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.Generic.ICollection`1"/> containing the keys of the object that implements <see cref="T:System.Collections.Generic.IDictionary`2"/>.
		/// </returns>
		public ICollection<TKey> Keys
		{
			get { return entries.Keys; }
		}

		/// <summary>
		/// Gets the value associated with the specified key.
		/// </summary>
		/// <returns>
		/// true if the object that implements <see cref="T:System.Collections.Generic.IDictionary`2"/> contains an element with the specified key; otherwise, false.
		/// </returns>
		/// <param name="key">The key whose value to get.</param>
		/// <param name="value">When this method returns, the value associated with the specified key, if the key is found; otherwise, the default value for the type of the <paramref name="value"/> parameter. This parameter is passed uninitialized.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="key"/> is null.</exception>
		public bool TryGetValue(TKey key, out TValue value)
		{
			// Unlike the indexer, this method neither checks expiry nor renews the item.
			lock (this)
			{
				value = default(TValue);
				Entry item;
				if (entries.TryGetValue(key, out item))
				{
					value = item.Value;
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets an <see cref="T:System.Collections.Generic.ICollection`1"/> containing the values in the <see cref="T:System.Collections.Generic.IDictionary`2"/>.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.Generic.ICollection`1"/> containing the values in the object that implements <see cref="T:System.Collections.Generic.IDictionary`2"/>.
		/// </returns>
		public ICollection<TValue> Values
		{
			get
			{
				// The values are copied into a snapshot, so later cache changes do not affect the
				// returned collection.
				ICollection<TValue> values = new LinkedList<TValue>();
				foreach (var entry in entries.Values)
				{
					values.Add(entry.Value);
				}
				return values;
			}
		}

		/// <summary>
		/// Gets or sets the element with the specified key.
		/// </summary>
		/// <returns>
		/// The element with the specified key.  If the requested key is not in the cache or has expired then the default value is returned
		/// </returns>
		/// <param name="key">The key of the element to get or set.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="key"/> is null.</exception>
		public TValue this[TKey key]
		{
			get { return GetUnexpired(key); }
			set { Store(key, value); }
		}

		#endregion

		#region ICollection<KeyValuePair<K,V>> Members

		/// <summary>
		/// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
		public void Add(KeyValuePair<TKey, TValue> item)
		{
			Store(item.Key, item.Value);
		}

		/// <summary>
		/// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"/> contains a specific value.
		/// </summary>
		/// <returns>
		/// true if <paramref name="item"/> is found in the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false.
		/// </returns>
		/// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			// Only the key is matched; the value in the pair is ignored.
			return entries.ContainsKey(item.Key);
		}

		/// <summary>
		/// Copies the elements of the <see cref="T:System.Collections.Generic.ICollection`1"/> to an <see cref="T:System.Array"/>, starting at a particular <see cref="T:System.Array"/> index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="T:System.Array"/> that is the destination of the elements copied from <see cref="T:System.Collections.Generic.ICollection`1"/>. The <see cref="T:System.Array"/> must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			foreach (var pair in entries)
			{
				array[arrayIndex++] = new KeyValuePair<TKey, TValue>(pair.Key, pair.Value.Value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
		/// </summary>
		/// <returns>
		/// true if the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only; otherwise, false.
		/// </returns>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <returns>
		/// true if <paramref name="item"/> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false. This method also returns false if <paramref name="item"/> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </returns>
		/// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			return Remove(item.Key);
		}

		#endregion

		#region IEnumerable<KeyValuePair<K,V>> Members

		/// <summary>
		/// Yields stored values directly, with no expiry check, no renewal and no lock.
		/// </summary>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			foreach (var currentEntry in entries)
			{
				yield return new KeyValuePair<TKey, TValue>(currentEntry.Key, currentEntry.Value.Value);
			}
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
