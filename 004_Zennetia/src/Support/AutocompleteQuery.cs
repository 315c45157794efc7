/*
 * Parses one free-text autocomplete query into the text before its first comma, which is read for
 * a street and a street number, and the comma-separated parts after it, which become the word list
 * of the first query candidate. Construction first strips a type descriptor and a mile marker; a
 * mile marker sets SearchRadius and skips all other parsing. Setting the address convention,
 * through Initialize or the internal constructor, reparses the street part. Initialize also builds
 * a PostcodeLookup and appends candidates in which a postcode found among the words is taken out
 * as a label, with its prefix, centroid and locality. SplitAt copies the query, moves the text
 * after a cursor into every candidate's words, then reruns both steps.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor.Repositories;

namespace Support
{
    using Country = Zennetia.SyraLor.Country;

    /// <summary>
    /// Encapsulates an autocomplete query string
    /// </summary>
    /// <see cref="AutocompleteGeocoder"/>
    internal class AutocompleteQuery
    {
        #region Static
        /// <summary>
        /// The lazy querystart excludes commas, so it stops at the first comma and regions keeps
        /// that comma and all after it: "Main St 5, Springfield" gives "Main St 5" and ",
        /// Springfield". With no comma, regions is empty.
        /// </summary>
        static readonly Regex QueryRegex = new Regex(@"^(?<querystart>[^,]*?)(?<regions>,.*)?$", RegexOptions.Compiled);
        /// <summary>
        /// Leading digits, one optional upper- or lower-case letter and at least one space form the
        /// street number, and the rest is street: "12b High Street" gives 12 and "High Street".
        /// This pattern has no afterstreet group.
        /// </summary>
        static readonly Regex StreetNumberThenStreetRegex = new Regex(@"^(\s*(?<streetnum>[0-9]+)(\p{Lu}|\p{Ll})?\s+)?(?<street>[^,]*)$", RegexOptions.Compiled);
        /// <summary>
        /// The lazy street group leaves a trailing run of whitespace, digits, an optional letter
        /// and optional whitespace to afterstreet, so "High Street 12" gives street "High Street",
        /// afterstreet " 12" and streetnum 12.
        /// </summary>
        static readonly Regex StreetThenStreetNumber = new Regex(@"^(?<street>[^,]*?)(?<afterstreet>(\s+(?<streetnum>[0-9]+)(\p{Lu}|\p{Ll})?(\s*))?)$", RegexOptions.Compiled);
        #endregion Static

        #region Notsocommented
        public bool IsSimpleQuery;
        public string OriginalQuery;
        public AutocompleteGeocoder.ResultType SuggestionType;
        public bool SupportsPostCodePrefixMatching { get; private set; }
        public LocalRepository CurrentRepository { get; private set; }
        /// <summary>
        /// Exactly -1 means no mile marker was parsed; HasSearchRadius tests for it.
        /// </summary>
        public double SearchRadius = -1d;
        /// <summary>
        /// Without a mile marker, index 0 holds the words after the first comma plus any SplitAt
        /// insertions, and later entries are postcode candidates from regenerateSuggestions.
        /// </summary>
        public List<QueryCandidate> suggestions = new List<QueryCandidate>();
        /// <summary>
        /// Text before the first comma as typed; QueryStart returns it and SplitAt cuts a copy of
        /// it at the cursor without changing it.
        /// </summary>
        string primarySearchString;
        /// <summary>
        /// The text parsed for street and number: equal to primarySearchString at construction,
        /// shortened to the text before the cursor by SplitAt.
        /// </summary>
        string rawPrimaryQuery;
        /// <summary>
        /// The comma-led remainder from QueryRegex, read only by the IsSimpleQuery test.
        /// </summary>
        string rawSecondaryQueries;
        string primaryQuery;
        PostcodeLookup postcodeLookup;
        Country currentCountry;
        /// <summary>
        /// -1 when the street part has no number or the number does not fit in an int.
        /// </summary>
        int streetNumber = -1;
        LatLon primaryQueryPostCodeCentroid = LatLon.Empty;
        AddressConvention currentConvention = AddressConvention.Unknown;
        string primaryQueryPostCode = null;
        /// <summary>
        /// Determines street number, street, etc from the primary query
        /// </summary>
        public AddressConvention Convention
        {
            get { return currentConvention; }
            private set
            {
                // Reparses only on a real change, so assigning Unknown to a fresh query leaves
                // primaryQuery unset.
                if (currentConvention != value)
                {
                    currentConvention = value;
                    this.rawPrimaryQueryChanged();
                }
            }
        }

        void rawPrimaryQueryChanged()
        {
            // With a mile marker rawPrimaryQuery is never set and PrimaryQuery was assigned
            // directly, so nothing is parsed.
            if (!HasSearchRadius)
            {

                Regex regex;
                // Every convention except StreetNumFirst, Unknown included, expects the number
                // after the street.
                switch (currentConvention)
                {
                    case AddressConvention.StreetNumFirst:
                        regex = StreetNumberThenStreetRegex;
                        break;
                    default:
                        regex = StreetThenStreetNumber;
                        break;
                }
                Match m = regex.Match(rawPrimaryQuery);

                // A group the pattern lacks or did not match has an empty Value, so no number
                // gives -1.
                if (m.Groups["streetnum"].Value == string.Empty)
                    streetNumber = -1;
                else
                {
                    int num;
                    // TryParse fails on digit runs too large for an int, such as 99999999999,
                    // which also leaves -1.
                    if (int.TryParse(m.Groups["streetnum"].Value, out num) == false)
                        num = -1;
                    streetNumber = num;
                }

                primaryQuery = AutocompleteGeocoder.NormalizeQuery(m.Groups["street"].Value);
                // The number-first pattern has no afterstreet group, so only the other two tests
                // count there. Under the other pattern "High Street 12" is not simple; any word in
                // the first candidate, from regions or SplitAt, also makes it not simple.
                IsSimpleQuery = (m.Groups["afterstreet"].Value == string.Empty && rawSecondaryQueries == string.Empty && PrimarySuggestion.Words.Count == 0);
            }
        }
        #endregion

        #region Constructor
        public AutocompleteQuery(string query)
        {
            OriginalQuery = query;
            // Both removals run before the comma split, so neither piece of text reaches the
            // street or region parsing.
            query = TakeOutTypeDescriptors(query);
            query = MileMarkerLocator.ParseMileMarker(query, ref SearchRadius);
            // The remaining text becomes PrimaryQuery whole, and suggestions stays empty.
            if (HasSearchRadius)
            {
                PrimaryQuery = query;
                return;
            }

            Match m = QueryRegex.Match(query);
            primarySearchString = m.Groups["querystart"].Value;
            rawPrimaryQuery = primarySearchString;
            rawSecondaryQueries = m.Groups["regions"].Value;

            // The leading comma of regions yields an empty first element; it and any part that
            // normalizes to null or empty are dropped.
            var regions = new List<string>(rawSecondaryQueries.Split(','));
            regions = regions.ConvertAll(s => AutocompleteGeocoder.NormalizeQuery(s));
            regions.RemoveAll(s => string.IsNullOrEmpty(s));
            // This becomes PrimarySuggestion; primaryQuery and streetNumber stay unset until a
            // convention is assigned.
            suggestions.Add(new QueryCandidate() { Words = regions });
        }

        public AutocompleteQuery(string query, LocalRepository repository, Country country)
            : this(query)
        {
            // Initialize takes the convention from the repository, which reparses the street part
            // before postcode candidates are built.
            Initialize(repository, country);
        }

        internal AutocompleteQuery(string query, AddressConvention convention)
            : this(query)
        {
            // Reparses with the given convention but builds no PostcodeLookup, so the postcode
            // getters return null and LatLon.Empty.
            Convention = convention;
        }

        public AutocompleteQuery(AutocompleteQuery other)
        {
            // Candidates get their own word lists so SplitAt can insert into the copy without
            // touching this query; repository and postcode lookup are shared, and the convention
            // is copied to the field, bypassing the setter's reparse.
            suggestions = other.suggestions.ConvertAll(p => p.Clone());
            IsSimpleQuery = other.IsSimpleQuery;
            OriginalQuery = other.OriginalQuery;
            SuggestionType = other.SuggestionType;
            SearchRadius = other.SearchRadius;
            SupportsPostCodePrefixMatching = other.SupportsPostCodePrefixMatching;
            CurrentRepository = other.CurrentRepository;
            primarySearchString = other.primarySearchString;
            rawPrimaryQuery = other.rawPrimaryQuery;
            rawSecondaryQueries = other.rawSecondaryQueries;
            primaryQuery = other.primaryQuery;
            streetNumber = other.streetNumber;
            currentConvention = other.currentConvention;
            primaryQueryPostCode = other.primaryQueryPostCode;
            primaryQueryPostCodeCentroid = other.primaryQueryPostCodeCentroid;
            currentCountry = other.currentCountry;
            postcodeLookup = other.postcodeLookup;
        }

        string TakeOutTypeDescriptors(string query)
        {
            // Only the first descriptor match is removed, and SuggestionType comes from the table
            // keyed by its descriptor group; with no match both query and SuggestionType are left
            // as they are.
            var types = AutocompleteGeocoderSuggestion.GetAllTypeDescriptors();

            Match m = AutocompleteGeocoderSuggestion.TypeDescriptorRegex.Match(query);
            if (m.Success)
            {
                SuggestionType = types[m.Groups["descriptor"].Value];
                return query.Remove(m.Index, m.Length);
            }
            return query;
        }

        internal QueryCandidate PrimarySuggestion { get { return suggestions[0]; } }

        #region GenerateQueryFromPoint functionality

        /// <summary>
        /// Gets an identical replica of this AutocompleteQuery, but with some parts removed (determined by the cursor position)
        /// </summary>
        public AutocompleteQuery SplitAt(int cursorPosition)
        {
            AutocompleteQuery newQuery = new AutocompleteQuery(this);
            // Example: QueryStart "12 High Street Lon" with cursor 14 puts the normalized " Lon"
            // in front of every candidate's words and leaves "12 High Street", giving 12 and "High
            // Street" under the number-first pattern. A negative cursor returns an unchanged copy.
            if (cursorPosition >= 0)
            {
                // QueryStart is never shortened, so the cursor is an offset into the full text
                // before the first comma; addString runs first so the reparse and regeneration
                // below see the added word.
                newQuery.addString(AutocompleteGeocoder.NormalizeQuery(newQuery.QueryStart.Substring(cursorPosition)));
                newQuery.rawPrimaryQuery = newQuery.QueryStart.Substring(0, cursorPosition).TrimEnd();

                // The reparse recomputes IsSimpleQuery, which stays false because the first
                // candidate now has a word.
                if (newQuery.Convention != AddressConvention.Unknown)
                    newQuery.rawPrimaryQueryChanged();

                // postcodeLookup is set only by Initialize; regeneration drops the copied postcode
                // candidates and rebuilds them from the new words.
                if (newQuery.postcodeLookup != null)
                    newQuery.regenerateSuggestions();
            }

            return newQuery;
        }

        void addString(string stringToAdd)
        {
            foreach (var p in suggestions)
            {
                // Every candidate, postcode ones included, gets the cursor text as its first word.
                p.Words.Insert(0, stringToAdd);
            }
            IsSimpleQuery = false;
        }


        #endregion

        internal Set<string> AllTexts
        {
            get
            {
                // Candidates whose Text is empty, such as postcode candidates that found no
                // prefix, add nothing.
                var allTokens = new List<string>(suggestions.ConvertAll(p => p.Text));
                allTokens.RemoveAll(s => String.IsNullOrEmpty(s));
                return new Set<string>(allTokens);
            }
        }

        public void Initialize(LocalRepository repository, Country country)
        {
            // -1 selects the PostcodeLookup built from the country alone.
            Initialize(repository, country, -1);
        }

        public void Initialize(LocalRepository repository, Country country, int postCodePrefixLength)
        {
            CurrentRepository = repository;
            // The repository is stored even with a search radius, but convention, country and
            // lookup then stay unset, so getters needing a convention keep throwing.
            if (HasSearchRadius == false)
            {
                // This must precede regenerateSuggestions, which may read PrimaryQuery: that
                // getter throws while the convention is Unknown, and the setter's reparse fills
                // primaryQuery.
                Convention = repository.GetCountryConvention(country);
                currentCountry = country;
                postcodeLookup = postCodePrefixLength < 0 ? new PostcodeLookup(country) : new PostcodeLookup(postCodePrefixLength, country);
                regenerateSuggestions();
            }
        }

        void regenerateSuggestions()
        {
            // Keeping only the first candidate stops repeated calls, e.g. from SplitAt, from
            // piling up postcode candidates.
            if (suggestions.Count > 1)
                suggestions.RemoveRange(1, suggestions.Count - 1);

            SupportsPostCodePrefixMatching = postcodeLookup.HasPrefixPatterns;

            // True only for exactly one region word that starts the lower-cased country name: a
            // lone "uni" matches a country whose name reads "United Kingdom". An empty word also
            // matches, since every string starts with an empty string.
            bool countryEqualsToken = PrimarySuggestion.Words.Count == 1
                ? CountryToString.ToString(currentCountry).ToLower()
                    .StartsWith(PrimarySuggestion.Words[0].ToLower())
                : false;

            // Region words other than a lone country name are scanned for postcodes; otherwise the
            // text before the first comma is tried as a postcode prefix.
            bool tryMatchBlobOfText = (PrimarySuggestion.Words.Count > 0 && countryEqualsToken == false);

            if (tryMatchBlobOfText == false && postcodeLookup.TryGetPrefix(PrimaryQuery, out primaryQueryPostCode))
                primaryQueryPostCodeCentroid = postcodeLookup.GetLatLon(primaryQueryPostCode);
            else
            {
                // Both are reset so values from an earlier run do not linger.
                primaryQueryPostCode = null;
                primaryQueryPostCodeCentroid = LatLon.Empty;
            }

            if (tryMatchBlobOfText)
                TryMatchSubstrings();
        }
        #region Match against grame index
        void TryMatchSubstrings()
        {
            // This is the first candidate's own list; the helpers copy it before changing
            // anything, so it and the loop bound stay fixed while candidates are appended.
            var currentTokens = PrimarySuggestion.Words;
            for (int i = 0; i < currentTokens.Count; i++)
            {
                // A word that is itself a known postcode is not also searched inside.
                if (!TryMatchSubstring(currentTokens, i))
                    SplitQueuePartInTwo(currentTokens, i);
            }
        }

        bool TryMatchSubstring(List<string> currentTokens, int tokenIndex)
        {
            string currentQueryPart = currentTokens[tokenIndex];

            // If the whole part is a post code, swap it to a new part
            if (postcodeLookup.IsKnownPostcode(currentQueryPart))
            {
                var newTokens = new List<string>(currentTokens);
                newTokens.RemoveAt(tokenIndex);

                AddQueryPartWithPostcode(newTokens, currentQueryPart.TrimStart());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes "london sw1a 1aa": at the suffix "sw1a 1aa" a known postcode makes a candidate
        /// with word "london" and that label; otherwise, if the lookup has results for "sw1a", the
        /// words become "london", "1aa" and the label "sw1a". Each unknown suffix is also cut back
        /// word by word from its end, so one call can add several candidates.
        /// </summary>
        void SplitQueuePartInTwo(List<string> currentTokens, int tokenIndex)
        {
            string currentQueryPart = currentTokens[tokenIndex];
            int nextSpace = 0;
            while (nextSpace >= 0)
            {
                string stringFromSpace = currentQueryPart.Substring(nextSpace).Trim();
                // Start of the trimmed suffix: for " sw1a 1aa" this is 15 - 8 = 7. Trim removes
                // the space each later suffix starts with, so nextSpace grows every pass and the
                // loop ends once IndexOf finds no further space.
                nextSpace = currentQueryPart.Length - stringFromSpace.Length;

                if (postcodeLookup.IsKnownPostcode(stringFromSpace))
                {
                    var newQueryParts = new List<string>(currentTokens);
                    // The text before the postcode replaces the word, even when it is empty.
                    string endPart = currentQueryPart.Substring(0, nextSpace).Trim();
                    newQueryParts[tokenIndex] = endPart;
                    AddQueryPartWithPostcode(newQueryParts, stringFromSpace);
                }
                else
                {
                    // Last space of the suffix; potentialPostCode is the text before it, shortened
                    // one word per pass.
                    int nextSpaceInside = stringFromSpace.LastIndexOf(' ', stringFromSpace.Length - 1);
                    while (nextSpaceInside >= 0)
                    {
                        string potentialPostCode = stringFromSpace.Substring(0, nextSpaceInside).Trim();
                        if (postcodeLookup.HasLookupResults(potentialPostCode))
                        {
                            var newQuery = new List<string>(currentTokens);
                            string insideString = stringFromSpace.Substring(nextSpaceInside).Trim();
                            string endWord = currentQueryPart.Substring(0, nextSpace).Trim();
                            newQuery.RemoveAt(tokenIndex);
                            // Inserting insideString, then endWord at the same index, puts endWord
                            // first, so the word becomes the text before and after the postcode,
                            // skipping empty pieces.
                            if (insideString.Length > 0)
                                newQuery.Insert(tokenIndex, insideString);
                            if (endWord.Length > 0)
                                newQuery.Insert(tokenIndex, endWord);

                            AddQueryPartWithPostcode(newQuery, potentialPostCode);
                        }
                        // Searching back from the end of potentialPostCode finds the previous
                        // space, or -1 once only one word is left.
                        nextSpaceInside = stringFromSpace.LastIndexOf(' ', potentialPostCode.Length - 1);
                    }
                }
                nextSpace = currentQueryPart.IndexOf(' ', nextSpace);
            }
        }

        void AddQueryPartWithPostcode(List<string> queryWords, string postCode)
        {
            // Label keeps the postcode as found, while Text, centroid and locality come from its
            // prefix, the remainder being discarded. With no prefix the candidate is still added
            // with empty Text.
            var part = new QueryCandidate() { Words = queryWords, Label = postCode };
            string postCodeRemainder;
            if (!string.IsNullOrEmpty(postCode) && postcodeLookup.TryGetPrefix(postCode, out part.Text))
            {
                part.Centroid = postcodeLookup.GetLatLon(part.Text);
                postcodeLookup.SplitPostcode(part.Text, out part.Locality, out postCodeRemainder);
            }
            else
            { 
                part.Text = string.Empty;
            }
            
            suggestions.Add(part);
        }
        #endregion
        #endregion

        #region Properties
        public string PrimaryQuery
        {
            get
            {
                // With a search radius the constructor's value is returned with no convention;
                // otherwise a convention must first have triggered a parse.
                if (HasSearchRadius == false && currentConvention == AddressConvention.Unknown)
                    throw new InvalidOperationException("Cannot request PrimaryQuery before search country is set.");
                return primaryQuery;
            }
            set
            {
                primaryQuery = value;
            }
        }

        public string QueryStart
        {
            get
            {
                return primarySearchString;
            }
        }

        public string PrimaryQueryPostCode
        {
            get
            {
                // Set only by regenerateSuggestions; null when the region words were scanned
                // instead, no prefix matched, or no lookup was built.
                if (currentConvention == AddressConvention.Unknown)
                    throw new InvalidOperationException("Cannot request PrimaryQueryPostCode before search country is set.");
                return primaryQueryPostCode;
            }
            private set
            {
                primaryQueryPostCode = value;
            }
        }

        public LatLon PrimaryQueryPostCodeCentroid
        {
            get
            {
                // NO convention means no call to Initialize.
                if (currentConvention == AddressConvention.Unknown)
                    throw new InvalidOperationException("Cannot request PrimaryQueryPostCodeCentroid before search country is set.");
                return this.primaryQueryPostCodeCentroid;
            }
            private set { primaryQueryPostCodeCentroid = value; }
        }

        public int StreetNumber
        {
            get
            {
                if (currentConvention == AddressConvention.Unknown) throw new InvalidOperationException("Cannot request StreetNumber before search country is set.");
                return streetNumber;
            }
            private set
            {
                streetNumber = value;
            }
        }

        /// <summary>
        /// Exact comparison with -1: any other value, zero included, counts as a radius.
        /// </summary>
        public bool HasSearchRadius { get { return SearchRadius != -1d; } }
        #endregion

        /// <summary>
        /// A word list plus an optional postcode: Label is the postcode text as matched, Text its
        /// prefix, with that prefix's locality and centroid.
        /// </summary>
        internal class QueryCandidate
        {
            public List<string> Words;
            public string Label = string.Empty;
            public string Text = string.Empty;
            public string Locality = string.Empty;
            public LatLon Centroid = LatLon.Empty;
            public override bool Equals(object obj)
            {
                // Words are compared through ArrayUtils.Equals on array copies, then Label and
                // Text; Locality and Centroid take no part.
                QueryCandidate part = obj as QueryCandidate;
                if (part == null) return false;
                return ArrayUtils.Equals<string>(Words.ToArray(), part.Words.ToArray()) &&
                    Label == part.Label &&
                    Text == part.Text &&
                    Label == part.Label;
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
            public QueryCandidate Clone()
            {
                // MemberwiseClone copies the field values, and only Words gets a new list, so
                // inserts into the clone's words leave this candidate's list untouched.
                var part = (QueryCandidate)MemberwiseClone();
                part.Words = new List<string>(Words);
                return part;
            }
        }
    }
}
