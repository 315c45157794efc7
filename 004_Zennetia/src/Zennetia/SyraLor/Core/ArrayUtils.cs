using System;
using System.Collections;
using System.Collections.Generic;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Array and sequence helpers used across the library (the code targets frameworks without
    /// LINQ, so these stand in for it). Every helper that returns a collection returns a new array.
    /// </summary>
    internal static partial class ArrayUtils
    {
        /// <summary>
        /// Eager: the source is enumerated once, here, and later changes to it do not affect the
        /// returned array.
        /// </summary>
        public static TOut[] ConvertAll<TIn, TOut>(IEnumerable<TIn> source, Converter<TIn, TOut> converter)
        {
            var result = new List<TOut>();
            foreach (var item in source)
                result.Add(converter(item));
            return result.ToArray();
        }

        public static IntPtr[] ConvertAllToNative<T>(IEnumerable<T> source, Converter<T, IntPtr> converter)
        {
            return ConvertAll(source, converter);
        }

        public static T[] FindAll<T>(IEnumerable<T> source, Predicate<T> match)
        {
            var result = new List<T>();
            foreach (var item in source)
                if (match(item))
                    result.Add(item);
            return result.ToArray();
        }

        /// <summary>
        /// Returns default(T) when nothing matches. For value types, that cannot be told apart from
        /// a match equal to the default.
        /// </summary>
        public static T Find<T>(IEnumerable<T> source, Predicate<T> match)
        {
            foreach (var item in source)
                if (match(item))
                    return item;
            return default(T);
        }

        /// <summary>
        /// The result is the position in enumeration order, or -1 when nothing matches.
        /// </summary>
        public static int FindIndex<T>(IEnumerable<T> source, Predicate<T> match)
        {
            int i = 0;
            foreach (var item in source)
            {
                if (match(item))
                    return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Uses EqualityComparer&lt;T&gt;.Default, so null items compare equal to a null value.
        /// </summary>
        public static bool Contains<T>(IEnumerable<T> source, T value)
        {
            var comparer = EqualityComparer<T>.Default;
            foreach (var item in source)
                if (comparer.Equals(item, value))
                    return true;
            return false;
        }

        public static bool Exists<T>(IEnumerable<T> source, Predicate<T> match)
        {
            foreach (var item in source)
                if (match(item))
                    return true;
            return false;
        }

        public static bool Any<T>(IEnumerable<T> source, Predicate<T> match)
        {
            return Exists(source, match);
        }

        /// <summary>
        /// True on an empty sequence.
        /// </summary>
        public static bool All<T>(IEnumerable<T> source, Predicate<T> match)
        {
            foreach (var item in source)
                if (!match(item))
                    return false;
            return true;
        }

        public static int Count<T>(IEnumerable<T> source, Predicate<T> match)
        {
            int n = 0;
            foreach (var item in source)
                if (match(item))
                    n++;
            return n;
        }

        public static T[] ToArray<T>(IEnumerable<T> source)
        {
            return new List<T>(source).ToArray();
        }

        public static bool IsNullOrEmpty<T>(ICollection<T> source)
        {
            return source == null || source.Count == 0;
        }

        public static T[] Concat<T>(IEnumerable<T> first, IEnumerable<T> second)
        {
            var result = new List<T>(first);
            result.AddRange(second);
            return result.ToArray();
        }

        /// <summary>A new array with the item in front of the others.</summary>
        public static T[] Insert<T>(T item, IEnumerable<T> source)
        {
            var result = new List<T> { item };
            result.AddRange(source);
            return result.ToArray();
        }

        public static T[] Cast<T>(IEnumerable source)
        {
            var result = new List<T>();
            foreach (var item in source)
                result.Add((T)item);
            return result.ToArray();
        }

        public static T[] OfType<T>(IEnumerable source)
        {
            var result = new List<T>();
            foreach (var item in source)
                if (item is T)
                    result.Add((T)item);
            return result.ToArray();
        }

        /// <summary>
        /// The first item seeds the accumulator. A single item is returned without calling func,
        /// and an empty sequence throws. For example, [1,2,3] with + gives (1+2)+3 = 6.
        /// </summary>
        public static T Aggregate<T>(IEnumerable<T> source, Func<T, T, T> func)
        {
            bool first = true;
            T acc = default(T);
            foreach (var item in source)
            {
                acc = first ? item : func(acc, item);
                first = false;
            }
            if (first)
                throw new InvalidOperationException("Sequence contains no elements");
            return acc;
        }

        /// <summary>The largest value the selector gives over the items.</summary>
        public static TKey Max<T, TKey>(IEnumerable<T> source, Func<T, TKey> selector)
        {
            var comparer = Comparer<TKey>.Default;
            bool first = true;
            TKey max = default(TKey);
            foreach (var item in source)
            {
                var key = selector(item);
                // Only a strictly greater key replaces max, so among equal keys the first one's
                // key is kept.
                if (first || comparer.Compare(key, max) > 0)
                    max = key;
                first = false;
            }
            if (first)
                throw new InvalidOperationException("Sequence contains no elements");
            return max;
        }

        /// <summary>Sorted copy by the key; equal keys keep their order.</summary>
        public static T[] SortBy<T, TKey>(IEnumerable<T> source, Func<T, TKey> key)
        {
            var comparer = Comparer<TKey>.Default;
            // The key function runs on every comparison, not once per item, so it should be cheap
            // and give the same result each time.
            return StableSort(ToArray(source), (a, b) => comparer.Compare(key(a), key(b)));
        }

        /// <summary>Sorted copy; equal items keep their order (insertion merge).</summary>
        public static T[] StableSort<T>(IEnumerable<T> source, Comparison<T> comparison)
        {
            var items = ToArray(source);
            var index = new int[items.Length];
            for (int i = 0; i < index.Length; i++)
                index[i] = i;
            // Array.Sort is not stable. Breaking ties by original index makes it stable. For
            // example, [b1, a, b2] sorted by letter gives [a, b1, b2].
            Array.Sort(index, (a, b) =>
            {
                int c = comparison(items[a], items[b]);
                return c != 0 ? c : a.CompareTo(b);
            });
            return Array.ConvertAll(index, i => items[i]);
        }

        public static T[] Distinct<T>(IEnumerable<T> source)
        {
            // Keeps the first occurrence of each item in source order, using the default comparer.
            var seen = new HashSet<T>();
            var result = new List<T>();
            foreach (var item in source)
                if (seen.Add(item))
                    result.Add(item);
            return result.ToArray();
        }

        /// <summary>Drops later items whose key equals the key of an earlier one.</summary>
        public static T[] RemoveDuplicates<T, TKey>(IEnumerable<T> source, Func<T, TKey> key)
        {
            var seen = new HashSet<TKey>();
            var result = new List<T>();
            foreach (var item in source)
                if (seen.Add(key(item)))
                    result.Add(item);
            return result.ToArray();
        }

        /// <summary>
        /// A count of zero or less gives an empty array. With a positive count, one item past count
        /// is pulled from the source before the loop breaks.
        /// </summary>
        public static T[] Take<T>(IEnumerable<T> source, int count)
        {
            var result = new List<T>();
            foreach (var item in source)
            {
                if (result.Count >= count)
                    break;
                result.Add(item);
            }
            return result.ToArray();
        }

        /// <summary>
        /// A count of zero or less skips nothing.
        /// </summary>
        public static T[] Skip<T>(IEnumerable<T> source, int count)
        {
            var result = new List<T>();
            int i = 0;
            foreach (var item in source)
                if (i++ >= count)
                    result.Add(item);
            return result.ToArray();
        }

        public static T[] SubArray<T>(T[] source, int start, int length)
        {
            var result = new T[length];
            // Array.Copy throws when start and length reach past the end of source.
            Array.Copy(source, start, result, 0, length);
            return result;
        }

        /// <summary>
        /// Reverses a copy and leaves the input list untouched.
        /// </summary>
        public static IList<T> Reverse<T>(IList<T> list)
        {
            var result = new List<T>(list);
            result.Reverse();
            return result;
        }

        /// <summary>
        /// Returns null both for an empty sequence and when the first item is null.
        /// </summary>
        public static T FirstOrNull<T>(IEnumerable<T> source) where T : class
        {
            foreach (var item in source)
                return item;
            return null;
        }

        public static void ForEach<T>(IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>Calls the function with each index of the array and collects the results.</summary>
        public static TOut[] ForeachIndexIn<T, TOut>(T[] source, Func<int, TOut> func)
        {
            var result = new TOut[source.Length];
            for (int i = 0; i < source.Length; i++)
                result[i] = func(i);
            return result;
        }

        /// <summary>True when both are null, or both hold equal items in the same order.</summary>
        public static bool Equals<T>(IList<T> a, IList<T> b)
        {
            if (a == null || b == null)
                return a == null && b == null;
            if (a.Count != b.Count)
                return false;
            var comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < a.Count; i++)
                if (!comparer.Equals(a[i], b[i]))
                    return false;
            return true;
        }

        public static bool AreEqual<T>(IList<T> a, IList<T> b)
        {
            return Equals(a, b);
        }

        /// <summary>True when the two sequences share an item.</summary>
        public static bool Intersects<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            // a is read in full into a set. b is read only until the first shared item.
            var set = new HashSet<T>(a);
            foreach (var item in b)
                if (set.Contains(item))
                    return true;
            return false;
        }
    }
}
