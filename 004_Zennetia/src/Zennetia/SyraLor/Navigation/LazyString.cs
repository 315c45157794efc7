/*
 * Builds display text from pieces that are either fixed strings or functions producing strings,
 * deferring each function's call until the text is enumerated. The + operators return a new
 * instance holding the left pieces followed by the right, leaving both operands unchanged.
 * Enumeration yields each piece with whitespace control characters cleaned up, and ToString joins
 * those cleaned pieces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.Navigation
{
    [Unobfuscated]
    class LazyString : IEnumerable<string>
    {
        /// <summary>
        /// Holds only strings and Function&lt;string&gt; values, in the order they were appended.
        /// </summary>
        private List<object> _strings = new List<object>();

        public LazyString()
        {
        }

        public LazyString(string str)
        {
            _strings.Add(str);
        }
        
        public LazyString(Function<string> lazystr)
        {
            _strings.Add(lazystr);
        }

        public static LazyString Empty
        {
            // A fresh instance on each access, so the operators can append to it without touching
            // a shared object.
            get { return new LazyString(); }
        }

        public static LazyString operator +(LazyString left, LazyString right)
        {
            LazyString result = LazyString.Empty;
            result._strings.AddRange(left._strings);
            result._strings.AddRange(right._strings);
            return result;
        }

        public static LazyString operator +(LazyString left, string right)
        {
            LazyString result = LazyString.Empty;
            result._strings.AddRange(left._strings);
            result._strings.Add(right);
            return result;
        }

        public static LazyString operator +(LazyString left, Function<string> right)
        {
            LazyString result = LazyString.Empty;
            result._strings.AddRange(left._strings);
            result._strings.Add(right);
            return result;
        }

        #region IEnumerable<string> Members

        public IEnumerator<string> GetEnumerator()
        {
            foreach (object o in _strings)
            {
                // A null piece fails both type tests and yields an empty string.
                String str = String.Empty;

                if (o is String)
                {
                    str = o as String;
                }
                else if (o is Function<string>)
                {
                    // Functions are invoked on every enumeration, so repeated ToString calls can
                    // give different text.
                    str = (o as Function<string>)();
                }
                yield return LazyString.CleanupString(str);
            }
        }
        
        [Unobfuscated]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        public override String ToString()
        {
            return String.Concat(ArrayUtils.ToArray(this));
        }

        private static string CleanupString(string str)
        {
            // Strip special characters.
            str = str.Replace("\n", " ");
            str = str.Replace("\r", " ");
            str = str.Replace("\t", " ");
            str = str.Replace("&nbsp;", " ");
            // Runs after real line breaks became spaces, so only escaped backslash-n sequences
            // turn into newlines: a real newline between a and b plus an escaped one before c
            // gives "a b", a newline, then "c".
            str = str.Replace("\\n", "\n");

            return str;
        }
    }
}
