using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Zennetia.SyraLor.Database;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Transactional;
using Support;

namespace Zennetia.SyraLor.Repositories
{
    /// <summary>
    /// One map data file. The native engine holds the file and tells its id, path and countries;
    /// the rest of what the file says about itself (copyright, vendor, versions, and per country
    /// the street prefixes and suffixes, driving side, units and postcode rules) is read from the
    /// name/value table "metadata" of its database "metadata.gbdb". Lists in a value are
    /// separated by '|', aliases of one entry by '='.
    /// </summary>
    public class SimpleRepository : LocalRepository
    {
        internal const string MetadataDatabaseName = "metadata.gbdb";
        private const string MetadataQuery = "SELECT value FROM metadata WHERE name = @name";

        private readonly Dictionary<string, string> metadataCache = new Dictionary<string, string>();
        private Dictionary<string, CustomTable> customTables;

        internal SimpleRepository(IntPtr native)
            : base(native)
        {
            lock (padlock)
            {
                nativeRepositories[native] = new WeakReference(this);
            }
        }

        /// <summary>
        /// Opens the map file at the path.
        /// </summary>
        public SimpleRepository(string path)
            : this(OpenNative(new[] { path }, 0, 0))
        {
        }

        private static IntPtr OpenNative(string[] paths, uint retries, uint retryInterval)
        {
            var native = SyraLorNative2.ReposGetRepositoryDesktop(paths, paths.Length, retries, retryInterval);
            if (native == IntPtr.Zero)
                throw new RepositoryLoadException("Cannot load repository " + string.Join(", ", paths));
            return native;
        }

        /// <summary>
        /// Opens the file of that name from the first of the directories that can give it,
        /// trying again up to the given number of times.
        /// </summary>
        public static SimpleRepository CreateFailoverRepository(string fileName, uint retries, uint retryInterval, string[] directories)
        {
            var paths = Array.ConvertAll(directories, d => System.IO.Path.Combine(d, fileName));
            return new SimpleRepository(OpenNative(paths, retries, retryInterval));
        }

        #region Finding repositories

        /// <summary>
        /// The repository of a file number (the id the native engine gave it).
        /// </summary>
        public static SimpleRepository GetRepository(uint id)
        {
            var native = SyraLorNative2.ReposFindRepository((int)id);
            if (native == IntPtr.Zero)
                throw new RepositoryNotSetException();
            return (SimpleRepository)GetRepositoryByPtr(native);
        }

        public static SimpleRepository GetRepository(int id) { return GetRepository((uint)id); }
        public static SimpleRepository FromId(uint id) { return GetRepository(id); }
        public static SimpleRepository FromResourceId(uint id) { return GetRepository(id); }
        public static SimpleRepository ForFile(uint file) { return GetRepository(file); }
        public static SimpleRepository ForFile(int file) { return GetRepository((uint)file); }
        public static SimpleRepository GetRepositoryForFile(uint file) { return GetRepository(file); }
        public static SimpleRepository GetRepositoryForFile(int file) { return GetRepository((uint)file); }

        #endregion

        public uint Id
        {
            get { return SyraLorNative2.ReposGetId(Native); }
        }

        public string FileName
        {
            get { return Marshal.PtrToStringAnsi(SyraLorNative2.ReposGetFilename(Native)); }
        }

        /// <summary>
        /// Whether the map file holds the named inner file or database.
        /// </summary>
        internal bool HasFile(string name)
        {
            return SyraLorNative2.ReposHasFile(Native, name) != 0;
        }

        public override string ToString()
        {
            return FileName;
        }

        #region Metadata

        /// <summary>
        /// The value stored under the name, or null when the file has none.
        /// </summary>
        internal string GetMetadata(string name)
        {
            lock (metadataCache)
            {
                string value;
                if (metadataCache.TryGetValue(name, out value))
                    return value;
                value = null;
                if (HasFile(MetadataDatabaseName))
                {
                    using (var connection = new DBConnection(FileName + "!" + MetadataDatabaseName, DBOpenFlags.OPEN_READONLY))
                    using (var statement = connection.Prepare(MetadataQuery))
                    {
                        statement.Bind("name", name);
                        if (statement.Read())
                            value = statement.ReadText(0);
                    }
                }
                metadataCache[name] = value;
                return value;
            }
        }

        /// <summary>The value stored for the country ("&lt;country&gt; name"), else the file-wide value.</summary>
        internal string GetCountryMetadata(Country country, string name)
        {
            return GetMetadata(country + " " + name) ?? GetMetadata(name);
        }

        private List<string> GetList(Country country, string name)
        {
            var value = GetCountryMetadata(country, name);
            var list = new List<string>();
            if (!string.IsNullOrEmpty(value))
                foreach (var entry in value.Split('|'))
                    list.Add(entry.Split('=')[0]);
            return list;
        }

