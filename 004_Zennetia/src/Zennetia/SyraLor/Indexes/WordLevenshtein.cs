using System;
using Support;

namespace Zennetia.SyraLor.Indexes
{
    /// <summary>
    /// A word-by-word edit distance to a query, held by the native engine. SQL reaches it through
    /// the wordlevenshtein(column, id) function with the Id of this matcher.
    /// </summary>
    public class WordLevenshtein : IDisposable
    {
        private IntPtr native;

        public WordLevenshtein(string query, int maxEditDistance, int missingWordCost, int extraWordCost)
        {
            native = NativeBindings.CreateWordLevenshteinMatcher(query, maxEditDistance, missingWordCost, extraWordCost);
        }

        /// <summary>
        /// The number SQL uses to find this matcher.
        /// </summary>
        public long Id
        {
            get { return native.ToInt64(); }
        }

        /// <summary>
        /// The distance of the text to the query.
        /// </summary>
        public int GetDistance(string text)
        {
            if (native == IntPtr.Zero)
                throw new ObjectDisposedException("WordLevenshtein");
            return NativeBindings.GetWordLevenshteinDistance(native, text);
        }

        public void Dispose()
        {
            if (native != IntPtr.Zero)
                NativeBindings.FreeWordLevenshteinMatcher(native);
            native = IntPtr.Zero;
        }
    }
}
