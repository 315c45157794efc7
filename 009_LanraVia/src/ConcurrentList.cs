/*
 * Extends a thread-safe bag with list-like operations. Add drops null items. Insert, Remove and
 * Sort copy the contents to a List, change that copy, then empty the bag and refill it from the
 * copy through Recreate. Find searches a snapshot copy, and SaveList returns one, falling back to
 * an empty list if copying throws.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia
{
    public class ConcurrentList<T> : ConcurrentBag<T> where T : class
    {
        public List<T> SaveList()
        {
            try
            {
                return new List<T>(this.ToArray());
            }
            catch (Exception)
            {
            }

            return new List<T>();
        }

        void WasChanged()
        {
        }

        /// <summary>
        /// Hides the bag's own Add so that a null item is skipped instead of stored.
        /// </summary>
        public new void Add(T item)
        {
            if (item != null)
            {
                base.Add(item);
                WasChanged();
            }
        }

        public void Clear()
        {
            T t;
            while (base.TryTake(out t))
            {
                ;
            }
            WasChanged();
        }

        public void Recreate(List<T> list)
        {
            Clear();
            foreach (T t in list)
            {
                Add(t);
            }

            WasChanged();
        }

        /// <summary>
        /// A position at or beyond the current count appends the item, so Insert(x, 99) on a
        /// three-item bag adds it last.
        /// </summary>
        public void Insert(T item, int position)
        {
            var list = this.ToList();
            if (position < this.Count)
            {
                list.Insert(position, item);
            }
            else
            {
                list.Add(item);
            }
            Recreate(list);
        }

        public new bool Remove(T item)
        {
            var list = this.ToList();
            if (list.Remove(item))
            {
                Recreate(list);
                return true;
            }
            return false;
        }

        public void Sort(Comparison<T> comparer)
        {
            var list = this.ToList();
            list.Sort(comparer);
            Recreate(list);
        }

        public T Find(Predicate<T> match)
        {
            var list = this.ToList();
            return list.Find(match);
        }
    }
}
