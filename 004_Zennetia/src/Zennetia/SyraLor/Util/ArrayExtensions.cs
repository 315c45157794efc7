using System;
using System.Collections.Generic;

namespace Zennetia.SyraLor.Util
{
	/// <summary>
	/// Array helpers written as extension methods, for the callers that use them in that form.
	/// </summary>
	internal static class ArrayExtensions
	{
		/// <summary>Sets every element to value.</summary>
		public static void SetAllTo<T>(this T[] array, T value)
		{
			for (int i = 0; i < array.Length; i++)
				array[i] = value;
		}

		/// <summary>The length elements from start.</summary>
		public static T[] SubArray<T>(this T[] array, int start, int length)
		{
			return ArrayUtils.SubArray(array, start, length);
		}

		/// <summary>All elements but the first.</summary>
		public static T[] Tail<T>(this T[] array)
		{
			return array.Length == 0 ? new T[0] : SubArray(array, 1, array.Length - 1);
		}

		public static T[] ToArray<T>(this IEnumerable<T> items)
		{
			return ArrayUtils.ToArray(items);
		}

		public static TOut[] ConvertAll<TIn, TOut>(this TIn[] array, Func<TIn, TOut> convert)
		{
			var result = new TOut[array.Length];
			for (int i = 0; i < array.Length; i++)
				result[i] = convert(array[i]);
			return result;
		}
	}
}
