/*
 * Maps keys to values that are held only through weak references, so a value can be
 * garbage-collected while its key stays in the dictionary until it is pruned. Add prunes dead
 * entries once the count passes 80% of an allowance, and TryGetValue drops any entry whose target
 * has already been collected.
 */
using System;
using System.Collections.Generic;

namespace Support
{
	internal class WeakValueCache<K, V>
	{
		private const int defaultCapacity = 100;
		private const double relativeFill = 0.8;
		private Dictionary<K, WeakReference> weakRefs = new Dictionary<K, WeakReference>();
		private int currentAllowance;

		#region Constructors

		internal WeakValueCache() : this(defaultCapacity)
		{
		}

		internal WeakValueCache(int maxWeakRefs)
		{
			this.weakRefs = new Dictionary<K, WeakReference>();
			this.currentAllowance = maxWeakRefs;
		}

		#endregion Constructors

		#region Behaviour

		public void Add(K key, V value)
		{
			// Dead entries are pruned once the count exceeds 80% of the allowance.
			if (weakRefs.Count > currentAllowance * relativeFill)
			{
				foreach (K item in new List<K>(weakRefs.Keys))
				{
					WeakReference wr = weakRefs[item];
					if (!wr.IsAlive)
					{
						weakRefs.Remove(item);
					}
				}
			}
			if (weakRefs.Count > currentAllowance * relativeFill)
			{
				// The allowance grows only when pruning did not bring the count back under the
				// threshold. For example, with an allowance of 100 and 81 live entries, it becomes
				// 200 and the next threshold is 160.
				currentAllowance *= 2;
			}
			// Dictionary.Add throws on a duplicate key, even when the existing entry's target is
			// dead and has not been pruned yet.
			weakRefs.Add(key, new WeakReference(value));
		}

		public bool Remove(K key)
		{
			return weakRefs.Remove(key);
		}

		public bool TryGetValue(K key, out V value)
		{
			WeakReference weakRef;
			if (weakRefs.TryGetValue(key, out weakRef))
			{
				value = (V)weakRef.Target;
				if (value != null)
				{
					return true;
				}
				Remove(key);
			}
			value = default(V);
			return false;
		}

		#endregion Behaviour
	}
}
