/*
 * Maps free-text words to POI categories and runs ranked, de-duplicated POI searches around a
 * point or inside a box. FindPoiTypes looks the query up in a sorted index of category names,
 * singular and plural forms and synonyms, built on first use. A Search runs an incremental POI
 * query, and a collector drops near-duplicates until it holds the requested limit plus a margin.
 * Each kept POI is reverse geocoded into a suggestion, given a confidence from its distance and
 * name match, and then sorted and trimmed to the limit.
 */
namespace Support
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Geocoding;
    using Zennetia.SyraLor.Util;

    class PoiSearchHelper
    {
        private const int QueryRadiusMiles = 10;
        private const int EmptyQueryRadiusMiles = 5;
        /// <summary>
        /// Extra matches held beyond the limit, because suggestions whose reverse geocode fails are
        /// dropped before the list is trimmed.
        /// </summary>
        private const int ExtraCandidates = 40;
        private const double EditDistancePenalty = 0.15;
        private const double PrefixLengthPenalty = 0.2;
        private const double SuffixLengthPenalty = 0.1;
        private const double MaxFuzzyNameScore = 0.3;
        private const double InnerWordMatchScore = 0.2;
        /// <summary>
        /// Distance and name each weigh 0.4 in the confidence, and the remaining 0.2 is a fixed
        /// base added to every non-empty query.
        /// </summary>
        private const double DistanceWeight = 0.4;
        private const double NameWeight = 0.4;
        /// <summary>
        /// Restaurant subtypes become POI types by adding this offset to their enum value.
        /// </summary>
        private const int RestaurantTypeOffset = 5800;

        /// <summary>
        /// Sorted name-to-category index, built on the first FindPoiTypes call and reused after
        /// that.
        /// </summary>
        private static List<PoiNameEntry> poiNameIndex;

        public PoiSearchHelper()
        {
        }

        /// <summary>
        /// Collects the distinct categories whose indexed name equals the query, or starts with it
        /// when prefixMatch is set, keeping only allowedTypes unless that array is null or empty.
        /// </summary>
        public static PoiType[] FindPoiTypes(string query, PoiType[] allowedTypes, bool prefixMatch)
        {
            if (poiNameIndex == null)
            {
                poiNameIndex = BuildPoiNameIndex();
            }

            query = StringUtil.Normalize(query).Trim();
            // The key sorts by name first, so the binary search lands where entries with this
            // name, or names that begin with it, would start.
            PoiNameEntry key = new PoiNameEntry { Name = query, Category = PoiType.Unknown };
            int index = poiNameIndex.BinarySearch(key);
            if (index < 0)
            {
                // A negative result is the complement of the insertion point, which is the first
                // entry sorting after the key.
                index = ~index;
            }

            Set<PoiType> found = new Set<PoiType>();
            // Because the index is sorted, matching entries sit next to each other, and the scan
            // stops at the first entry that does not match.
            while (index < poiNameIndex.Count && MatchesEntry(poiNameIndex[index], query, prefixMatch))
            {
                PoiType category = poiNameIndex[index].Category;
                if (ArrayUtils.IsNullOrEmpty(allowedTypes) || ArrayUtils.Contains<PoiType>(allowedTypes, category))
                {
                    // The set keeps one copy of each category when several names match, for
                    // example "gas" and a longer phrase that also maps to the petrol station type.
                    found.Add(category);
                }

                index++;
            }

            return found.ToArray();
        }

        /// <summary>
        /// Plain ordinal-free string checks: StartsWith for prefix mode, exact equality otherwise.
        /// </summary>
        private static bool MatchesEntry(PoiNameEntry entry, string query, bool prefixMatch)
        {
            if (prefixMatch)
            {
                return entry.Name.StartsWith(query);
            }

            return entry.Name == query;
        }

        /// <summary>
        /// The order does not affect the result, because AddEntry keeps the list sorted and skips
        /// exact duplicates.
        /// </summary>
        private static List<PoiNameEntry> BuildPoiNameIndex()
        {
            List<PoiNameEntry> index = new List<PoiNameEntry>();
            AddPoiTypeNames(index);
            AddRestaurantTypeNames(index);
            AddSynonyms(index);
            return index;
        }

        /// <summary>
        /// Adds every cumulative phrase of each camel-case type name with a naive plural form; for
        /// example, HotelMotel adds "hotel", "hotels", "hotel motel" and "hotel motels".
        /// </summary>
        private static void AddPoiTypeNames(List<PoiNameEntry> index)
        {
            foreach (PoiType poiType in Enum.GetValues(typeof(PoiType)))
            {
                // The zero enum value is skipped.
                if (poiType == 0)
                {
                    continue;
                }

                string[] words = SplitCamelCase(poiType.ToString()).ToLower().Split(' ');
                string phrase = string.Empty;
                foreach (string word in words)
                {
                    phrase = phrase + (phrase.Length > 0 ? " " : string.Empty) + word;
                    AddEntry(index, phrase, poiType);

                    // A consonant followed by y becomes "ies". The word.Length check keeps
                    // phrase[Length - 2] inside the phrase when the whole phrase is "y", and stops
                    // it from testing the space before a one-letter word.
                    if (phrase.EndsWith("y") && word.Length > 1 && "aeiou".IndexOf(phrase[phrase.Length - 2]) < 0)
                    {
                        AddEntry(index, phrase.Substring(0, phrase.Length - 1) + "ies", poiType);
                    }
                    else if (phrase.EndsWith("ch") || phrase.EndsWith("sh") || phrase.EndsWith("ss") || phrase.EndsWith("x"))
                    {
                        AddEntry(index, phrase + "es", poiType);
                    }
                    else if (!phrase.EndsWith("s") && !phrase.EndsWith("ed") && !phrase.EndsWith("ing") && word != "and")
                    {
                        AddEntry(index, phrase + "s", poiType);
                    }
                }
            }
        }

        /// <summary>
        /// Adds cumulative phrases of underscore-separated restaurant enum names, with no plurals,
        /// mapped to offset POI types; OTHER and UNKNOWN are skipped.
        /// </summary>
        private static void AddRestaurantTypeNames(List<PoiNameEntry> index)
        {
            foreach (PoiRestaurantType restaurantType in Enum.GetValues(typeof(PoiRestaurantType)))
            {
                if (restaurantType == PoiRestaurantType.OTHER || restaurantType == PoiRestaurantType.UNKNOWN)
                {
                    continue;
                }

                PoiType poiType = (PoiType)(RestaurantTypeOffset + (int)restaurantType);
                string[] words = restaurantType.ToString().ToLower().Split('_');
                string phrase = string.Empty;
                foreach (string word in words)
                {
                    phrase = phrase + (phrase.Length > 0 ? " " : string.Empty) + word;
                    AddEntry(index, phrase, poiType);
                }
            }
        }

        /// <summary>
        /// Hand-added words that map onto existing categories.
        /// </summary>
        private static void AddSynonyms(List<PoiNameEntry> index)
        {
            AddEntry(index, "fuel", PoiType.PetrolStation);
            AddEntry(index, "gas", PoiType.PetrolStation);
            AddEntry(index, "dining", PoiType.Restaurant);
            AddEntry(index, "motel", PoiType.HotelMotel);
            AddEntry(index, "motels", PoiType.HotelMotel);
            AddEntry(index, "lodging", PoiType.HotelMotel);
            AddEntry(index, "public amenities", PoiType.ToiletPublicAmenities);
        }

        /// <summary>
        /// Inserts at the binary-search insertion point, which keeps the list sorted for
        /// FindPoiTypes. An entry with the same name and category is skipped, but the same name
        /// under another category is added.
        /// </summary>
        private static void AddEntry(List<PoiNameEntry> index, string name, PoiType category)
        {
            PoiNameEntry entry = new PoiNameEntry { Name = name, Category = category };
            int position = index.BinarySearch(entry);
            if (position < 0)
            {
                index.Insert(~position, entry);
            }
        }

        private static string SplitCamelCase(string text)
        {
            // Puts a space before each capital that follows a lowercase letter, so "PetrolStation"
            // becomes "Petrol Station"; runs of capitals are not split.
            return Regex.Replace(text, "(?<=[a-z])([A-Z])", " $1", RegexOptions.Compiled).Trim();
        }

        /// <summary>
        /// Searches a square around the location: a 5-mile radius for an empty query, 10 miles
        /// otherwise. The bare point is used as the scoring area, so distance confidence is
        /// measured from the location itself.
        /// </summary>
        public static LocationSearchSuggestion[] Search(string query, LatLon location, PoiType[] poiTypes, Country[] countries, int limit, LocationSearch.ResultType resultType)
        {
            BoundingBox pointBox = new BoundingBox { P1 = location, P2 = location };
            int radiusMiles = string.IsNullOrEmpty(query) ? EmptyQueryRadiusMiles : QueryRadiusMiles;
            double radiusDegrees = MathUtil.ConvertUnits(radiusMiles, DistanceUnit.MILES, DistanceUnit.DEGREES);
            BoundingBox searchBox = new BoundingBox(pointBox);
            searchBox.Inflate(radiusDegrees);
            return Search(query, searchBox, pointBox, poiTypes, countries, limit, resultType);
        }

        /// <summary>
        /// The same box serves both as the search area and as the scoring area.
        /// </summary>
        public static LocationSearchSuggestion[] Search(string query, BoundingBox searchArea, PoiType[] poiTypes, Country[] countries, int limit, LocationSearch.ResultType resultType)
        {
            return Search(query, searchArea, searchArea, poiTypes, countries, limit, resultType);
        }

        private static LocationSearchSuggestion[] Search(string query, BoundingBox searchBox, BoundingBox scoreBox, PoiType[] poiTypes, Country[] countries, int limit, LocationSearch.ResultType resultType)
        {
            SearchCollector collector = new SearchCollector();
            collector.limit = limit;
            collector.matches = new List<Poi>();
            // CollectMatch returns false once the collector holds limit plus 40 matches.
            DataQuery.QueryPoiIncremental(searchBox, poiTypes, query, countries, new Func<Poi, bool>(collector.CollectMatch));

            LocationSearchSuggestion[] suggestions = CreateSuggestions(collector.matches, query, scoreBox, resultType);
            Array.Sort<LocationSearchSuggestion>(suggestions, new Comparison<LocationSearchSuggestion>(LocationSearch.CompareSuggestions));
            // Trims to the smaller of the limit and the number of suggestions left after the nulls
            // are removed.
            return ArrayUtils.SubArray<LocationSearchSuggestion>(suggestions, 0, MathUtil.Min<int>(new int[] { suggestions.Length, collector.limit }));
        }

        /// <summary>
        /// Keeps only one entry among nearby POIs whose names contain one another. A new POI is
        /// dropped if its name contains or equals a nearby kept name, and any kept POI whose longer
        /// name contains the new name is removed, so the shorter name survives.
        /// </summary>
        private static void AddUnique(List<Poi> matches, Poi poi)
        {
            string poiName = GetComparableName(poi);
            foreach (Poi existing in matches)
            {
                if (IsDuplicate(poi, existing, poiName, GetComparableName(existing), true))
                {
                    return;
                }
            }

            // Iterates backward so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = matches.Count - 1; i >= 0; i--)
            {
                if (IsDuplicate(matches[i], poi, GetComparableName(matches[i]), poiName, false))
                {
                    matches.RemoveAt(i);
                }
            }

            matches.Add(poi);
        }

        /// <summary>
        /// First is a duplicate of second when firstName contains secondName (strictly longer
        /// unless allowEqualLength) and the squared approximate distance is under the threshold.
        /// </summary>
        private static bool IsDuplicate(Poi first, Poi second, string firstName, string secondName, bool allowEqualLength)
        {
            bool containsName = firstName.IndexOf(secondName) >= 0 && (firstName.Length > secondName.Length || allowEqualLength);
            // With containment, equal lengths mean identical names; if the phone also matches, a
            // threshold nine times larger is used.
            bool samePlace = firstName.Length == secondName.Length && first.Phone == second.Phone;
            int threshold = samePlace ? 9000000 : 1000000;
            return containsName && MathUtil.SquaredApproxDistance(first.Location, second.Location) < threshold;
        }

        private static string GetComparableName(Poi poi)
        {
            // Spelling "&" as "and" lets "A & B" and "A and B" compare as the same name.
            return StringUtil.Normalize(poi.Name).Replace("&", "and");
        }

        private static LocationSearchSuggestion[] CreateSuggestions(IEnumerable<Poi> matches, string query, BoundingBox searchArea, LocationSearch.ResultType resultType)
        {
            SuggestionBuilder builder = new SuggestionBuilder();
            builder.query = query;
            builder.searchArea = searchArea;
            builder.resultType = resultType;
            LocationSearchSuggestion[] suggestions = ArrayUtils.ConvertAll<Poi, LocationSearchSuggestion>(matches, new Function<LocationSearchSuggestion, Poi>(builder.CreateSuggestion));
            // Suggestions whose reverse geocode gave no address come back null and are removed
            // here.
            return ArrayUtils.FindAll<LocationSearchSuggestion>(suggestions, new Predicate<LocationSearchSuggestion>(IsNotNull));
        }

        /// <summary>
        /// An empty query scores by distance alone. Otherwise the score is 0.4 × distance + 0.4 ×
        /// name + 0.2; for example, distance 1 and name 0.5 give 0.4 + 0.2 + 0.2 = 0.8.
        /// </summary>
        public static double ComputeConfidence(string name, LatLon location, string query, BoundingBox searchArea)
        {
            if (string.IsNullOrEmpty(query))
            {
                return DistanceConfidence(location, searchArea);
            }

            return DistanceConfidence(location, searchArea) * DistanceWeight + NameConfidence(name, query) * NameWeight + (1d - DistanceWeight - NameWeight);
        }

        /// <summary>
        /// Inside the box, the closest point is the location itself. The score is reduced by the
        /// precision lost between the location and the box, plus a tenth of the precision lost
        /// between the box centre and that closest point, and never falls below 0.
        /// </summary>
        private static double DistanceConfidence(LatLon location, BoundingBox searchArea)
        {
            LatLon closest = searchArea.ClosestPoint(location);
            double outsidePenalty = 1d - MathUtil.PrecisionForDistance(location, closest);
            double centerPenalty = (1d - MathUtil.PrecisionForDistance(searchArea.Center, closest)) / 10d;
            return Math.Max(0d, 1d - outsidePenalty - centerPenalty);
        }

        /// <summary>
        /// A query not found in the name scores 0.3 / (editDistance × 0.15 + 1), so a distance of 2
        /// gives about 0.23. Only the first occurrence of a found query is scored.
        /// </summary>
        private static double NameConfidence(string name, string query)
        {
            name = StringUtil.Normalize(name);
            query = StringUtil.Normalize(query);
            int position = name.IndexOf(query);
            if (position < 0)
            {
                int distance = MathUtil.EditDistance(name, query);
                return MaxFuzzyNameScore / (distance * EditDistancePenalty + 1d);
            }

            string prefix = name.Substring(0, position);
            string suffix = name.Substring(position + query.Length);
            double wordScore = 1d;
            // A non-empty prefix that does not end in whitespace means the match starts mid-word,
            // which cuts the score to 0.2.
            if (prefix.Length > 0 && prefix.TrimEnd().Length == prefix.Length)
            {
                wordScore = InnerWordMatchScore;
            }

            // Text before and after the match lowers the score. For "city cafe" with query "cafe",
            // the prefix "city " gives 1 / (5 × 0.2 + 1) = 0.5 and the empty suffix gives 1, for
            // 0.5 in all.
            double prefixScore = 1d / (prefix.Length * PrefixLengthPenalty + 1d);
            double suffixScore = 1d / (suffix.Length * SuffixLengthPenalty + 1d);
            return wordScore * prefixScore * suffixScore;
        }

        private static string FormatDisplayText(Poi poi, Address address)
        {
            return string.Format("{0}, {1}", poi.Name, address.ToString());
        }

        private static bool IsNotNull(LocationSearchSuggestion suggestion)
        {
            return suggestion != null;
        }

        /// <summary>
        /// Ordered by name, then by category, which is the order that BinarySearch in AddEntry and
        /// FindPoiTypes depends on.
        /// </summary>
        private class PoiNameEntry : System.IComparable<PoiSearchHelper.PoiNameEntry>
        {
            public string Name;
            public PoiType Category;
            public PoiNameEntry()
            {
            }

            public int CompareTo(PoiSearchHelper.PoiNameEntry other)
            {
                int a = this.Name.CompareTo(other.Name);
                if (a == 0)
                {
                    return this.Category.CompareTo(other.Category);
                }

                return a;
            }
        }

        private sealed class SearchCollector
        {
            public List<Poi> matches;
            public int limit;
            public SearchCollector()
            {
            }

            /// <summary>
            /// Adds the POI through the duplicate filter and reports whether fewer than limit plus
            /// 40 matches are held.
            /// </summary>
            public bool CollectMatch(Poi poi)
            {
                PoiSearchHelper.AddUnique(this.matches, poi);
                return this.matches.Count < this.limit + ExtraCandidates;
            }
        }

        /// <summary>
        /// Carries the query, scoring area and result type so that a single-argument method can
        /// build each suggestion.
        /// </summary>
        private sealed class SuggestionBuilder
        {
            public string query;
            public BoundingBox searchArea;
            public Zennetia.SyraLor.Geocoding.LocationSearch.ResultType resultType;
            public SuggestionBuilder()
            {
            }

            /// <summary>
            /// Returns null when reverse geocoding gives no result or no address.
            /// </summary>
            public LocationSearchSuggestion CreateSuggestion(Poi poi)
            {
                GeoCodeFull geoCodeFull = GeoCoder.ReverseGeoCodeFull(poi.Location);
                if (geoCodeFull == null || geoCodeFull.Address == null)
                {
                    return null;
                }

                Address address = geoCodeFull.Address;
                // Sets the house number to -1 before the address is used for the display text and
                // the found address.
                address.Number = -1;
                var suggestion = new LocationSearchSuggestion
                {
                    Name = poi.Name,
                    ResultType = this.resultType,
                    PoiTypes = new PoiType[] { poi.Type },
                    Location = poi.Location,
                    BoundingBox = null,
                    Confidence = PoiSearchHelper.ComputeConfidence(
                    poi.Name, 
                    poi.Location, 
                    this.query, 
                    this.searchArea), 
                    StreetName = string.IsNullOrEmpty(address.PrimaryName) ? null : address.PrimaryName,
                    Regions = address.Regions, 
                    Subregions = address.SubRegions, 
                    RegionLevel = -999, 
                    PostCode = string.IsNullOrEmpty(address.PostalCode) ? null : address.PostalCode, 
                    Country = address.Country,
                    DisplayText =
                    PoiSearchHelper.FormatDisplayText(
                    poi, address), 
                    Address = address.ToGeocodeResult().FoundAddress
                };
                suggestion.SetLink(geoCodeFull.StreetLink);
                return suggestion;
            }
        }
    }
}
