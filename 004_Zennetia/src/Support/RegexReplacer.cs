using System;
using System.Text.RegularExpressions;

namespace Support
{
    /// <summary>
    /// Replaces matches of a regular expression with a replacement string.
    /// </summary>
    internal class RegexReplacer
    {
        #region Private members

        private String _pattern;
        /// <summary>
        /// Rebuilt whenever Pattern is set, so the compiled regex always matches the stored
        /// pattern.
        /// </summary>
        private Regex _patternRegex;
        private String _replacement;

        #endregion

        #region Properties
        /// <summary>
        /// The regular expression to search for
        /// </summary>
        public String Pattern
        {
            get
            {
                return _pattern;
            }
            set
            {
                _pattern = value;
                // An invalid pattern throws here, on assignment, rather than at ApplyTo.
                _patternRegex = new Regex(_pattern);
            }
        }

        /// <summary>
        /// What do you want to Replace with?
        /// </summary>
        public String ReplaceWith
        {
            get
            {
                return _replacement;
            }
            set
            {
                _replacement = value;
            }
        }
        #endregion

        /// <summary>
        /// Replace Routine
        /// </summary>
        /// <param name="searchString">The text to search.</param>
        /// <returns>Returns the Value provided with the appropriate replacements if found</returns>
        public String ApplyTo(string searchString)
        {
            // Pattern must be set first, or _patternRegex is null and this throws. ReplaceWith may
            // use $1 and other group references in the replacement.
            return _patternRegex.Replace(searchString, ReplaceWith);
        }
    }
}