        private Dictionary<string, List<string>> GetAliases(Country country, string name)
        {
            var aliases = new Dictionary<string, List<string>>();
            var value = GetCountryMetadata(country, name);
            if (!string.IsNullOrEmpty(value))
                foreach (var entry in value.Split('|'))
                {
                    var parts = entry.Split('=');
                    if (parts.Length > 1)
                        aliases[parts[0]] = new List<string>(ArrayUtils.SubArray(parts, 1, parts.Length - 1));
                }
            return aliases;
        }

        /// <summary>
        /// For each first letter, the index of the first entry of the sorted list that starts
        /// with it.
        /// </summary>
        private static Dictionary<char, int> IndexByFirstChar(List<string> sorted)
        {
            var index = new Dictionary<char, int>();
            for (int i = 0; i < sorted.Count; i++)
                if (sorted[i].Length > 0 && !index.ContainsKey(sorted[i][0]))
                    index[sorted[i][0]] = i;
            return index;
        }

        private List<string> Sorted(List<string> list)
        {
            list.Sort(StringComparer.Ordinal);
            return list;
        }

        public List<string> GetPrefixes(Country country) { return Sorted(GetList(country, "Prefixes")); }
        public List<string> GetSuffixes(Country country) { return Sorted(GetList(country, "Suffixes")); }
        public Dictionary<char, int> GetPrefixIndex(Country country) { return IndexByFirstChar(GetPrefixes(country)); }
        public Dictionary<char, int> GetSuffixIndex(Country country) { return IndexByFirstChar(GetSuffixes(country)); }
        public Dictionary<string, List<string>> GetPrefixAliases(Country country) { return GetAliases(country, "Prefixes"); }
        public Dictionary<string, List<string>> GetSuffixAliases(Country country) { return GetAliases(country, "Suffixes"); }
        internal List<string> ProhibitedWords(Country country) { return Sorted(GetList(country, "Prohibited Words")); }
        internal Dictionary<char, int> ProhibitedWordIndexes(Country country) { return IndexByFirstChar(ProhibitedWords(country)); }
        internal Dictionary<string, List<string>> ProhibitedPrefixes(Country country) { return GetAliases(country, "Prohibited Words"); }
        internal List<string> ExactMatches(Country country) { return Sorted(GetList(country, "Exact Matches")); }
        internal Dictionary<char, int> ExactMatchIndexes(Country country) { return IndexByFirstChar(ExactMatches(country)); }
        internal Dictionary<string, List<string>> ExactMatchPrefixes(Country country) { return GetAliases(country, "Exact Matches"); }
        public List<string> GetCountryRegions(Country country) { return GetList(country, "Regions"); }

        /// <summary>
        /// The street-type words of the country, as the mile marker lookup groups names by them.
        /// </summary>
        internal List<string> GetStreetTypeWords(Country country)
        {
            var words = GetPrefixes(country);
            words.AddRange(GetSuffixes(country));
            return words;
        }

        public DrivingSide GetDrivingSide(Country country)
        {
            var value = GetCountryMetadata(country, "Driving Side");
            return value != null && value.Equals("Left", StringComparison.OrdinalIgnoreCase) ? DrivingSide.Left : DrivingSide.Right;
        }

        public UnitSystem GetUnitSystem(Country country)
        {
            var value = GetCountryMetadata(country, "Unit System");
            UnitSystem unitSystem;
            return value != null && EnumHelper<Enum>.TryParse(value, out unitSystem) ? unitSystem : default(UnitSystem);
        }

        public bool HasLanguages(Country country)
        {
            return !string.IsNullOrEmpty(GetCountryMetadata(country, "Languages"));
        }

        /// <summary>
        /// The name in the wording of the country's language data; the full name when there is
        /// none.
        /// </summary>
        internal string GetLocalizedName(NameInformation nameInfo, Country country)
        {
            return GetCountryMetadata(country, "Name " + nameInfo.FullName) ?? nameInfo.FullName;
        }

        public Regex GetPostcodeSplitRegex(Country country)
        {
            var value = GetCountryMetadata(country, "Postcode Regex");
            return string.IsNullOrEmpty(value) ? null : new Regex(value, RegexDefaultOptions);
        }

        public Regex[] GetPostcodeValidationRegexes(Country country)
        {
            return GetList(country, "Postcode Validation").ConvertAll(r => new Regex(r, RegexDefaultOptions)).ToArray();
        }

        public bool Supports(FeatureSupport feature)
        {
            var value = GetMetadata("Features");
            FeatureSupport features;
            if (value == null || !EnumHelper<Enum>.TryParse(value, out features))
                features = FeatureSupport.SupportMapping | FeatureSupport.SupportReverseGeocoding | FeatureSupport.SupportForwardGeocoding | FeatureSupport.SupportRouting;
            return (features & feature) == feature;
        }

