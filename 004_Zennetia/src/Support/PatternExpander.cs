/*
 * Expands a regex anchored with ^ and $ into an array of regexes: each top-level alternative plus
 * shorter versions of it cut at element boundaries, with trailing braced counts rewritten.
 * ExpandPattern strips the anchors and StaggeredSplitOnNotInParenthesizedGroup splits on top-level
 * '|'. SplitInOptionals then walks each alternative from right to left, emitting prefixes and
 * recursing into groups through EnterParenthesizeGroup. RemoveEmpty passes every result through
 * Optional. All scanning runs backwards and relies on FindOpen and IsExcluded to skip bracketed
 * spans and escaped characters, while the nested Quantifier class parses and rewrites the
 * quantifier ending at a given index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;

namespace Support
{
    class PatternExpander
    {
        /// <summary>
        /// Anchored at the start, so it only removes a marker that opens the given text, e.g. the
        /// ?&lt;x&gt; in ?&lt;x&gt;ab, the contents of a named group.
        /// </summary>
        static readonly Regex captureGroup = new Regex(@"^\?\<[a-zA-Z]*\>", Repository.DefaultRegexOptions);

        /// <summary>
        /// Throws ArgumentException unless the pattern text starts with ^ and ends with $;
        /// identical expansions are compiled once, each with the input's RegexOptions.
        /// </summary>
        public static Regex[] ExpandPattern( Regex regex )
        {
            string matchEntireString = regex.ToString();

            if ( !matchEntireString.StartsWith( "^" ) || !matchEntireString.EndsWith( "$" ) )
                throw new ArgumentException( "Expected regex that matches an entire string (ie, of the form ^{regex}$)" );

            // The anchors are removed so splitting sees only the body; AppendEnter puts them back
            // on every result.
            matchEntireString = matchEntireString.Substring( 1, matchEntireString.Length - 2 );

            List<string> multipleBestMatchers = SplitOnNotInParenthesizedGroup( matchEntireString );

            AppendEnter( multipleBestMatchers );

            return ( from multipleMatcher in multipleBestMatchers.Distinct()
                     select new Regex( multipleMatcher, regex.Options ) ).ToArray();
        }



        /// <summary>
        /// isInBrace is true only when called on a group's contents from EnterParenthesizeGroup,
        /// which changes whether SplitInOptionals keeps the unsplit text.
        /// </summary>
        static List<string> SplitOnNotInParenthesizedGroup( string regex, bool isInBrace = false )
        {
            List<string> enume = new List<string>();

            List<string> bests = StaggeredSplitOnNotInParenthesizedGroup( regex );
            foreach ( string best in bests )
                enume.AddRange( SplitInOptionals( best, isInBrace ) );
            return enume;
        }
        // split on alternations that are not inside a parenthesized or bracketed group
        static List<string> StaggeredSplitOnNotInParenthesizedGroup( string regex )
        {
            // Scans from the end, and curBracketIndex marks where the alternative being collected
            // ends, so alternatives come out last-first: for a|b(c|d) the ')' jumps to before '('
            // so the inner bar is ignored, giving b(c|d) then a.
            int i = regex.Length - 1;
            int curBracketIndex = i + 1;
            var enume = new List<string>();

            while ( i >= 0 )
            {
                if ( IsExcluded( regex, i ) )
                {
                    // The character at i is escaped, so it and its backslash are skipped together.
                    i -= 2;
                }
                else if ( regex[i] == ')' || regex[i] == ']' )
                {
                    // If no opener is found FindOpen gives -1, i becomes -2 and the scan stops.
                    i = FindOpen( regex, i ) - 1;
                }
                else
                {
                    if ( regex[i] == '|' )
                    {
                        enume.Add( regex.Substring( i + 1, curBracketIndex - i - 1 ) );
                        curBracketIndex = i;
                    }

                    i--;
                }
            }

            // The leftmost alternative, or the whole string when there was no top-level '|'.
            enume.Add( regex.Substring( 0, curBracketIndex ) );
            return enume;
        }

        // for unevaluated regex groups that are enclosed in brackets splits them into the sub
        // parts and evaluates them if an optional and enters the brackets and recurses
        // returns a list of the split portions
        static List<string> SplitInOptionals( string regex, bool isInBrace )
        {
            // Strips a leading name marker, which is present when this text is the inside of a
            // named group.
            regex = captureGroup.Replace( regex, m => String.Empty );
            var enume = new List<string>();
            int i = regex.Length - 1;

            Quantifier range = Quantifier.ParseAt( regex, i );
            // Inside a group the complete contents are added only when they end in a {..}
            // quantifier; EnterParenthesizeGroup joins each result to the text before the group,
            // and the full group is already in the caller's own unsplit text.
            if ( !isInBrace || ( range != null && range.IsExplicitBrace ) )
                enume.Add( regex );

            while ( i >= 0 )
            {
                if ( IsExcluded( regex, i ) )
                {
                    i -= 2;
                }
                else
                {
                    // range is the quantifier ending at i; endIndex is where its text starts, so i
                    // moves to the last character of the atom it applies to.
                    if ( range != null )
                        i = range.endIndex - 1;

                    if ( IsExcluded( regex, i ) )
                        i -= 2;
                    else if ( regex[i] == ')' )
                        enume.AddRange( EnterParenthesizeGroup( regex, range, ref i ) );
                    else if ( regex[i] == ']' )
                        i = FindOpen( regex, i ) - 1;
                    else
                        i--;
                }

                if ( i >= 0 )
                {
                    Quantifier newRange = Quantifier.ParseAt( regex, i );

                    // The text up to i is a prefix ending on an element boundary; it is skipped
                    // when the element just passed had a zero minimum and the new position isn't a
                    // {..} quantifier. E.g. x(ab)+ yields x(ab)+, x(ab)*a and x, while ab? yields
                    // only ab?.
                    bool addIncludingParen = range != null &&
                                             !range.HasMinimum &&
                                     ( newRange == null || !newRange.IsExplicitBrace );
                    if ( !addIncludingParen )
                        enume.Add( regex.Substring( 0, i + 1 ) );

                    range = newRange;
                }
            }

            return RemoveEmpty( enume );
        }

        /// <summary>
        /// Expects i on a ')' with range as its quantifier or null, returns the text before the
        /// group joined to each expansion of its contents, and leaves i on the character before
        /// '('.
        /// </summary>
        static string[] EnterParenthesizeGroup( string regex, Quantifier range, ref int i )
        {
            int end = i;
            int start = FindOpen( regex, i ) + 1;
            int len = end - start;
            string insideGroup = regex.Substring( start, len );

            var insideOptional = SplitOnNotInParenthesizedGroup( insideGroup, true );

            var res = new StringBuilder( regex.Substring( 0, start - 1 ) );

            var optionalResults = new List<string>();
            // When the group may repeat more than once, a copy with minimum 0 and one fewer
            // maximum goes first, so x(ab)+ becomes the lead x(ab)* before the partial inner text
            // a.
            if ( range != null && range.HasMultiple )
            {
                // Copied so the caller's range keeps its counts.
                range = new Quantifier( range );
                range.MinCount = 0;
                // An unbounded maximum stays unbounded; {2,4} becomes {0,3}.
                if ( range.MaxCount != Int32.MaxValue )
                    range.MaxCount--;

                string localInsideOptional = captureGroup.Replace( insideGroup, m => String.Empty );

                res.AppendFormat( "({0}){1}", localInsideOptional, range );
            }

            i = start - 2;
            return ArrayUtils.Concat( optionalResults,
                    new List<string>( from r in insideOptional select res + r ) );
        }

        /// <summary>
        /// Returns the index of the opener matching the closer at closePos, counting nested pairs
        /// of the same kind, or -1 when none balances.
        /// </summary>
        static int FindOpen( string regex, int closePos )
        {
            char closeChar = regex[closePos];
            char open = closeChar == '}' ? '{' : ( closeChar == ']' ? '[' : ( closeChar == ')' ? '(' : '\0' ) );

            int i = closePos - 1;
            int bracketBalance = 1;

            for ( ; i >= 0; i-- )
            {
                if ( IsExcluded( regex, i ) )
                {
                    // With the loop's own i-- this skips the escaped character and its backslash.
                    i--;
                    continue;
                }

                if ( regex[i] == closeChar )
                {
                    bracketBalance++;
                }
                else if ( regex[i] == open )
                {
                    bracketBalance--;
                    if ( bracketBalance == 0 )
                        return i;
                }
            }
            return -1;
        }


        /// <summary>
        /// Flattens the Optional results of every collected string, so one input may yield one or
        /// two outputs.
        /// </summary>
        static List<string> RemoveEmpty( List<string> enume )
        {
            var ret = new List<string>();
            foreach ( var r in enume )
                ret.AddRange( Optional( r ) );
            return ret;
        }

        // makes an optional variety of the element
        static List<string> Optional( string regex )
        {
            var ret = new List<string>();
            // Only strings ending in an active {..} quantifier are rewritten; the minimum drops to
            // at most 1, so a{3,5} becomes a{1,5} and a{3} becomes a{1,3}.
            Quantifier range = Quantifier.ParseAt( regex, regex.Length - 1 );

            if ( range == null || !range.IsBraced || !range.IsActive )
                return new List<string> { regex };

            if ( range.HasMultiple )
            {
                int groupStart = range.endIndex - 1;
                if ( regex[groupStart] == ')' )
                {
                    int mid = FindOpen( regex, groupStart ) + 1;
                    string group = regex.Substring( mid, groupStart - mid );
                    // For a repeated named group the original is kept and a copy without the name
                    // and with one fewer maximum follows; endIndex shifts left by the removed
                    // length, so (?<x>ab){2,4} yields itself and (ab){1,3}.
                    if ( captureGroup.Match( group ).Success )
                    {
                        ret.Add( regex );
                        string optional = captureGroup.Replace( group, m => String.Empty );
                        regex = String.Format( "{0}{1})", regex.Substring( 0, mid ), optional );

                        range.MaxCount--;
                        range.endIndex -= ( group.Length - optional.Length );
                    }
                }
            }

            range.MinCount = Math.Min( 1, range.MinCount );
            // endIndex is where the quantifier text starts, so the atom is kept and the rewritten
            // quantifier appended.
            regex = regex.Substring( 0, range.endIndex ) + range;

            ret.Add( regex );

            return ret;
        }

        static void AppendEnter( List<string> list )
        {
            for ( int i = 0; i < list.Count; i++ )
                list[i] = String.Format( "^{0}$", list[i] );

        }

        /// <summary>
        /// True when the character at i follows an odd number of consecutive backslashes: in \( the
        /// '(' is escaped, in \\( it is not.
        /// </summary>
        static bool IsExcluded( string regex, int i )
        {
            int start = i - 1;
            for ( ; start >= 0 && regex[start] == '\\'; start-- ) ;
            int slashCnt = i - start - 1;
            return ( slashCnt % 2 != 0 );
        }

        /// <summary>
        /// Parses the quantifier whose last character is at a given index; endIndex is where its
        /// text begins, either the '{' or the single ?, * or + character.
        /// </summary>
        class Quantifier
        {
            const char questionMark = '?';

            char _curlyBracket;
            public int MinCount, MaxCount, endIndex;
            public bool IsLazy;

            public Quantifier( string regex, int index )
            {
                // A ? right after another quantifier character marks laziness; index steps back to
                // parse the quantifier itself.
                if ( IsLazyMarkerAt( regex, index ) )
                {
                    IsLazy = true;
                    index--;
                }
                _curlyBracket = regex[index];
                if ( IsBraced )
                {
                    // With no matching '{' endIndex is -1, the counts stay 0 and IsActive is
                    // false.
                    endIndex = PatternExpander.FindOpen( regex, index );
                    if ( endIndex >= 0 )
                    {
                        string range = regex.Substring( endIndex + 1, index - endIndex - 1 );
                        int comma = range.IndexOf( ',' );

                        if ( comma >= 0 )
                        {
                            // An unparsable minimum leaves 0, and an empty maximum as in {2,}
                            // means unbounded.
                            Int32.TryParse( range.Substring( 0, comma ).Trim(), out MinCount );
                            if ( !Int32.TryParse( range.Substring( comma + 1 ).Trim(), out MaxCount ) )
                                MaxCount = Int32.MaxValue;
                        }
                        else
                        {
                            Int32.TryParse( range.Trim(), out MinCount );
                            MaxCount = MinCount;
                        }
                    }
                }
                else
                {
                    // + gives 1 to unbounded, * gives 0 to unbounded, ? gives 0 to 1.
                    MaxCount = _curlyBracket == '+' || _curlyBracket == '*' ? Int32.MaxValue : 1;
                    MinCount = _curlyBracket == '+' ? 1 : 0;
                    endIndex = index;
                }
            }

            public Quantifier( Quantifier c )
            {
                _curlyBracket = c._curlyBracket;
                MinCount = c.MinCount;
                MaxCount = c.MaxCount;
                endIndex = c.endIndex;
                IsLazy = c.IsLazy;
            }

            static readonly char[] curlyOrSomething = new char[] { questionMark, '*', '+', '}' };

            public static Quantifier ParseAt( string regex, int index )
            {
                if ( !IsQuantifierAt( regex, index ) )
                    return null;

                return new Quantifier( regex, index );
            }

            public static bool IsQuantifierAt( string regex, int index )
            {
                // index is -1 when the caller has stepped past the start of the string.
                return ( index >= 0 && !PatternExpander.IsExcluded( regex, index ) &&
                         ArrayUtils.Contains( curlyOrSomething, regex[index] ) );
            }

            public static bool IsLazyMarkerAt( string regex, int index )
            {
                return ( regex[index] == questionMark && IsQuantifierAt( regex, index - 1 ) );
            }

            /// <summary>
            /// False for an unmatched brace or a zero maximum such as {0}.
            /// </summary>
            public bool IsActive { get { return ( endIndex >= 0 && MaxCount > 0 ); } }
            public bool IsExplicitBrace { get { return IsBraced; } }
            public bool IsBraced { get { return _curlyBracket == '}'; } }
            public bool HasMultiple { get { return MaxCount > 1; } }
            public bool HasMinimum { get { return MinCount > 0; } }


            public override string ToString()
            {
                // Exactly one occurrence writes nothing, lazy marker included; otherwise {0,1}
                // gives ?, {2,} stays {2,}, {3,3} gives {3} and {1,3} stays {1,3}.
                if ( MinCount == 1 && MaxCount == 1 )
                    return String.Empty;

                string ret;
                if ( MinCount == 1 && MaxCount == Int32.MaxValue )
                    ret = "+";
                else if ( MinCount == 0 && MaxCount == Int32.MaxValue )
                    ret = "*";
                else if ( MinCount == 0 && MaxCount == 1 )
                    ret = "?";
                else
                {
                    string comma = MinCount < MaxCount ? "," : String.Empty;
                    string max = MaxCount == Int32.MaxValue || MaxCount == MinCount ? String.Empty : MaxCount.ToString();
                    ret = String.Format( "{{{0}{1}{2}}}", MinCount, comma, max );
                }

                return ret + ( IsLazy ? questionMark.ToString() : String.Empty );
            }
        }
    }
}
