/*
 * Represents a named region backed by one or more Region2 entries, kept in entriesByKey under the
 * DrillDownGeoCoder2 store each came from. Subregion and street searches run over every store and
 * entry. Subregion results are folded back into RegionData objects by MergeRegions, which joins
 * entries that share name and category and whose boxes overlap. Parents, the hierarchy string and
 * the ancestor chain are built on demand from each entry's Parent, with fresh RegionData objects
 * each time. Location and the combined bounding boxes are computed lazily, and Location caches
 * some of its answers in the location field.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Zennetia.SyraLor.Util;
using Support;

namespace Zennetia.SyraLor
{
    public class RegionData : IRegionSearcher, ISearchResult, IComparable
    {
        #region members
        /// <summary>
        /// Category copies the entry's Level, while the public Level property holds CountAtLevel;
        /// IsCity, IsSuburb and the MergeRegions key all use Category.
        /// </summary>
        internal readonly int Category;
        public readonly bool IsCity, IsSuburb;
        
        string name;
        /// <summary>
        /// Entries backing this region, grouped by the store that returned them; the constructor
        /// adds one entry, so a newly built object has at least one key.
        /// </summary>
        internal readonly Dictionary<DrillDownGeoCoder2, List<Region2>> entriesByKey
            = new Dictionary<DrillDownGeoCoder2, List<Region2>>();
        readonly DeferredValue<List<BoundingBox>> boundingBoxes;

        /// <summary>
        /// Supplies a new cancel flag for each street search made through the IntPtr overload of
        /// SearchStreets.
        /// </summary>
        readonly GeocodeContext searchContext = new GeocodeContext();
        int level;
        /// <summary>
        /// Cached delegate for HierarchyString's parent formatting, created on first use.
        /// </summary>
        static Function<string, RegionData> toHierarchyString;
        LatLon location = LatLon.Empty;

        /// <summary>
        /// Cached area comparer for MergeRegions, created on first use.
        /// </summary>
        static Comparison<Region2> sortBySize;
        
        #endregion

        /// <summary>
        /// The first entry fixes Name, Level and Category, and entries added later by MergeRegions
        /// do not change them. A Level of 0 marks a city and any negative Level a suburb.
        /// </summary>
        internal RegionData(Region2 regionInfo)
        {
            SortIndexAndHandle(regionInfo);
            Level = regionInfo.CountAtLevel;
            Category = regionInfo.Level;
            name = regionInfo.Name;

            IsCity = regionInfo.Level == 0;
            IsSuburb = regionInfo.Level < 0;

            boundingBoxes = new DeferredValue<List<BoundingBox>>(CombineBoundingBoxes); 
        }
        
        /// <summary>
        /// Appends the entry to its store's list, creating the list on that store's first entry.
        /// </summary>
        void SortIndexAndHandle(Region2 regionInfo)
        {
            if(!entriesByKey.ContainsKey(regionInfo.Store))
                entriesByKey[regionInfo.Store]
                    = new List<Region2>();

            entriesByKey[regionInfo.Store].Add(regionInfo);
        }
         
        /// <summary>
        /// Returns the first key the dictionary enumerator yields, so KeyLevel and KeyCountry both
        /// read that one store even when several are present.
        /// </summary>
        DrillDownGeoCoder2 FirstOrDefaultIndexAndHandle()
        {
            var enumerator = entriesByKey.Keys.GetEnumerator();
            enumerator.MoveNext();
            return enumerator.Current;
        }

        #region proprties

        internal int KeyLevel
        {
            get { return (int)FirstOrDefaultIndexAndHandle().FileId; }
        }

        internal Country KeyCountry
        {
            get { return FirstOrDefaultIndexAndHandle().Country; }
        }

        public int Level
        {
            get { return level; }
            private set
            {
                level = value;
            }
        }

        public string Name
        {
            get { return name; }
        }
        #endregion

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Builds the name, a city or suburb tag, then each parent's own HierarchyString joined by
        /// " / ", recursing up to the top. For a city X with one parent whose string is P, the
        /// result is "X (city), P"; with parents P and Q it is "X (city), [P / Q]".
        /// </summary>
        public string HierarchyString
        {
            get
            {
                var suffix = IsCity ? " (city)" : IsSuburb ? " (suburb)" : string.Empty;
                string result;

                var parentRegions = GetParentRegions();
                if (parentRegions.Length > 0)
                {
                    var parents = string.Join(" / ", ArrayUtils.ConvertAll(parentRegions, toHierarchyString ?? (toHierarchyString = Function)));
                    if (parentRegions.Length > 1)
                        result = string.Format("{0}{1}, [{2}]", Name, suffix, parents);
                    else
                        result = string.Format("{0}{1}, {2}", Name, suffix, parents);
                }
                else
                    result = string.Format("{0}{1}", Name, suffix);

                return result;
            }
        }

        /// <summary>
        /// Returns a new array copy of the combined list on each call.
        /// </summary>
        public BoundingBox[] GetBoundingBoxes()
        {
            return boundingBoxes.Value.ToArray();
        }

        /// <summary>
        /// Buckets every entry of the given regions by name plus category. Inside each bucket, it
        /// clusters entries whose boxes overlap, either directly or through a chain of other
        /// entries.
        /// </summary>
        internal static RegionData[] MergeRegions(RegionData[] regions)
        {
            Dictionary<string, List<Region2>> regionNameDic
                = new Dictionary<string, List<Region2>>();

            foreach (var region in regions)
            {
                var index = StringKey(region);
                List<Region2> regionList;
                if (!regionNameDic.TryGetValue(index, out regionList))
					regionList = regionNameDic [index] = new List<Region2> ();
                foreach (var entries in region.entriesByKey.Values)
                {
                    regionList.AddRange(entries);
                }
            }

            var mergedRegions = new List<RegionData>(regions.Length);
            var groups = new List<List<Region2>>();
            foreach (var pair in regionNameDic)
            {
                foreach (var candidate in pair.Value)
                {
                    // A candidate that touches several groups joins them: all are moved into the
                    // first and emptied. For boxes A, B and C where only A–C and B–C overlap, A
                    // and B start two groups. C then pulls B's group into A's, leaving one group
                    // of three and one empty list.
                    var list = groups.FindAll(group => regionMatchesPredicate(group, candidate));
                    if (list.Count == 0)
                        groups.Add(new List<Region2>(new[] { candidate }));
                    else
                    {
                        var primary = list[0];

                        for (var i = 1; i < list.Count; i++)
                        {
                            primary.AddRange(list[i]);
                            list[i].Clear();
                        }

                        primary.Add(candidate);
                    }
                }

                // Empty lists left by joining are skipped, and the first entry of each group sets
                // the merged region's name and levels.
                foreach (var value in groups)
                {
                    if (value.Count == 0)
                        continue;
                    var merged = new RegionData(value[0]);
                    foreach (var rInfo in value.Skip(1))
                    {
                        merged.SortIndexAndHandle(rInfo);
                    }
                    mergedRegions.Add(merged);

                    foreach (var entry in merged.entriesByKey)
                    {
                        // Sorts each store's entries by box area, smallest first. The areas are
                        // compared directly, so fractional differences keep their order.
                        entry.Value.Sort(sortBySize ?? (sortBySize = (first, second) => (first.Bounds.Height * first.Bounds.Width).CompareTo(second.Bounds.Height * second.Bounds.Width)));
                    }
                }
                // Groups are reset for each bucket, so entries with different names or categories
                // never merge.
                groups.Clear();
            }

            return mergedRegions.ToArray();
        }

        /// <summary>
        /// Concatenates name and category, so "North" at category 1 gives "North1".
        /// </summary>
        static string StringKey(RegionData value)
        {
            return value.name + value.Category;
        }

        /// <summary>
        /// Normalizes, upper-cases and trims the query. Each store then searches below each of its
        /// entries at every level from one under Category down to minus MaxDescendLevel; for
        /// Category 2 and MaxDescendLevel 1 that is levels 1, 0 and -1.
        /// </summary>
        public RegionSearchResult GetSubregion(string searchString)
        {
            StringUtil.NormalizeInPlace(ref searchString);
            searchString = searchString.ToUpper().Trim();

            SearchResult status = SearchResult.SearchCompleted;
            var allRegionInformation = new List<RegionData>();
            foreach (var pair in entriesByKey)
            {
                foreach (var region in pair.Value)
                {
                    for (var maxLevel = Category - 1; maxLevel >= -pair.Key.MaxDescendLevel; maxLevel--)
                    {
						// An empty query uses Step.Third instead of Step.First. Each call
						// overwrites status, so the returned status comes from the last search
						// made, or is SearchCompleted if none ran.
						var results = pair.Key.SearchRegions(maxLevel, region, searchString, string.IsNullOrEmpty(searchString) ? Step.Third : Step.First, 2147483647u, out status);
						allRegionInformation.AddRange (results);
                    }
                }
            }

            // Merging returns entries with one name and category and overlapping boxes as a single
            // RegionData.
            var searchResult = new RegionSearchResult{Results = MergeRegions(allRegionInformation.ToArray()), Status = status};
            return searchResult;
        }

        public RegionSearchResult GetRegions(int level, string searchstring)
        {
            var answer = GetSubregion(searchstring);
            // Filters on the Level property, which holds the CountAtLevel value, after merging.
            answer.Results = ArrayUtils.FindAll(answer.Results, region => region.Level == level);
            return answer;
        }

        public RegionSearchResult GetRegions(int level)
        {
            return GetRegions(level, string.Empty);
        }

        /// <summary>
        /// Searches the stores one by one, collecting raw hits in allResults. Cancellation, a
        /// timeout, or more than 220 streets (counting what results already held) stops the loop at
        /// once, adds the hits and returns that status.
        /// </summary>
        internal SearchResult SearchStreets(string search, int maxLevel, GeocodeContext.CancelFlag cancelFlag,
            List<StreetData> results)
        {
            var status = SearchResult.NothingToSearchFor;
            var allResults = new List<StreetData>();

            // Only search for streets which have region as an ancestor
            foreach (var pair in entriesByKey)
            {
                var handle = pair.Key;
                status = handle.SearchStreet(search, maxLevel, cancelFlag, allResults, pair.Value, "", false, "");
                switch (status)
                {
                    case SearchResult.SearchCancelled:
                        break;
                    case SearchResult.Timeout:
                        break;
                    default:
                        if (results.Count + allResults.Count > 220)
                            status = SearchResult.TooManyResults;
                        break;
                }
                switch (status)
                {
                    case SearchResult.SearchCancelled:
                        break;
                    case SearchResult.Timeout:
                        break;
                    default:
                        // Any other status moves on to the next store, so only the last store's
                        // status survives the loop.
                        if (status != SearchResult.TooManyResults)
                            continue;
                        break;
                }

                AddStreets(results, allResults);
                return status;
            }

            AddStreets(results, allResults);
            // A one-character query reports TooManyResults even though its hits were added.
            if (search.Length == 1)
                return SearchResult.TooManyResults;
            return status;
        }

        /// <summary>
        /// Each hit is split by connectivity before it is added. The whole results list, including
        /// entries already in it, is sorted afterwards.
        /// </summary>
        void AddStreets(List<StreetData> results, List<StreetData> allResults)
        {
            foreach (var streetData in allResults)
            {
                results.AddRange(streetData.SplitByConnectivity());
            }
            results.Sort();
        }

        public StreetSearchResult GetStreets(string search)
        {
            if (string.IsNullOrEmpty(search))
            {
                return new StreetSearchResult{Results = new StreetData[0], Status = SearchResult.NothingToSearchFor};    
            }

			// The 4-byte unmanaged block is zeroed before the call and freed after it returns.
			var searchIdPtr = Marshal.AllocHGlobal(4);
            Marshal.WriteInt32(searchIdPtr, 0);
			var results = SearchStreets (search, -1, searchIdPtr, 0);
			Marshal.FreeHGlobal (searchIdPtr);
			return results;
        }

        internal StreetSearchResult SearchStreets(string search, int maxLevel, IntPtr searchId, int searchMaximum)
        {
            var results = new List<StreetData>();
            // Passes 220 as the level limit and a new cancel flag from searchContext to the
            // list-based overload.
            return new StreetSearchResult { Status = SearchStreets(search, 220, searchContext.NewCancelFlag(), results), Results = results.ToArray() };
        }

        /// <summary>
        /// Wraps each entry's non-null Parent in a new RegionData, one per entry and with no
        /// merging. Entries that share a parent therefore yield duplicates, and each call returns
        /// new objects.
        /// </summary>
        public RegionData[] GetParentRegions()
        {
            var parentRegions = new List<RegionData>();

            foreach (var pair in entriesByKey)
            {
                foreach (var regInfo in pair.Value)
                {
                    if(regInfo.Parent != null)
                        parentRegions.Add(new RegionData(regInfo.Parent));
                }
            }

            return parentRegions.ToArray();
        }

        /// <summary>
        /// Follows the first parent upward until none is left, then reverses the list, so it runs
        /// from the top region down to this one: a chain this, P, T comes back as T, P, this.
        /// </summary>
        internal RegionData[] GetHierarchy()
        {
            var regionHierarchy = new List<RegionData>();

            var region = this;
            while (region != null)
            {
                regionHierarchy.Add(region);
                if (region.GetParentRegions().Length == 0)
                    break;
                region = region.GetParentRegions()[0];
            }
            regionHierarchy.Reverse();
            return regionHierarchy.ToArray();
        }

        /// <summary>
        /// Includes this region itself when its Category equals level.
        /// </summary>
        internal RegionData[] GetAncestorsAtLevel(int level)
        {
            return ArrayUtils.FindAll(GetHierarchy(), region => region.Category == level);
        }

        /// <summary>
        /// Follows the first parent at each step, as GetHierarchy does, and returns the region that
        /// has none.
        /// </summary>
        RegionData TopRegion()
        {
            var region = this;
            while (region.GetParentRegions().Length != 0)
                region = region.GetParentRegions()[0];
            return region;
        }
        /// <summary>
        /// Only makes sense for cities / suburbs
        /// </summary>
        LatLon FindByTopShortestMatchingName()
        {
            // Both names are normalized before the lookup. KeyLevel and KeyCountry come from the
            // first store for every store tried.
            var topRegionName = TopRegion().Name;
            var name = Name;
            StringUtil.NormalizeInPlace(ref topRegionName);
            StringUtil.NormalizeInPlace(ref name);
            foreach (var handle in entriesByKey.Keys)
            {
                var regions = entriesByKey[handle];

                var matchingBox = LatLon.Empty;
                // Choose the first bounding box we find which contains a city location
                foreach (var region in regions)
                {
                    var boundingBox = region.Bounds;
                    matchingBox = GBMarshalHelper.GetCityLocation(new[] { KeyLevel }, name, topRegionName, KeyCountry, boundingBox);
                    // A result inside the entry's box is cached in location; otherwise the loop
                    // goes on.
                    if (matchingBox.IsWithin(boundingBox.BottomLeft, boundingBox.TopRight))
                    {
                        return location = matchingBox; // found it :)
                    }
                }
                // If we didn't find a valid location, choose the first bounding box's center
                if (!matchingBox.IsValid)
                    return regions[0].Bounds.Center;
            }

            // Reached when the last lookup in every store gave a valid point outside its box.
            return LatLon.Empty;
        }

        /// <summary>
        /// Returns the cached location if one is set. Cities and suburbs go through the name
        /// lookup, whose box-center fallback is not cached. Other regions cache the center of the
        /// first entry's box.
        /// </summary>
        public LatLon Location
        {
            get
            {
                if (location != LatLon.Empty)
                    return location;
                if(IsCity || IsSuburb)
                    return FindByTopShortestMatchingName();

                foreach (var handle in entriesByKey.Keys)
                {
                    var regions = entriesByKey[handle];
                    foreach (var regionInfo in regions)
                    {
                        location = regionInfo.Bounds.Center;
                        return location;
                    }
                }

                // Thrown when no store holds any entry.
                throw new Exception("Unexpected behaviour");
            }
        }

        /// <summary>
        /// Prefix match of the normalized query against the normalized name.
        /// </summary>
        public bool MatchesQuery(string query)
        {
            var lowercaseName = Name;
            StringUtil.NormalizeInPlace(ref lowercaseName);
            StringUtil.NormalizeInPlace(ref query);
            return lowercaseName.StartsWith(query);
        }

        /// <summary>
        /// Orders by Name alone; an argument that is not a RegionData throws on the cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = (RegionData)obj;
            return Name.CompareTo(other.Name);
        }

        /// <summary>
        /// Gathers the box of every entry across all stores, for the deferred value behind
        /// GetBoundingBoxes.
        /// </summary>
        List<BoundingBox> CombineBoundingBoxes()
        {
            var list = new List<BoundingBox>();
            foreach (var pair in entriesByKey)
                foreach (var entry in pair.Value)
                    list.Add(entry.Bounds);
            return list;
        }

        static string Function(RegionData region)
        {
            return region.HierarchyString;
        }

        /// <summary>
        /// True when the candidate's box intersects the box of any member of the group.
        /// </summary>
        static bool regionMatchesPredicate(List<Region2> group, Region2 candidate)
        {
            return group.Exists(existing => existing.Bounds.Intersects(candidate.Bounds));
        }
    }
}
