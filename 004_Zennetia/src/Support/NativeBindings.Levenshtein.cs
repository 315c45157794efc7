using System;
using System.Runtime.InteropServices;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;

namespace Support
{
    /// <summary>
    /// Wrappers of the native word-Levenshtein matcher that Indexes.WordLevenshtein uses.
    /// </summary>
    internal partial class NativeBindings
    {
        /// <summary>
        /// Returns a native matcher handle for GetWordLevenshteinDistance, to be released through
        /// FreeWordLevenshteinMatcher. A null query is sent as an empty string.
        /// </summary>
        internal static IntPtr CreateWordLevenshteinMatcher(string query, int maxEditDistance, int missingWordCost, int extraWordCost)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            // The UTF-8 copy lives in unmanaged memory, so the finally block frees it even when
            // the native call or the error check throws.
            var text = StringUtil.ToNativeUtf8(query ?? string.Empty);
            try
            {
                GBError error;
                IntPtr errorDetail;
                var result = CreateWordLevenshtein(text, maxEditDistance, missingWordCost, extraWordCost, out error, out errorDetail);
                NativeErrorChecker.CheckErrors(error, errorDetail);
                return result;
            }
            finally
            {
                Marshal.FreeHGlobal(text);
            }
        }

        /// <summary>
        /// A null test string is compared as an empty one. The matcher must come from
        /// CreateWordLevenshteinMatcher and must not have been freed yet.
        /// </summary>
        internal static int GetWordLevenshteinDistance(IntPtr matcher, string test)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            var text = StringUtil.ToNativeUtf8(test ?? string.Empty);
            try
            {
                GBError error;
                IntPtr errorDetail;
                var result = WordLevenshteinGetDistance(matcher, text, out error, out errorDetail);
                NativeErrorChecker.CheckErrors(error, errorDetail);
                return result;
            }
            finally
            {
                Marshal.FreeHGlobal(text);
            }
        }

        internal static void FreeWordLevenshteinMatcher(IntPtr matcher)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            FreeWordLevenshtein(matcher, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }
    }
}
