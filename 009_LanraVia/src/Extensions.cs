/*
 * Extension methods used across the program for strings, byte and float arrays, dates and flag
 * enums. Most string helpers give an empty, unchanged or false result on null or empty input
 * instead of throwing. The case-insensitive comparisons use the current culture. A few helpers
 * build on others: Like on WildCardToRegular, IsWebUrl and the file-type checks on the starts/ends
 * checks, ToHtml on IsHtml, and ClearEventInvocations on GetEventField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;

namespace LanraVia
{
    public static class Extensions
    {

        /// <summary>
        /// Returns the extension with its dot, in lower case, so "Photo.JPG" gives ".jpg". A name
        /// without an extension gives an empty string.
        /// </summary>
        public static string Extension(this string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return string.Empty;
            }
            return Path.GetExtension(file).ToLower();
        }

        /// <summary>
        /// Removes every handler of the named event by setting its backing field to null through
        /// reflection. An event with no matching field is left alone, and any exception is
        /// swallowed.
        /// </summary>
        public static void ClearEventInvocations(this object obj, string eventName)
        {
            try
            {
                var fi = obj.GetType().GetEventField(eventName);
                if (fi == null)
                {
                    return;
                }
                fi.SetValue(obj, null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Walks from the given type up through its base types and returns the first match, or null
        /// when none of them has one.
        /// </summary>
        private static FieldInfo GetEventField(this Type type, string eventName)
        {
            FieldInfo field = null;
            while (type != null)
            {
                /* Find events defined as field */
                field = type.GetField(eventName, BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
                // A field with the event's own name counts only if it holds a delegate. Failing
                // that, a field named EVENT_ plus the upper-cased event name is taken, whatever
                // its type.
                if (field != null && (field.FieldType == typeof(MulticastDelegate) || field.FieldType.IsSubclassOf(typeof(MulticastDelegate))))
                    break;

                /* Find events defined as property { add; remove; } */
                field = type.GetField("EVENT_" + eventName.ToUpper(), BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    break;
                type = type.BaseType;
            }
            return field;
        }


        /// <summary>
        /// True when less than timespan has passed since localtime, measured against the local
        /// clock. A stamp ten minutes old with a fifteen-minute span gives true, and so does any
        /// future stamp when the span is positive.
        /// </summary>
        public static bool NotOlderThen(this DateTime localtime, TimeSpan timespan)
        {
            return (DateTime.Now - localtime < timespan);
        }


        /// <summary>
        /// Removes carriage returns and line feeds everywhere in the text, not only at the ends, so
        /// "a\r\nb " becomes "ab".
        /// </summary>
        public static string TrimNewline(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return value.Replace("\r", "").Replace("\n", "").Trim();
        }

        /// <summary>
        /// The steps run in this order: newlines become ", " when oneline is set, then HTML tags
        /// are stripped when asked, then the text is cut to maxChars plus " ...", and last,
        /// everything from the first " OSM " on is dropped.
        /// </summary>
        public static string Ellipse(this string value, int maxChars = 40, bool remove_htmltags = false, bool oneline = true)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            string valueEllipses = "";
            if (oneline) value = value.Replace("\n", ", ");
            if (remove_htmltags) value = Regex.Replace(value, @"<.*?>", string.Empty);

            // A 45-character text with the default limit becomes its first 40 characters plus "
            // ...", 44 in all. The limit counts the characters left after the replacements above.
            valueEllipses =  value.Length <= maxChars ? value : value.Substring(0, maxChars) + " ...";

            // This cut runs after truncation, so only an " OSM " inside the kept part has an
            // effect. "Main Street OSM 12" becomes "Main Street".
            if (valueEllipses.Contains(" OSM "))
            {
                int pos = valueEllipses.IndexOf(" OSM ");
                valueEllipses = valueEllipses.Substring(0, pos);
            }
            return valueEllipses;
        }

        public static string Ellipse2(this string value, int maxChars)
        {
            string valueEllipses = value;
            if (!string.IsNullOrEmpty(value))
            {
                valueEllipses = value.Length <= maxChars ? value : value.Substring(0, maxChars) + " ...";
            }

            return valueEllipses;
        }

        public static bool IsEmptyOrZero(this double[] array)
        {
            if (array == null || array.Length == 0)
            {
                return true;
            }

            foreach (double d in array)
            {
                if (d != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Yields every index where the pattern starts, overlapping matches included: {1,1,1} with
        /// {1,1} yields 0 and 1. Near the end Take returns fewer bytes, so a partial match never
        /// counts. An empty pattern matches at every index.
        /// </summary>
        public static IEnumerable<int> PatternAt(this byte[] source, byte[] pattern)
        {
            for (int i = 0; i < source.Length; i++)
            {
                if (source.Skip(i).Take(pattern.Length).SequenceEqual(pattern))
                {
                    yield return i;
                }
            }
        }

        /// <summary>
        /// Escapes everything, then turns ? into any one character and * into any run. The result
        /// is anchored, so "*.jpg" becomes "^.*\.jpg$".
        /// </summary>
        public static string WildCardToRegular(string value)
        {
            return "^" + Regex.Escape(value).Replace("\\?", ".").Replace("\\*", ".*") + "$";
        }

        /// <summary>
        /// Matches the whole source and is case-sensitive: "photo.jpg" is like "*.jpg", while
        /// "photo.JPG" is not.
        /// </summary>
        public static Boolean Like(this string source, string pattern)
        {
            var likepattern = WildCardToRegular(pattern);
            return Regex.IsMatch(source, likepattern);
        }

        /// <summary>
        /// A null source or an empty search text gives false. Otherwise the search ignores case
        /// under the current culture.
        /// </summary>
        public static bool ContainsCaseInvariant(this string source, string toCheck)
        {
            if (source == null || string.IsNullOrEmpty(toCheck))
            {
                return false;
            }

            return source.IndexOf(toCheck, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Unlike the other case-invariant helpers this one has no null check. It returns -1 when
        /// nothing is found.
        /// </summary>
        public static int IndexOfCaseInvariant(this string source, string toCheck)
        {
            return source.IndexOf(toCheck, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Replaces every occurrence of oldValue by copying the text between matches into a
        /// builder. Matching is ordinal and ignores case by default. A null or empty newValue
        /// deletes the matches. A null str, a null oldValue or an empty oldValue throws, while an
        /// empty str is returned as is.
        /// </summary>
        public static string ReplaceCaseInvariant(this string str, string oldValue, string newValue, StringComparison comparisonType = StringComparison.OrdinalIgnoreCase)
        {
            if (str == null) throw new ArgumentNullException("str");
            if (str.Length == 0) return str;
            if (oldValue == null) throw new ArgumentNullException("oldValue");
            if (oldValue.Length == 0) throw new ArgumentException("String cannot be of zero length.");

            var resultStringBuilder = new System.Text.StringBuilder(str.Length);

            bool isReplacementNullOrEmpty = string.IsNullOrEmpty(newValue);

            const int valueNotFound = -1;
            int foundAt;
            int startSearchFromIndex = 0;
            // Trace: "aXbxc" with "x" to "-" appends "a-" and resumes at 2, then appends "b-" and
            // resumes at 4. The tail "c" is added after the loop, giving "a-b-c".
            while ((foundAt = str.IndexOf(oldValue, startSearchFromIndex, comparisonType)) != valueNotFound)
            {
                int charsUntilReplacment = foundAt - startSearchFromIndex;
                bool isNothingToAppend = charsUntilReplacment == 0;
                if (!isNothingToAppend)
                    resultStringBuilder.Append(str, startSearchFromIndex, charsUntilReplacment);

                if (!isReplacementNullOrEmpty)
                    resultStringBuilder.Append(newValue);

                startSearchFromIndex = foundAt + oldValue.Length;
                // A match that ends exactly at the end of the text returns here, since no tail is
                // left to append.
                if (startSearchFromIndex == str.Length)
                {
                    return resultStringBuilder.ToString();
                }
            }

            int charsUntilStringEnd = str.Length - startSearchFromIndex;
            resultStringBuilder.Append(str, startSearchFromIndex, charsUntilStringEnd);

            return resultStringBuilder.ToString();
        }

        public static bool EndsWithCaseInvariant(this string source, string toCheck)
        {
            if (source == null || string.IsNullOrEmpty(toCheck))
            {
                return false;
            }

            return source.EndsWith(toCheck, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// same as StartsWith with ignorecase
        /// </summary>
        /// <param name="source">string1</param>
        /// <param name="toCheck">string2</param>
        /// <returns>true if equal </returns>
        public static bool StartsWithCaseInvariant(this string source, string toCheck)
        {
            if (source == null || string.IsNullOrEmpty(toCheck))
            {
                return false;
            }

            return source.StartsWith(toCheck, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// same as string1.Equals(string2, StringComparison.CurrentCultureIgnoreCase)
        /// So this method is case insensitive
        /// </summary>
        /// <param name="source">string1</param>
        /// <param name="toCheck">string2</param>
        /// <returns>same as string1.Equals(string2, StringComparison.CurrentCultureIgnoreCase)</returns>
        public static bool EqualCaseInvariant(this string source, string toCheck)
        {
            // Two empty strings give false, because an empty toCheck is rejected before the
            // comparison.
            if (source == null || string.IsNullOrEmpty(toCheck))
            {
                return false;
            }

            return source.Equals(toCheck, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Checks only the prefix, ignoring case. Text starting with http or https in any case
        /// passes, as does any other text beginning with those four letters.
        /// </summary>
        public static bool IsWebUrl(this string source)
        {
            if (source == null)
            {
                return false;
            }

            return StartsWithCaseInvariant(source, "http");
        }

        /// <summary>
        /// Text that changes when unescaped is taken as already escaped and returned untouched. So
        /// "a%20b" stays as it is, while "a b" becomes "a%20b".
        /// </summary>
        public static string EscapeUriStringEx(this string source)
        {
            if (Uri.UnescapeDataString(source) != source)
            {
                // do not escape twice!
                return source;
            }
            else
            {
                return Uri.EscapeUriString(source);
            }
        }

        public static bool IsSvgFile(this string source)
        {
            if (source == null)
            {
                return false;
            }

            return EndsWithCaseInvariant(source, ".svg");
        }

        public static bool IsJpgFile(this string source)
        {
            if (source == null)
            {
                return false;
            }

            return EndsWithCaseInvariant(source, ".jpg") || EndsWithCaseInvariant(source, ".jpeg");
        }

        /// <summary>
        /// A loose test: any text holding &lt;, &gt; and / counts as HTML, so "a/b &lt;c&gt;" does
        /// too.
        /// </summary>
        public static bool IsHtml(this string source)
        {
            if (source == null)
            {
                return false;
            }

            return source.Contains("<") && source.Contains(">") && source.Contains("/");
        }

        /// <summary>
        /// HtmlDecode iterative is necessary because OSM html code contains "&amp nbsp;"
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string HtmlDecode(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }
            // Decodes again until the text stops changing, keeping at most five passes.
            // "&amp;amp;" becomes "&amp;" and then "&".
            int i = 0;
            string sold = HttpUtility.HtmlDecode(str);
            while (sold != str)
            {
                str = sold;
                sold = HttpUtility.HtmlDecode(str);
                i++;
                if (i > 4)
                {
                    break;
                }
            }
            return str;
        }

        /// <summary>
        /// Char.IsDigit keeps every Unicode decimal digit, not only 0-9. "+49 (0) 123" gives
        /// "490123".
        /// </summary>
        public static string StripAllNonNumbers(this string input) {
            return new string(input.Where(c => Char.IsDigit(c)).ToArray());
        }

        /// <summary>
        /// Wraps plain text in html tags and turns each platform newline into &lt;br&gt;. Text that
        /// already looks like HTML is returned as is, unless force is set.
        /// </summary>
        public static string ToHtml(this string source, bool force = false)
        {
            if (!force && source.IsHtml())
            {
                return source;
            }

            return "<html>\n" + source.Trim().Replace(Environment.NewLine, "<br>\n") + "\n</html>";
        }

        /// <summary>
        /// Removes the prefix wherever it occurs, then puts one copy in front when on is set. "* a
        /// * b" with "* " gives "* a b", or "a b" when on is off.
        /// </summary>
        public static string TogglePrefix(this string text, string prefix, bool on)
        {
            if (string.IsNullOrEmpty(prefix) || string.IsNullOrEmpty(text))
            {
                return text;
            }

            string res = text.Replace(prefix, "");
            if (on)
                res = prefix + res;

            return res;
        }

        public static byte[] ToByteArray(this string source)
        {
            if (source == null)
            {
                return null;
            }

            return new System.Text.UTF8Encoding().GetBytes(source);
        }

        /// <summary>
        /// Drops trailing zero bytes only: {1,0,2,0,0} becomes {1,0,2}, and an all-zero array
        /// becomes empty.
        /// </summary>
        public static byte[] TrimZeros(this byte[] foo)
        {
            var i = foo.Length - 1;

            while (i >= 0 && foo[i] == 0)
            {
                --i;
            }

            var temp = new byte[i + 1];

            System.Array.Copy(foo, temp, i + 1);

            return temp;
        }

        public static string ByteArrayToString(this byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length).Trim('\0');
        }

        /// <summary>
        /// Upper-cases the first character and, by default, lower-cases the rest. "hELLO" gives
        /// "Hello", or "HELLO" when restlowercase is false.
        /// </summary>
        public static string ToProperCase(this string word, bool restlowercase = true)
        {
            if (string.IsNullOrEmpty(word))
            {
                return word;
            }
            return word.Substring(0, 1).ToUpper() + (restlowercase ? word.Substring(1).ToLower() : word.Substring(1));
        }

        /// <summary>
        /// Short texts are rejected even when valid. Only texts of at least 100 characters whose
        /// length is a multiple of four get a trial decode, and that decode decides.
        /// </summary>
        public static bool IsBase64(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            if (text.Length % 4 != 0)
            {
                return false;
            }

            if (text.Length < 100)
            {
                return false;
            }

            try
            {
                Convert.FromBase64String(text);
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public static string Base64Encode(this string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return plainText;
            }

            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(plainText));
        }

        /// <summary>
        /// Invalid Base64 makes FromBase64String throw a FormatException, which is not caught here.
        /// </summary>
        public static string Base64Decode(this string base64EncodedData)
        {
            if (string.IsNullOrEmpty(base64EncodedData))
            {
                return base64EncodedData;
            }

            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);
        }

        public static string ArrayToBase64String(this byte[] source)
        {
            if (source == null || source.Length == 0)
            {
                return string.Empty;
            }

            return Convert.ToBase64String(source);
        }

        /// <summary>
        /// Reinterprets the raw bytes in the machine's byte order, four bytes per float. A length
        /// that is not a multiple of four makes BlockCopy throw, because the destination is shorter
        /// than the bytes copied.
        /// </summary>
        public static float[] ToFloatArray(this byte[] bytes)
        {
            float[] floats = new float[bytes.Length / 4];
            System.Buffer.BlockCopy(bytes, 0, floats, 0, bytes.Length);
            return floats;
        }

        public static byte[] ToByteArray(this float[] floats)
        {
            byte[] bytes = new byte[floats.Length * 4];
            System.Buffer.BlockCopy(floats, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static byte[] ArrayFromBase64String(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            return System.Convert.FromBase64String(source);
        }

        /// <summary>
        /// Decodes UTF-8 up to checkuntilpos bytes, or the whole array when that is zero or less,
        /// after stepping back over trailing zeros. {65,66,0,0} gives "AB", and an all-zero range
        /// gives an empty string.
        /// </summary>
        public static string ToStringByteArray(this byte[] source, int checkuntilpos = 0)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            var idxmax = checkuntilpos > 0 ? checkuntilpos : source.Length;
            while (idxmax >= 1 && source[idxmax - 1] == 0)
            {
                idxmax -= 1;
            }

            if (idxmax == 0)
            {
                return string.Empty;
            }

            return encoding.GetString(source, 0, idxmax);
        }

        /// <summary>
        /// Formats with the current culture, then swaps commas for dots. So 1.5 under a culture
        /// that writes "1,5" still comes out as "1.5".
        /// </summary>
        public static string ToStringDot(this double value)
        {
            return value.ToString().Replace(",", ".");
        }

        public static string ToStringDot(this float value)
        {
            return value.ToString().Replace(",", ".");
        }

        /// <summary>
        /// Going through decimal rounds to the float's shown precision: 0.1f becomes 0.1 instead of
        /// 0.100000001490116. NaN and infinities make the decimal cast throw.
        /// </summary>
        public static double ToDouble(this float value)
        {
            return (double)(decimal)value;
        }


        /// <summary>
        /// The value and the flags must have the same enum type, or ArgumentException is thrown.
        /// Both are converted through Int32, so their values must fit in an int.
        /// </summary>
        public static T SetFlag<T>(this Enum value, T flags)
        {
            if (value.GetType() != typeof(T))
                throw new ArgumentException($"Enum value and flags types don't match.");

            return (T)Enum.ToObject(typeof(T), Convert.ToInt32(value) | Convert.ToInt32(flags));
        }

        public static T ClearFlag<T>(this Enum value, T flags)
        {
            if (value.GetType() != typeof(T))
                throw new ArgumentException($"Enum value and flags types don't match.");

            var iVal = Convert.ToInt32(value);
            var iFlags = Convert.ToInt32(flags);
            // OR then XOR clears the bits. Value 0b0110 with flags 0b0011 becomes 0b0111, then
            // 0b0100.
            iVal |= iFlags;
            iVal ^= iFlags;
            
            return (T)Enum.ToObject(typeof(T), iVal);
        }

        /// <summary>
        /// Sets the flags, then XORs them back out when setflag is false, which matches ClearFlag.
        /// </summary>
        public static T SetOrClearFlag<T>(this Enum value, T flags, bool setflag )
        {
            if (value.GetType() != typeof(T))
                throw new ArgumentException($"Enum value and flags types don't match.");

            var iVal = Convert.ToInt32(value);
            var iFlags = Convert.ToInt32(flags);
            iVal |= iFlags;
            if (!setflag)
            {
                iVal ^= iFlags;
            }

            return (T)Enum.ToObject(typeof(T), iVal);
        }
    }
}
