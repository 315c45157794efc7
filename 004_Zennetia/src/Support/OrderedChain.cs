/*
 * Keeps a list sorted by a caller-supplied rank, with removal from either end or of a given item.
 */
using System.Collections.Generic;

namespace Support
{
	internal class OrderedChain<T>
	{
		private List<T> items;
		private Combiner<int, T, T> place;

		/// <summary>
		/// place(existing, new) &gt; 0 means the existing item goes after the new one, so equal
		/// ranks keep insertion order.
		/// </summary>
		internal OrderedChain(Combiner<int, T, T> place)
		{
			items = new List<T>();
			this.place = place;
		}

		internal int Count { get { return items.Count; } }

		internal void InsertOrdered(T item)
		{
			// Inserts before the first item that compares greater; if none compares greater, the item goes
			// last.
			int i = items.FindIndex(delegate(T i3) { return place(i3, item) > 0; });
			if (i < 0)
				i = items.Count;
			items.Insert(i, item);
		}

		internal T RemoveFirst()
		{
			// Throws on an empty chain, as does RemoveLast.
			return removeAt(0);
		}

		internal T RemoveLast()
		{
			return removeAt(Count - 1);
		}

		internal bool RemoveItem(T item)
		{
			return items.Remove(item);
		}

		private T removeAt(int index)
		{
			T item = items[index];

			items.RemoveAt(index);

			return item;
		}
	
		internal T[] GetItems()
		{
			// Returns a copy, so changing it does not touch the chain.
			return items.ToArray();
		}
	}
}
