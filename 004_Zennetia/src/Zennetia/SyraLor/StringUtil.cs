using System;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Collections.Generic;
using Support;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    internal static class StringUtil
    {
        public static bool EqualsNormalized(string first, string second)
        {
            return Normalize(first) == Normalize(second);
        }
        public static bool ContainsNormalized(string needle, string haystack)
        {
            // A null needle normalizes to null, and IndexOf then throws.
            return Normalize(haystack).IndexOf(Normalize(needle)) >= 0;
        }

        /// <summary>
        /// Returns a normalized string.
        /// </summary>
        /// <param name="str">String to normalize.</param>
        /// <returns>Normalized string.</returns>
        [Unobfuscated]
        public static string Normalize(string str)
        {
            NormalizeInPlace(ref str);
            return str;
        }
        
        public static bool IsBlank(string input)
        {
            if(string.IsNullOrEmpty(input)) return true;
            // A string made only of whitespace also counts as blank.
            if(string.IsNullOrEmpty(input.Trim())) return true;
            return false;
        }
        /// <summary>
        /// Conacts the message and stacktrace of the exception.
        /// </summary>
        /// <param name="exception">Exception.</param>
        /// <returns>Message and stacktrace.</returns>
        public static string DescribeException(Exception exception)
        {
            // A null exception throws here, whereas DescribeExceptionChain returns an empty string
            // for null.
            return string.Format ("{0}\n{1}", exception.Message, exception.StackTrace);
        }

        /// <summary>
        /// Recurses the inner exceptions to produce a string with all the exceptions in a nested tree.
        /// </summary>
        /// <param name="e">Exception to serialze.</param>
        /// <returns>Message and stacktrace of this exception and inner exceptions.</returns>
        public static string DescribeExceptionChain(Exception e)
        {
            if (e == null) return string.Empty;

            // There is no separator between one exception and its inner exception.
            return e.Message + " Stacktrace: " + e.StackTrace + DescribeExceptionChain(e.InnerException);
        }
        
        /// <summary>
        /// Removes any accents from latin strings.
        /// </summary>
        /// <param name="str">String to remove accents from.</param>
        public static string StripDiacritics(string str)
        {
            int orgPos = 0;
            //Normalize let's us split all combining glyphs, to do it we need to non latin to be in composed form
            string formD = str.Normalize(NormalizationForm.FormD);
            StringBuilder finalString = new StringBuilder();
            // orgPos counts characters kept from the decomposed text. The loop walks the whole
            // decomposed text.
            for(int i = 0; i < formD.Length; i++)
            {
                UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(formD[i]);
                // Kana are copied from formD together with their voicing marks, which fall in
                // this range, so FormC below recomposes voiced kana.
                if (formD[i]>= 0x3040 && formD[i]<= 0x30FF)/* Katakana and Hiragana */
                {
                    finalString.Append(formD[i]);
                    orgPos++;
                    continue;
                }
                switch (uc)
                {
                // Combining accents and format characters are dropped, so "é" decomposes to "e"
                // plus an accent and only "e" is kept.
                case UnicodeCategory.NonSpacingMark:
                case UnicodeCategory.Format:
                    break;
                default:
                    finalString.Append(formD[i]);
                    orgPos++;			
                    break;
                }
            }
            //Put all non latin letters in composed form
            return finalString.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Normalized a string in place.
        /// Make the string lower case and removes any accents from latin characters.
        /// </summary>
        /// <param name="str">String to normalize.</param>
        public static void NormalizeInPlace(ref string str)
        {
            // A null or empty input is returned unchanged, so Normalize(null) returns null.
            if (string.IsNullOrEmpty(str))
                return;
            
            // Lowercasing happens before the accents are stripped, and ToLower follows the current
            // culture.
            str = str.ToLower();
            str = StripDiacritics(str);

            // These letters have no decomposed form, so FormD cannot strip them and they are
            // mapped by hand.
            str = str.Replace("ø", "o");
            str = str.Replace("ł", "l");
            str = str.Replace("ʿ", "'");
        }

        public static string Substitute(string input)
        {
            // split the input on any '|' character
            string[] split = input.Split("|".ToCharArray());

            string str = "";

            // indicates whether a '$' has been placed yet
            bool set = false;

            // loop through the inputs
            foreach (string s in split)
            {
                // Empty segments, such as those between two adjacent '|' characters, are dropped.
                if (s.Length > 0)
                {
                    // found a '$' so replace it with an empty string.
                    // only replace the first occurrence of '$' found
                    if (s[0] == '$')
                    {
                        // Only the first '$' segment expands. Every later one is copied back with
                        // its '|' delimiters, so the result can be substituted again.
                        if (!set)
                        {
                            set = true;
                        }
                        else
                        {
                            str += "|" + s + "|";
                        }
                    }
                    else
                    {
                        str += s;
                    }
                }
            }
            return str;
        }

        public static string Substitute(string input, int num)
        {
            return Substitute(input, num, num, false);
        }

        public static string Substitute(string input, int start, int end, bool startIsLargerThanEnd)
        {
            // split the input on any '|' character
            string[] split = input.Split("|".ToCharArray());

            string str = "";

            // indicates whether a '$' has been placed yet.
            bool set = false;

            // loop through the inputs
            foreach (string s in split)
            {
                if (s.Length > 0)
                {
                    // found a '$' so replace it with the input number.
                    // only replace the first occurrence of '$' found
                    if (s[0] == '$')
                    {
                        if (!set)
                        {
                            set = true;

                            // check whether the starting number is greater than the ending number
                            // so we loop downwards instead of upwards
                            if (startIsLargerThanEnd)
                            {
                                // When start is less than end in this direction, or greater than
                                // end in the other, the loop runs zero times and the '$' segment
                                // vanishes.
                                for (int i = start; i >= end; i--)
                                {
                                    // Every '#' in the segment becomes the number, and the '$'
                                    // marker is removed. With start 1 and end 3, "|$a#|" gives
                                    // "a1a2a3".
                                    str += s.Replace("#", i.ToString()).Replace("$", "");
                                }
                            }
                            else
                            {
                                for (int i = start; i <= end; i++)
                                {
                                    str += s.Replace("#", i.ToString()).Replace("$", "");
                                }
                            }
                        }
                        else
                        {
                            str += "|" + s + "|";
                        }
                    }
                    else
                    {
                        str += s;
                    }
                }
            }
            return str;
        }

        public static string Substitute(string input, object[] array)
        {
            // split the input on any '|' character
            string[] split = input.Split("|".ToCharArray());

            string str = "";

            // indicates whether a '$' has been placed yet.
            bool set = false;

            // loop through the items
            foreach (string s in split)
            {
                if (s.Length > 0)
                {
                    // found a '$' so replace it with the input array items.
                    // only replace the first occurrence of '$' found
                    if (s[0] == '$')
                    {
                        if (!set)
                        {
                            set = true;
                            // Null items are skipped and produce no copy of the segment.
                            foreach (object item in array)
                            {
                                if (item != null)
                                {
                                    str += s.Replace("#", item.ToString()).Replace("$", "");
                                }
                            }
                        }
                        else
                        {
                            str += "|" + s + "|";
                        }
                    }
                    else
                    {
                        str += s;
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// For the input string, returns the string with its last character
        /// incremented by one, e.g. ABC returns ABD, aaa returns aab.
        /// </summary>
        public static string LexicalIncrement(string input)
        {
            if (input.Length < 1)
                return "";
            char last = input[input.Length - 1];
            last++;
            char[] chars = input.ToCharArray();
            chars[input.Length - 1] = last;
            return new string(chars);
        }


        public static string EscapeSingleQuotes(string input)
        {
            return input.Replace("'", "''");
        }

        public static void ForEachOccurrence(string needle, string haystack, Predicate<int> function)
        {
            // An empty needle matches at every index. The callback must return false to stop, or
            // the loop never ends.
            for (int idx = 0; idx < haystack.Length;)
            {
                int nextIDx = haystack.IndexOf(needle, idx);
                if (nextIDx < 0)
                    return;
                if (!function(nextIDx))
                    return;
                // The search resumes after the match, so overlapping occurrences are not reported.
                idx = nextIDx + needle.Length;
            }
        }


        public static IntPtr ToNativeUtf8(string str, out int length)
        {
            if (str == null)
            {
                length = 0;
                return IntPtr.Zero;
            }
            int bufferSize = Encoding.UTF8.GetByteCount(str);
            // One extra byte holds the terminating zero. The length reported through out excludes
            // it.
            byte[] bytes = new byte[bufferSize + 1];
            Encoding.UTF8.GetBytes(str, 0, str.Length, bytes, 0 );
            bytes[bufferSize] = 0; 
            // The caller owns this HGlobal block and must release it with Marshal.FreeHGlobal.
            IntPtr retvalHandle = Marshal.AllocHGlobal(bufferSize + 1);
            Marshal.Copy(bytes, 0, retvalHandle, bufferSize + 1);
            length = bufferSize;
            // copy to an unmanaged memory allocatted pointer
            return retvalHandle;
        }
        public static IntPtr ToNativeUtf8(string str)
        {
            int dummy = 0;
            return ToNativeUtf8(str, out dummy);
        }
        

        internal static int GetNativeStringLength(IntPtr cString)
        {
            int length = 0;
            // The scan stops at the first zero byte, so the input must be zero-terminated.
            while (Marshal.ReadByte(cString) != 0)
            {
                ++length;
                // The address is moved with the integer width of the current process.
                if (IntPtr.Size == 4)
                    cString = new IntPtr(cString.ToInt32() + 1);
                else
                    cString = new IntPtr(cString.ToInt64() + 1);
            }

            return length;
        }
        public static string FromNativeUtf8(IntPtr cString)
        {
            
            if (cString == IntPtr.Zero) return string.Empty;
            int length = GetNativeStringLength(cString);
            return FromNativeUtf8(cString, length);
        }
        public static string FromNativeUtf8(IntPtr cString, int length)
        {
            if (cString == IntPtr.Zero || length == 0) return string.Empty;
            byte[] bytes = new byte[length];
            Marshal.Copy(cString, bytes, 0, length);
            // Invalid UTF-8 sequences are decoded as replacement characters.
            return Encoding.UTF8.GetString(bytes, 0, length);
        }
        public static string FromNativeUtf8Advance(IntPtr cString, out IntPtr next)
        {
            if (cString == IntPtr.Zero) { next = cString; return string.Empty; }
            int length = GetNativeStringLength(cString);
            // next skips the terminator and points at the next packed string in the buffer.
            next = new IntPtr(cString.ToInt64() + length + 1);
            return FromNativeUtf8(cString, length);
        }

        /// <summary>
        /// The raw pointer is wrapped as a stringId and resolved in the same way as a gb_string.
        /// </summary>
        public static string ResolveSyraLorString(IntPtr stringInput) { return ResolveSyraLorString(new GBMarshalHelper.gb_string(){ stringId = stringInput }); }
        public static string ResolveSyraLorString(IntPtr stringInput, int length) { return ResolveSyraLorString(new GBMarshalHelper.gb_string() { stringId = stringInput }, length); }
        public static string ResolveSyraLorString(GBMarshalHelper.gb_string stringInput) 
        {
            if (stringInput.stringId == IntPtr.Zero) return string.Empty;
            // The returned pointer is read as a zero-terminated UTF-8 string.
            IntPtr begin =  NativeBindings.CreateNativeString(stringInput);
            return FromNativeUtf8(begin);
        }
        public static string ResolveSyraLorString(GBMarshalHelper.gb_string stringInput, int length) 
        {
            if (stringInput.stringId == IntPtr.Zero) return "";
            IntPtr begin = NativeBindings.CreateNativeString(stringInput);
            // The length is taken in bytes, not characters.
            return FromNativeUtf8(begin, length);
        }


        public static bool ContainsText(string haystack, string needle) { return haystack.IndexOf(needle) >= 0; }
        /// <summary>
        /// The comparison is ordinal and ignores case, so accents still count as different
        /// characters.
        /// </summary>
        public static bool ContainsIgnoreCase(string haystack, string needle) { return haystack.IndexOf(needle, StringComparison.OrdinalIgnoreCase) >= 0; }

        public static string GetMD5String(string input) { return GetMD5String(Encoding.UTF8.GetBytes(input)); }

        [Unobfuscated]
        public static string GetMD5String(byte[] bytes)
        {
            // A new MD5 instance is created on every call.
            byte[] hash = MD5.Create().ComputeHash(bytes);
            StringBuilder sb = new StringBuilder();
            // Do this without a formatter, or heap allocations are 
            // needed for each byte, and this is a hot spot
            foreach (byte c in hash)
            {
                // Each byte becomes two letters from 'A' to 'P', low nibble first; 0x3C gives
                // "MD". A 16-byte hash always yields 32 uppercase letters, which are not hex
                // digits.
                sb.Append((char)(0x41 + ((c >> 0) & 0xf)));
                sb.Append((char)(0x41 + ((c >> 4) & 0xf)));
            }
            return sb.ToString();
        }

        public static IEnumerable<string> ConsecutiveDistinct(IList<string> list) { return ConsecutiveDistinct(list, true); }
        public static IEnumerable<string> ConsecutiveDistinct(IList<string> list, bool includeRepeated)
        {
            string lastItem = null;
            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                // An item equal to the previous one is still yielded when it is the list's last
                // element. Null or empty items are never yielded.
                if (!string.IsNullOrEmpty(item) &&
                    (item != lastItem || i == list.Count - 1))
                {
                    lastItem = item;
                    yield return item;
                    continue;
                }

                // When repeats are excluded, a repeat clears lastItem, so the third of three equal
                // items is yielded again. A non-repeated skipped item, which here is only null or
                // empty, becomes the new lastItem.
                if (!includeRepeated)
                {
                    if (item == lastItem)
                        lastItem = null;
                    else
                        lastItem = item;
                }
            }
            yield break;
        }
    }
}
