/*
 * Declares the pluggable parts of the address geocoder. A confidence profile maps each matching
 * situation onto arrays of address-part and integer pairs, alongside a perfect score, a threshold
 * and a good score. The situations range from exact field matches through edit distances and
 * geographic distance to missing parts. Validators, state and type abbreviation maps and a token
 * comparator supply lookup rules. IGeoCoder and its desktop variant turn address text into native
 * gb_geocode_addr search records and StreetAddressMatch results, and then into GeocodeAddress
 * values.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Zennetia.SyraLor.Internal
{
    /// <summary>
    /// Ten address parts, numbered 0 to 9; each confidence pair uses one of these values to name
    /// the part it applies to.
    /// </summary>
    public enum ConfidencePart
    {
        num = 0,
        bf = 1,
        pref = 2,
        name = 3,
        suff = 4,
        af = 5,
        city = 6,
        region = 7,
        postcode = 8,
        subregion = 9,
    }

    /// <summary>
    /// Returns true when the given text is accepted for the field whose validator it was installed
    /// as.
    /// </summary>
    public delegate bool FieldValidationProvider(string fieldcontent);

    /// <summary>
    /// Each method returns ConfidencePart and integer pairs for one named situation, so a single
    /// situation can touch several address parts at once.
    /// </summary>
    public interface IConfidenceProfile
    {
        ConfidenceDetails PerfectConfidence { get; }
        double ConsiderThreshold { get; }
        int GoodScore { get; }
        Pair<ConfidencePart, int>[] PrefixAbsenceImplies();
        Pair<ConfidencePart, int>[] TypBefAbsenceImplies();
        Pair<ConfidencePart, int>[] NameAbsenceImplies();
        Pair<ConfidencePart, int>[] TypAftAbsenceImplies();
        Pair<ConfidencePart, int>[] SuffixAbsenceImplies();
        Pair<ConfidencePart, int>[] CityAbsenceImplies();
        Pair<ConfidencePart, int>[] RegionAbsenceImplies();
        Pair<ConfidencePart, int>[] PostcodeAbsenceImplies();
        /// <summary>
        /// The AbsenceImplies methods cover a field that is missing from the input; the Match
        /// methods that follow cover a field that matched.
        /// </summary>
        Pair<ConfidencePart, int>[] NumberAbsenceImplies();
        Pair<ConfidencePart, int>[] SubregionAbsenceImplies();
        Pair<ConfidencePart, int>[] PrefixMatch();
        Pair<ConfidencePart, int>[] TypBefMatch();
        Pair<ConfidencePart, int>[] NameMatch();
        Pair<ConfidencePart, int>[] TypAftMatch();
        Pair<ConfidencePart, int>[] SuffixMatch();
        Pair<ConfidencePart, int>[] CityMatch();
        Pair<ConfidencePart, int>[] RegionMatch();
        Pair<ConfidencePart, int>[] PostcodeEntirelyMatch();
        Pair<ConfidencePart, int>[] NumberMatch();
        Pair<ConfidencePart, int>[] SubregionMatch();
        Pair<ConfidencePart, int>[] StateMatch();
        /// <summary>
        /// Takes all suburb edit distances in one array, whereas CityEditDistance and
        /// NameEditDistance each take a single distance.
        /// </summary>
        Pair<ConfidencePart, int>[] SuburbEditDistances(int[] dists);
        Pair<ConfidencePart, int>[] SuburbMisparsedAsCity();
        Pair<ConfidencePart, int>[] SearchedNumIsNotInRange();
        Pair<ConfidencePart, int>[] SearchedNumButNoRange();
        Pair<ConfidencePart, int>[] SearchedNumButStripped();
        Pair<ConfidencePart, int>[] TypeBefAndAftAreSwapped();
        Pair<ConfidencePart, int>[] CityEditDistance(int dist);
        /// <summary>
        /// Takes the distance in kilometres as a double, unlike the integer edit distances.
        /// </summary>
        Pair<ConfidencePart, int>[] CityGeoDistance(double kms);
        Pair<ConfidencePart, int>[] PCPrefixOnlyMatch();
        Pair<ConfidencePart, int>[] CitySoundexMatches();
        Pair<ConfidencePart, int>[] CityFirstTwoLettersMatch();
        Pair<ConfidencePart, int>[] CityFirstLetterMatches();
        Pair<ConfidencePart, int>[] HighwayNumberMatches();
        Pair<ConfidencePart, int>[] HighwayFeatureNotKnown();
        Pair<ConfidencePart, int>[] HighwayFeatureIsKnownAndPrefixIsCorrect();
        Pair<ConfidencePart, int>[] HighwayFeatureIsKnownAndNameIsCorrect();
        Pair<ConfidencePart, int>[] HighwayFeatureIsCompletelyMatching();
        Pair<ConfidencePart, int>[] HighwayTypeMatches();
        Pair<ConfidencePart, int>[] NameIsNumberAndMatches();
        /// <summary>
        /// Receives the name length along with the distance, so the pairs returned can differ for
        /// the same distance, for example 2 edits on a 4-letter name versus 2 edits on a 20-letter
        /// name.
        /// </summary>
        Pair<ConfidencePart, int>[] NameEditDistance(int dist, int nameLength);
        Pair<ConfidencePart, int>[] NameContainsTypAft();
        Pair<ConfidencePart, int>[] NameContainsTypAftAndTypAftNotCorrect();
        Pair<ConfidencePart, int>[] PartOfNameSplitIntoTypAft();
        Pair<ConfidencePart, int>[] NameIsSubstringOfStreet();
        Pair<ConfidencePart, int>[] NameDeSpacedDistance(int dist, int nameLength);
        Pair<ConfidencePart, int>[] PostcodePrefixMatches();
        Pair<ConfidencePart, int>[] PostcodeFirstThreeLettersMatch();
        Pair<ConfidencePart, int>[] CityAndNameIsCorrectButPrefixNoMatch();
        Pair<ConfidencePart, int>[] CityFails();
        Pair<ConfidencePart, int>[] SuffixAbsentButAbsenceImplies();
        Pair<ConfidencePart, int>[] ReconstructedAddressIsTheSameAsInput();
    }

    /// <summary>
    /// Lets a component expose the confidence profile it scores with.
    /// </summary>
    public interface IConfidenceProfileProvider
    {
        IConfidenceProfile ConfidenceProfile { get; }
    }

    /// <summary>
    /// Installs the FieldValidationProvider callbacks used to check city, postcode and state text.
    /// </summary>
    public interface IFieldValidationDelegateProvider
    {
        void setCityIsValidDelegate(FieldValidationProvider func);
        void setPostcodeIsValidDelegate(FieldValidationProvider func);
        void setStateIsValidDelegate(FieldValidationProvider func);
    }

    public interface IGeoCoder
    {
        Country Country { get; }
        /// <summary>
        /// Both arrays are passed by ref, so an implementation may replace them rather than only
        /// fill them; read the arrays back after the call instead of keeping the originals.
        /// </summary>
        void Parse(string address, ref gb_geocode_addr[] search, ref StreetAddressMatch[] searchMatch);
        /// <summary>
        /// Converts one native search record into the public GeocodeAddress result.
        /// </summary>
        GeocodeAddress CreateAddress(gb_geocode_addr address);
    }

    /// <summary>
    /// ComVisible(false) keeps this interface hidden from COM.
    /// </summary>
    [ComVisible(false)]
    [Unobfuscated]
    internal interface IGeoCoderIntDesktop
    {
        /// <summary>
        /// Each of the three GeoCode overloads adds one more argument to the results callback:
        /// first a search callback, then a cancel flag.
        /// </summary>
        GeocodeAddress[] GeoCode(Support.GeocodeResultsCallback getquery);
        GeocodeAddress[] GeoCode(Support.GeocodeResultsCallback getquery, Support.GeocodeSearchCallback searcher);
        GeocodeAddress[] GeoCode(Support.GeocodeResultsCallback getquery, Support.GeocodeSearchCallback searcher, Support.GeocodeContext.CancelFlag cancelToken);
        /// <summary>
        /// Returns the native search records and, through matches, the parsed street matches; it
        /// also takes the country, a noStreet switch and an int array.
        /// </summary>
        gb_geocode_addr[] Prepare(string address, out StreetAddressMatch[] matches, Country country, bool noStreet, int[] searchArray);
        [Unobfuscated]
        StreetParseResult SplitStreetName(string address, bool need_rest, bool allowNumber, Country country);
        gb_geocode_addr SamToGeocode(StreetAddressMatch sam);
        /// <summary>
        /// Appends to the matches and addrs lists passed in rather than returning new lists, so the
        /// caller owns both lists and keeps them.
        /// </summary>
        void AddBackupCrossMatches(StreetAddressMatch match, Country country, List<StreetAddressMatch> matches, List<gb_geocode_addr> addrs);
    }

    /// <summary>
    /// Converts state names in both directions: from abbreviation to long form and from long form
    /// to abbreviation.
    /// </summary>
    public interface IStateMapProvider
    {
        string GetLongState(string abbrev);
        string GetAbbrevState(string longT);
    }

    /// <summary>
    /// Compares two tokens within a named category.
    /// </summary>
    public interface ITokenComparator
    {
        bool AreEqual(string category, string token1, string token2);
    }

    /// <summary>
    /// The same two-way mapping between long and abbreviated forms as IStateMapProvider, applied to
    /// types.
    /// </summary>
    public interface ITypeMapProvider
    {
        string GetLong(string abbrev);
        string GetAbbrev(string longT);
    }
}
