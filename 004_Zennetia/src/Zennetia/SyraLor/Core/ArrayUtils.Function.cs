using System.Collections.Generic;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor
{
    internal static partial class ArrayUtils
    {
        /// <summary>
        /// ConvertAll for the library's own Function delegate (result type first). The optional
        /// capacity makes a lambda argument bind to the Converter overload rather than be ambiguous.
        /// </summary>
        public static TOut[] ConvertAll<TIn, TOut>(IEnumerable<TIn> source, Function<TOut, TIn> converter, int capacity = 0)
        {
            var result = new List<TOut>(capacity);
            foreach (var item in source)
                result.Add(converter(item));
            return result.ToArray();
        }
    }
}