        /// <summary>
        /// The user tables of the file, by lower-case name; listed in the metadata under
        /// "Custom Tables" as name=type entries.
        /// </summary>
        public Dictionary<string, CustomTable> CustomTables
        {
            get
            {
                if (customTables == null)
                {
                    var tables = new Dictionary<string, CustomTable>();
                    var value = GetMetadata("Custom Tables");
                    if (!string.IsNullOrEmpty(value))
                        foreach (var entry in value.Split('|'))
                        {
                            var parts = entry.Split('=');
                            tables[parts[0].ToLowerInvariant()] = new CustomTable
                            {
                                Name = parts[0],
                                Type = parts.Length > 1 ? parts[1] : string.Empty,
                                Indices = new Dictionary<string, CustomIndex>(),
                                Columns = new CustomColumn[0]
                            };
                        }
                    customTables = tables;
                }
                return customTables;
            }
        }

        public string Name { get { return GetMetadata("Name") ?? System.IO.Path.GetFileNameWithoutExtension(FileName); } }
        public string VendorName { get { return GetMetadata("Vendor"); } }
        public string Version { get { return GetMetadata("Version"); } }
        public string VendorVersion { get { return GetMetadata("Vendor Version"); } }

        #endregion

        #region Repository and LocalRepository members

        public override string CopyrightString
        {
            get { return GetMetadata("Copyright") ?? string.Empty; }
        }

        /// <summary>
        /// The countries the native engine reports for this file.
        /// </summary>
        public override Country[] Countries
        {
            get
            {
                var countries = new List<Country>();
                foreach (Country country in Enum.GetValues(typeof(Country)))
                    if (country != Country.Unknown && SyraLorNative2.ReposGetCountryById(Native, (int)country) != 0)
                        countries.Add(country);
                return countries.ToArray();
            }
        }

        /// <summary>
        /// The country a link's flags name by its index among the file's countries (in Country
        /// order); Unknown for an index the file does not have.
        /// </summary>
        internal Country GetCountryByIndex(int countryIndex)
        {
            var countries = Countries;
            return countryIndex >= 0 && countryIndex < countries.Length ? countries[countryIndex] : Country.Unknown;
        }

        /// <summary>
        /// The speeds of the speed categories of a country's roads, as the file's routing manifest
        /// for that country gives them (eight speeds in the manifest's unit).
        /// </summary>
        internal unsafe Routing.SpeedLimitTable GetSpeedLimitTable(Country country)
        {
            var manifest = new RepositoryRoutingManifest();
            SyraLorNative2.RepositoryInitRoutingManifest(Native, country, &manifest, false);
            var limits = new double[8];
            double* speeds = (double*)&manifest.SpeedLimits;
            for (int i = 0; i < limits.Length; i++)
                limits[i] = MathUtil.ConvertUnits(speeds[i], manifest.SpeedUnit, SpeedUnit.KilometersPerHour);
            return new Routing.SpeedLimitTable(limits);
        }

        /// <summary>The routing flags of a link: its native flag block and flag number in this file.</summary>
        internal Routing.RouteFlag GetRouteFlag(IntPtr flagBlock, int flagNumber)
        {
            return new Routing.RouteFlag((int)Id, flagBlock, (ushort)flagNumber);
        }

        public override string[] Regions
        {
            get
            {
                var regions = new List<string>();
                foreach (var country in Countries)
                    regions.AddRange(GetCountryRegions(country));
                return regions.ToArray();
            }
        }

        public override bool HasGlobalData
        {
            get { return HasFile("global.gbdb"); }
        }

        public override List<SimpleRepository> GetRepositoriesForCountry(Country country)
        {
            var list = new List<SimpleRepository>();
            if (HasCountry(country))
                list.Add(this);
            return list;
        }

        public override Country[] GetCountriesIn(BoundingBox bb)
        {
            var countries = new List<Country>();
            foreach (var country in Countries)
                foreach (var box in BoundingBoxes)
                    if (box.Intersects(bb) && !countries.Contains(country))
                        countries.Add(country);
            return bb == null ? Countries : countries.ToArray();
        }

        internal override bool IsCountryAvailable(Country country)
        {
            return HasCountry(country);
        }

        internal override bool IsCountryEnabled(Country country)
        {
            return HasCountry(country);
        }

        internal override IGeoCoder GetGeoCoder(Country country)
        {
            // A map file carries no address parser of its own for a country.
            return null;
        }

        internal override void AppendCountryEntries(List<DrillDownGeoCoder2> entries, Country country)
        {
        }

        internal override RegionLookup[] GetCountryBlocks(Country country)
        {
            return new RegionLookup[0];
        }

        /// <summary>
        /// The databases of that name that the file holds, opened as transactional repositories
        /// when the file covers one of the countries (or any, with none given).
        /// </summary>
        internal override TransactionalRepository[] OpenTransactionalRepositories(string origin, bool sticky, Country[] countries, BoundingBox boundingBox)
        {
            if (!HasFile(origin))
                return new TransactionalRepository[0];
            if (countries != null && countries.Length > 0 && !ArrayUtils.Exists(countries, HasCountry))
                return new TransactionalRepository[0];
            return new[] { new TransactionalRepository(FileName + "!" + origin, System.IO.FileAccess.Read) };
        }

        #endregion
    }
}
