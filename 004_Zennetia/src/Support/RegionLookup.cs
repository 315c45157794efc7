/*
 * Resolves autocomplete text against the region, postcode and street data of one data set and
 * country, using a geometry connection and a search connection. FindRegionMatches drops trailing
 * words until a region name matches, and SearchAddressRegions and FindRegionsAt turn words into
 * (cluster id, region id) pairs whose ancestor names must also fit the remaining words.
 * SearchStreets runs a string B-tree search whose row handler filters streets and stops on
 * cancellation, a result check or a SearchTimeout. All prepared statements are shared, so each use
 * binds, reads and resets them under lock(this). Region names, region bounds and postcode sets are
 * cached, and Dispose releases the statements and both connections.
 */
namespace Support
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Addresses;
    using Zennetia.SyraLor.Database;
    using Zennetia.SyraLor.Geocoding;
    using Zennetia.SyraLor.Indexes;
    using Zennetia.SyraLor.Util;

    /// <summary>
    /// Owns its prepared statements and both connections, so callers must Dispose it. Cache reads
    /// happen outside the lock, and only database work is serialized.
    /// </summary>
    internal class RegionLookup : IDisposable
    {
        /// <summary>
        /// A single region hit from QueryRegions, carrying its bounds and its distance from the
        /// caller's location for sorting.
        /// </summary>
        public class RegionMatch
        {
            public int RegionId;
            public int ParentId;
            public string RegionName;
            public int Level;
            /// <summary>
            /// Distance from the query location to Bounds, computed by
            /// AutocompleteGeocoder.DistanceToBox.
            /// </summary>
            public double Distance;
            /// <summary>
            /// Never null in a returned match, because QueryRegions drops regions that have no
            /// stored bounds.
            /// </summary>
            public BoundingBox Bounds;
            /// <summary>
            /// Set by FindRegionMatches: -1 when the whole primary query matched, otherwise the
            /// character length of the leading part that matched.
            /// </summary>
            public int Rank;
        }

        /// <summary>
        /// Lets a street search go on for a grace period once its result budget is used up. The
        /// caller sets ResultsRemaining and calls ConsumeResults, and the search's row handler
        /// polls Cancelled.
        /// </summary>
        public class SearchTimeout
        {
            /// <summary>
            /// One-shot timer, created at most once, and only after the budget reaches zero.
            /// </summary>
            private Timer timer;
            private TimeSpan timeout;
            private bool cancelled;
            /// <summary>
            /// Budget of results still allowed before the grace timer starts. It starts at 0, so
            /// the first ConsumeResults call starts the timer unless the caller has raised it.
            /// </summary>
            private int resultsRemaining;

            public SearchTimeout(TimeSpan timeout)
            {
                this.timeout = timeout;
            }

            public bool Cancelled
            {
                get
                {
                    return cancelled;
                }
                set
                {
                    cancelled = value;
                }
            }
            
            public int ResultsRemaining
            {
                get
                {
                    return resultsRemaining;
                }
                set
                {
                    resultsRemaining = value;
                }
            }

            /// <summary>
            /// Example: with ResultsRemaining 5, ConsumeResults(3) leaves 2 and does nothing more,
            /// and a further ConsumeResults(4) clamps the budget to 0 and starts the timer.
            /// </summary>
            public void ConsumeResults(int count)
            {
                ResultsRemaining -= count;
                if (ResultsRemaining <= 0)
                {
                    ResultsRemaining = 0;
                    StartTimer();
                }
            }

            /// <summary>
            /// A zero timeout means no grace period, so the search is cancelled at once. Any other
            /// value arms a single delayed cancellation.
            /// </summary>
            private void StartTimer()
            {
                if (timeout.TotalSeconds == 0)
                {
                    Cancelled = true;
                }
                else
                {
                    // Guards against arming a second timer when the budget is consumed again, or
                    // after cancellation has already happened.
                    if (timer == null && !Cancelled)
                    {
                        TimerCallback callback;
                        callback = OnTimerElapsed;
                        // A due time of timeout.TotalMilliseconds with a period of -1 fires once
                        // and never repeats.
                        timer = new Timer(callback, null, (int)timeout.TotalMilliseconds, -1);
                    }
                }
            }

            /// <summary>
            /// Disarms a pending timer so it cannot fire after the object is finalized. Change(-1,
            /// -1) sets both the due time and the period to infinite.
            /// </summary>
            ~SearchTimeout()
            {
                lock (this)
                {
                    if (timer != null)
                    {
                        timer.Change(-1, -1);
                    }
                }
            }

            /// <summary>
            /// Runs on a thread-pool thread. It sets the flag the search polls and drops the
            /// finished timer under the same lock the finalizer takes.
            /// </summary>
            private void OnTimerElapsed(object state)
            {
                lock (this)
                {
                    Cancelled = true;
                    timer = null;
                }
            }
        }

        private const int RegionCacheSize = 1000;
        /// <summary>
        /// Number of collected streets after which each new street triggers a call to the caller's
        /// resultsFilter, asking whether the search should go on.
        /// </summary>
        private const int ResultsCheckThreshold = 10;
        private const int PostcodeCacheSize = 20;
        /// <summary>
        /// Serves the bounds and postcode statements. The search connection serves region and
        /// cluster name lookups.
        /// </summary>
        private readonly DBConnection geometryConnection;
        private readonly DBConnection searchConnection;
        private readonly uint dataSetId;
        private readonly Country country;
        /// <summary>
        /// Last name yielded for every region chain in GetRegionNames, so the country name can
        /// satisfy a query word.
        /// </summary>
        private readonly string normalizedCountryName;
        private readonly AddressMatcher addressMatcher;
        private readonly DrillDownIndex drillDownIndex;
        private readonly PreparedStatement boundsStatement;
        private readonly PreparedStatement regionPrefixStatement;
        private readonly PreparedStatement regionExactStatement;
        private readonly PreparedStatement regionNameStatement;
        private readonly PreparedStatement clusterPrefixStatement;
        private readonly PreparedStatement clusterExactStatement;
        private readonly PreparedStatement postcodeStatement;
        private readonly PreparedStatement nearbyPostcodeStatement;

        /// <summary>
        /// Maps a region id to its name and parent id. Ids with no row are cached too, with a
        /// default pair.
        /// </summary>
        private LookupTable<int, Pair<string, int>> regionNameCache =
            new LookupTable<int, Pair<string, int>>(1000);            // CACHE
        
        private LookupTable<int, BoundingBox> regionBoundsCache =
            new LookupTable<int, BoundingBox>(1000);                  // CACHE
        
        /// <summary>
        /// Keyed by the postcode text as the caller passed it, so spacing and case variants of one
        /// postcode get separate entries.
        /// </summary>
        private LookupTable<string, Set<int>> postcodeCache =
            new LookupTable<string, Set<int>>(20);    // SET CACHE
        
        /// <summary>
        /// Same as postcodeCache, but filled from the nearby-postcode query instead of the exact
        /// one.
        /// </summary>
        private LookupTable<string, Set<int>> nearbyPostcodeCache =
            new LookupTable<string, Set<int>>(20);    // SET CACHE

        /// <summary>
        /// Union of the bounds of every top-level region. It stays null when no top-level region
        /// has bounds.
        /// </summary>
        private BoundingBox geocoderBoundingBox;

        /// <summary>
        /// The geometry and search connections are owned from here on, because Dispose closes both.
        /// </summary>
        public RegionLookup(DBConnection geometryConnection, DBConnection searchConnection, uint dataSetId, Country country)
        {
            this.geometryConnection = geometryConnection;
            this.searchConnection = searchConnection;
            this.dataSetId = dataSetId;
            this.country = country;
            // Normalized once, so every later region-chain comparison uses the same form of the
            // country name.
            normalizedCountryName = StringUtil.Normalize(CountryToString.ToString(this.country));

            addressMatcher = new AddressMatcher(this.dataSetId, this.country);
            drillDownIndex = new DrillDownIndex(this.dataSetId, this.country);

            boundsStatement = this.geometryConnection.Prepare(SqlQueries.RegionBoundsById);
            // The prefix statements take a half-open range: searchname from @rname up to, but not
            // including, StringUtil.LexicalIncrement of it. This matches every name that starts
            // with the bound text.
            regionPrefixStatement = this.searchConnection.Prepare("SELECT regionid, parentid, name, level from regioninfo WHERE searchname >= @rname AND searchname < @rname2");
            regionExactStatement = this.searchConnection.Prepare("SELECT regionid, parentid, name, level from regioninfo WHERE searchname = @rname");
            regionNameStatement = this.searchConnection.Prepare("SELECT parentid, name, level from regioninfo WHERE regionid = @rid");
            clusterPrefixStatement = this.searchConnection.Prepare("SELECT cl.clusterid, ri.regionid from clusters cl INNER JOIN regioninfo ri ON cl.regionid = ri.regionid WHERE ri.searchname >= @rname AND ri.searchname < @rname2");
            clusterExactStatement = this.searchConnection.Prepare("SELECT cl.clusterid, ri.regionid, ri.parentid from clusters cl INNER JOIN regioninfo ri ON cl.regionid = ri.regionid WHERE ri.searchname = @rname");
            postcodeStatement = this.geometryConnection.Prepare("SELECT rli.* from pctofakezip pc INNER JOIN rlidtofakezip fz ON pc.fakezip = fz.fakezip INNER JOIN regionlevelinfo rli ON rli.id = fz.rlid WHERE pc.prefix like @postcode");
            nearbyPostcodeStatement = this.geometryConnection.Prepare("SELECT rli.* from pctofakezip pc INNER JOIN rlidnearbyfakezip fz ON pc.fakezip = fz.fakezip INNER JOIN regionlevelinfo rli ON rli.id = fz.rlid WHERE pc.prefix like @postcode limit 50");

            // Must run last, because it needs both searchConnection and the prepared
            // boundsStatement.
            GeocoderBoundingBox = ComputeGeocoderBoundingBox();
        }

        public BoundingBox GeocoderBoundingBox
        {
            get
            {
                return geocoderBoundingBox;
            }
            private set
            {
                geocoderBoundingBox = value;
            }
        }

        public uint DataSetId
        {
            get
            {
                return dataSetId;
            }
        }

        /// <summary>
        /// Unions the bounds of all regions with parentid -1 and a non-negative level. It returns
        /// null when none of them has bounds.
        /// </summary>
        private BoundingBox ComputeGeocoderBoundingBox()
        {
            BoundingBox result = null;
            // A throwaway statement, so it is disposed here, unlike the prepared fields that live
            // until Dispose.
            using (PreparedStatement statement = searchConnection.Prepare("SELECT regionid from regioninfo WHERE parentid = -1 AND level >= 0"))
            {
                lock (this)
                {
                    try
                    {
                        while (statement.Read())
                        {
                            int regionId = statement.ReadInt(0);
                            BoundingBox bounds = GetRegionBounds(regionId);
                            // Starts from a new box built from the first region's bounds, so the
                            // growing union is a separate object from the one stored in
                            // regionBoundsCache.
                            if (result == null && bounds != null)
                            {
                                result = new BoundingBox(bounds);
                            }
                            else if (bounds != null)
                            {
                                result.Add(bounds);
                            }
                        }
                    }
                    finally
                    {
                        statement.Reset();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the cached box when present. Otherwise it reads two packed corners from the
        /// geometry database. Null means the region has no bounds row, and such misses are not
        /// cached, so they are queried again on each call.
        /// </summary>
        public BoundingBox GetRegionBounds(int regionId)
        {
            BoundingBox bounds = null;
            
            // Checked before taking the lock, so cache hits never wait on a database call running
            // on another thread.
            if (!regionBoundsCache.TryGetValue(regionId, out bounds))
            {
                lock (this)
                {
                    try
                    {
                        boundsStatement.Bind("rid", regionId);
                        if (boundsStatement.Read())
                        {
                            // Each column holds a whole coordinate packed into one 64-bit value.
                            // The two values are used as opposite corners of the box.
                            LatLon first = new LatLon((ulong)boundsStatement.ReadInt64(0));
                            LatLon second = new LatLon((ulong)boundsStatement.ReadInt64(1));
                            bounds = BoundingBox.FromPoints(new LatLon[] { first, second });
                            regionBoundsCache.Add(regionId, bounds);
                        }
                    }
                    finally
                    {
                        // Resetting in finally leaves the shared statement ready for its next
                        // Bind, even when a read throws.
                        boundsStatement.Reset();
                    }
                }
            }
            return bounds;
        }

        /// <summary>
        /// Returns the ids in the rows joined to every postcode prefix that starts with the given
        /// text. With exact false, it uses the nearby table and keeps at most 50 rows.
        /// </summary>
        public Set<int> GetPostcodeRegions(string postcode, bool exact)
        {
            Set<int> regions;
            // Exact and nearby results are kept apart, because the same postcode gives different
            // sets.
            var cache = exact ? postcodeCache : nearbyPostcodeCache;

            if (!cache.TryGetValue(postcode, out regions))
            {
                PreparedStatement statement = exact ? postcodeStatement : nearbyPostcodeStatement;

                lock (this)
                {
                    try
                    {
                        regions = new Set<int>();

                        // Example: " ab1 2" becomes "AB12%", so the LIKE matches every stored
                        // prefix that starts with AB12.
                        var pattern = postcode.Replace(" ", string.Empty).ToUpper() + "%";
                        statement.Bind("postcode", pattern);

                        while (statement.Read())
                        {
                            var columnCount = statement.NumColumns;

                            for (var column = 0; column < columnCount; column++)
                            {
                                // Each regionlevelinfo row holds its own id plus a column for each
                                // level. Only the level columns are taken as region ids, and they
                                // all go into one set, so duplicates collapse.
                                if (statement.ColumnName(column) != "id")
                                {
                                    regions.Add(statement.ReadInt(column));
                                }
                            }
                        }

                        // An empty set is cached as well, so a postcode with no rows is not
                        // queried again.
                        cache.Add(postcode, regions);
                    }
                    finally
                    {
                        statement.Reset();
                    }
                }
            }
            return regions;
        }

        /// <summary>
        /// Drops words from the end of the primary query until some region name matches, then
        /// splits the query after the matched part. Only the full query, and only for a simple
        /// query, is tried as a name prefix. Every shorter form needs an exact name match.
        /// </summary>
        public List<RegionMatch> FindRegionMatches(ref AutocompleteQuery query, LatLon location)
        {
            string remaining = query.PrimaryQuery;
            var matches = new List<RegionMatch>();
            int rank = -1;
            
            while (remaining.Length > 0)
            {
                // Example for "oak st springfield": the full text is tried first. Then "oak st" is
                // tried with rank 6, then "oak" with rank 3. If nothing matches, the text becomes
                // empty, rank becomes 0, and the loop ends with no matches.
                matches = QueryRegions(remaining, query.IsSimpleQuery && rank < 0, location);
                
                if (matches.Count > 0)
                {
                    foreach (var match in matches)
                    {
                        match.Rank = rank;
                    }
                    break;
                }

                RemoveLastWord(ref remaining);
                rank = remaining.Length;
            }
            // Rank stays -1 only when the full query matched, and then the query is left unsplit.
            // Otherwise the query is split at rank, including rank 0 when nothing matched.
            if (rank >= 0)
            {
                query = query.SplitAt(rank);
            }
            return matches;
        }

        /// <summary>
        /// Cuts text at its last space. It returns the word after the space and leaves the trimmed
        /// words before it in text. Example: "new york city" leaves "new york" and returns "city".
        /// When there is no space, or the only space is at index 0, text becomes empty and the
        /// result is empty.
        /// </summary>
        private string RemoveLastWord(ref string text)
        {
            int index = text.LastIndexOf(" ");
            string match = index > 0 ? text.Substring(0, index).TrimEnd() : String.Empty;
            string extra = index > 0 ? text.Substring(index + 1).TrimStart() : String.Empty;
            text = match;
            return extra;
        }

        /// <summary>
        /// Reads every region whose search name equals the name, or starts with it when prefix is
        /// true. Regions without bounds are dropped, and the rest are sorted by distance when a
        /// location is known.
        /// </summary>
        private List<RegionMatch> QueryRegions(string name, bool prefix, LatLon location)
        {
            PreparedStatement statement;

            lock (this)
            {
                try
                {
                    // Only one of the two statements is bound per call. The finally block resets
                    // both, so the unused one is unaffected.
                    if (prefix)
                    {
                        regionPrefixStatement.Bind("rname", name);
                        regionPrefixStatement.Bind("rname2", StringUtil.LexicalIncrement(name));
                        statement = regionPrefixStatement;
                    }
                    else
                    {
                        regionExactStatement.Bind("rname", name);
                        statement = regionExactStatement;
                    }

                    var matches = new List<RegionMatch>();

                    while (statement.Read())
                    {
                        var match = new RegionMatch
                        {
                            RegionId = statement.ReadInt(0),
                            ParentId = statement.ReadInt(1),
                            RegionName = statement.ReadText(2),
                            Level = statement.ReadInt(3),
                        };

                        match.Bounds = GetRegionBounds(match.RegionId);

                        if (match.Bounds != null)
                        {
                            match.Distance = AutocompleteGeocoder.DistanceToBox(match.Bounds, location);
                            matches.Add(match);
                        }
                    }

                    // With an empty location the distances have no meaning, so rows keep the order
                    // the database returned them in.
                    if (!location.Equals(LatLon.Empty))
                    {
                        matches.Sort((x, y) => x.Distance.CompareTo(y.Distance));
                    }

                    return matches;
                }
                finally
                {
                    regionPrefixStatement.Reset();
                    regionExactStatement.Reset();
                }
            }
        }

        /// <summary>
        /// Returns the names of the match's ancestors, nearest parent first and the top level last.
        /// The walk stops at a negative parent id or at an id that has no name row.
        /// </summary>
        public string[] GetParentNames(RegionMatch match)
        {
            List<string> names = new List<string>();
            
            int parentId = match.ParentId;
            while (parentId >= 0)
            {
                Pair<string, int> region = GetRegionName(parentId);
                if (region.first == null) break;
                parentId = region.second;
                names.Add(region.first);
            }
            return names.ToArray();
        }

        /// <summary>
        /// Returns the region's name and parent id, from the cache or from one query. If several
        /// rows match, the last one read wins. If none match, a default pair is cached and
        /// returned.
        /// </summary>
        public Pair<string, int> GetRegionName(int regionId)
        {
            Pair<string, int> region;
            if (!regionNameCache.TryGetValue(regionId, out region))
            {
                lock (this)
                {
                    try
                    {
                        regionNameStatement.Bind("rid", regionId);
                        while (regionNameStatement.Read())
                        {
                            string name = regionNameStatement.ReadText(1);
                            int parentId = regionNameStatement.ReadInt(0);
                            region = new Pair<string, int>(name, parentId);
                        }
                        regionNameCache.Add(regionId, region);
                    }
                    finally
                    {
                        regionNameStatement.Reset();
                    }
                }
            }

            return region;
        }

        /// <summary>
        /// Reverse geocodes the point to an address, lowercases its non-empty region names, and
        /// treats them as a word list for FindExactClusters. The first name is matched exactly, and
        /// the rest must fit its ancestors. No address, or no names, gives an empty list.
        /// </summary>
        internal List<Pair<int, int>> FindRegionsAt(LatLon location, GeocodeContext.CancelFlag options)
        {
            Address address = GeoCoder.ReverseGeoCode(location);

            if (address != null)
            {
                var regions = ArrayUtils.FindAll(address.Regions, region => !string.IsNullOrEmpty(region));
                regions = ArrayUtils.ConvertAll(regions, region => region.ToLower());
                var words = new List<string>(regions);
                if (words.Count > 0)
                {
                    return FindExactClusters(words, options);
                }
            }

            return new List<Pair<int, int>>();
        }

        /// <summary>
        /// Gathers (cluster id, region id) pairs for every suggestion with words. It works on a
        /// clone, so the query's own suggestions are left unchanged.
        /// </summary>
        public List<Pair<int, int>> SearchAddressRegions(AutocompleteQuery query, GeocodeContext.CancelFlag options)
        {
            var clusters = new List<Pair<int, int>>();

            // The nested locks taken by the helpers are re-entered on the same thread, so holding
            // this lock around the whole loop does not deadlock.
            lock (this)
            {
                foreach (var suggestion in query.suggestions)
                {
                    if (suggestion.Words.Count > 0)
                    {
                        var candidate = suggestion.Clone();
                        var found = false;
                        var shifted = false;
                        
                        // Example for a candidate ["oak st springfield"]: a prefix search for the
                        // whole text, then an exact search for "oak st" with "springfield" as a
                        // parent word, then "oak" with "st springfield". After that Words[0]
                        // becomes empty, and the loop ends.
                        while (!found && (!shifted || candidate.Words[0].Length > 0))
                        {
                            // A single word list means no region context is left, so the text is
                            // tried as a region name prefix. Otherwise the first word must match
                            // exactly and its ancestors must contain the other words.
                            if (candidate.Words.Count == 1)
                            {
                                found = AddPrefixClusters(clusters, candidate, options);
                            }
                            else
                            {
                                found = FindExactClusters(clusters, candidate, options);
                            }
                            if (!found)
                            {
                                ShiftLastWord(candidate, shifted);
                                shifted = true;
                            }
                        }
                    }
                }
            }

            return clusters;
        }

        /// <summary>
        /// Moves the last word of Words[0] to the front of Words[1]. On the first shift it inserts
        /// a new second entry instead, so the words already in Words[1] move down a place. When
        /// Words[0] empties, the removed word is dropped.
        /// </summary>
        private void ShiftLastWord(AutocompleteQuery.QueryCandidate candidate, bool alreadyShifted)
        {
            string first = candidate.Words[0];

            string lastWord = RemoveLastWord(ref first);

            candidate.Words[0] = first;

            if (first.Length > 0)
            {
                if (alreadyShifted)
                {
                    candidate.Words[1] = string.Format("{0} {1}", lastWord, candidate.Words[1]);
                }
                else
                {
                    candidate.Words.Insert(1, lastWord);
                }
            }
        }

        /// <summary>
        /// Appends a pair for every cluster whose region name starts with the candidate's first
        /// word. It returns whether any was added before a cancellation.
        /// </summary>
        private bool AddPrefixClusters(List<Pair<int, int>> clusters, AutocompleteQuery.QueryCandidate candidate, GeocodeContext.CancelFlag options)
        {
            bool found = false;

            lock (this)
            {
                try
                {
                    clusterPrefixStatement.Bind("rname", candidate.Words[0]);
                    clusterPrefixStatement.Bind("rname2", StringUtil.LexicalIncrement(candidate.Words[0]));

                    while (clusterPrefixStatement.Read())
                    {
                        // Cancellation keeps what was collected so far and still resets the
                        // statement in finally.
                        if (options.IsCancelled)
                        {
                            break;
                        }

                        var clusterId = clusterPrefixStatement.ReadInt(0);
                        var regionId = clusterPrefixStatement.ReadInt(1);
                        found = true;
                        clusters.Add(new Pair<int, int>(clusterId, regionId));
                    }
                }
                finally
                {
                    clusterPrefixStatement.Reset();
                }
            }

            return found;
        }

        private bool FindExactClusters(List<Pair<int, int>> clusters, AutocompleteQuery.QueryCandidate candidate, GeocodeContext.CancelFlag options)
        {
            List<Pair<int, int>> found = FindExactClusters(candidate.Words, options);
            clusters.AddRange(found);
            return found.Count > 0;
        }

        /// <summary>
        /// The first word must equal a region's search name exactly. The other words are checked
        /// against that region's ancestor names and the country name.
        /// </summary>
        private List<Pair<int, int>> FindExactClusters(List<string> words, GeocodeContext.CancelFlag options)
        {
            var clusters = new List<Pair<int, int>>();
            
            lock (this)
            {
                try
                {
                    clusterExactStatement.Bind("rname", words[0]);

                    while (clusterExactStatement.Read())
                    {
                        if (options.IsCancelled)
                        {
                            break;
                        }

                        var clusterId = clusterExactStatement.ReadInt(0);
                        var regionId = clusterExactStatement.ReadInt(1);
                        var parentId = clusterExactStatement.ReadInt(2);
                        // The parent id, not the region id, is passed, so the first word is not
                        // counted against the region's own name a second time.
                        if (RegionMatchesWords(words, parentId))
                        {
                            clusters.Add(new Pair<int, int>(clusterId, regionId));
                        }
                    }
                }
                finally
                {
                    clusterExactStatement.Reset();
                }
            }

            return clusters;
        }

        /// <summary>
        /// Returns character offsets in QueryStart where a street number could start. It prefers
        /// positions right after known index words, and otherwise uses the start of every word but
        /// the first.
        /// </summary>
        public List<int> GetStreetNumberPositions(AutocompleteQuery query)
        {
            var positions = new List<int>();
            string text = query.QueryStart;
            var words = new List<string>(text.Split(' '));
            words.RemoveAll(word => string.IsNullOrEmpty(word));
            var lastWordKnown = drillDownIndex.IsKnownWord(words[words.Count - 1]);
            var numberLast = query.StreetNumber != -1 && query.Convention == AddressConvention.StreetNumLast;

            // && binds tighter than ||, so the list is empty when a number already follows the
            // street, when the last word is known and either the primary suggestion has words or
            // there are fewer than three words, or when there is just one word.
            if (numberLast || (lastWordKnown
                && (query.PrimarySuggestion.Words.Count > 0 || words.Count < 3)
                || words.Count < 2))
            {
                return positions;
            }

            var offsets = new List<int>();

            for (var g = 0; g < words.Count; g++)
            {
                // Each search starts one character past the end of the previous word, so repeated
                // words get their own offsets. Example: "12 main st" gives offsets 0, 3 and 8.
                offsets.Add(text.IndexOf(words[g], g > 0 ? offsets[g - 1] + words[g - 1].Length + 1 : 0));
            }

            // The last word is skipped, because a number after it would have no word offset left
            // to point at.
            for (var h = 0; h < words.Count - 1; h++)
            {
                if (drillDownIndex.IsKnownWord(words[h]))
                {
                    positions.Add(offsets[h + 1]);
                }
            }

            if (positions.Count > 0)
            {
                return positions;
            }

            // No known word was found, so every word boundary after the first word becomes a
            // candidate position.
            for (var i = 1; i < words.Count; i++)
            {
                positions.Add(offsets[i]);
            }

            return positions;
        }

        /// <summary>
        /// True when the words are all found, by AutocompleteGeocoder.ContainsAllTokens, among the
        /// names of this region, its ancestors and the country.
        /// </summary>
        private bool RegionMatchesWords(List<string> words, int regionId)
        {
            IEnumerable<string> names = GetRegionNames(regionId);
            return AutocompleteGeocoder.ContainsAllTokens(words, names, country, 1);
        }

        /// <summary>
        /// Lazily yields the names from regionId up to the top of its chain, then the normalized
        /// country name. Names are fetched only as the caller enumerates them.
        /// </summary>
        private IEnumerable<string> GetRegionNames(int regionId)
        {
            int currentRegionId = regionId;
            while (currentRegionId != -1)
            {
                Pair<string, int> currentPair = GetRegionName(currentRegionId);
                yield return currentPair.first;
                currentRegionId = currentPair.second;
            }
            yield return normalizedCountryName;
        }

        /// <summary>
        /// Delegates to GBMarshalHelper, limited to this lookup's single data set and country.
        /// </summary>
        public LatLon GetCityLocation(string city, string region, BoundingBox bounds)
        {
            return GBMarshalHelper.GetCityLocation(new int[] { (int)dataSetId }, city, region, country, bounds);
        }

        /// <summary>
        /// The StreetData is tied to this data set through FileId, and carries the query's street
        /// number as its Index.
        /// </summary>
        public StreetData CreateStreetData(string[] names, AutocompleteQuery query)
        {
            return new StreetData(country, names, null)
            {
                FileId = dataSetId,
                Index = query.StreetNumber
            };
        }

        /// <summary>
        /// With expansion, allMatches comes from every expanded form and streetMatches from the
        /// base names. Without it, both come from the raw primary query.
        /// </summary>
        public void ExpandStreetNames(AutocompleteQuery query, out List<DrillDownIndex.DrillDownMatch> streetMatches, out Set<DrillDownIndex.DrillDownMatch> allMatches)
        {
            Set<string> expandedNames;
            string[] names;
            if (!addressMatcher.TryExpandAddress(query.PrimaryQuery, out names, out expandedNames))
            {
                names = new string[] { query.PrimaryQuery };
                expandedNames = new Set<string>();
                expandedNames.Add(query.PrimaryQuery);
            }

            allMatches = new Set<DrillDownIndex.DrillDownMatch>();
            foreach (var name in expandedNames)
            {
                // Matches from different expanded names that compare equal are kept once, because
                // allMatches is a set.
                allMatches.AddRange(drillDownIndex.ExpandAddressWords(name, query.IsSimpleQuery));
            }

            var matches = new List<DrillDownIndex.DrillDownMatch>();
            foreach (var name in names)
            {
                matches.AddRange(drillDownIndex.ExpandAddressWords(name, query.IsSimpleQuery));
            }

            // For simple queries, a match is dropped when another match's text is a shorter prefix
            // of it. Example: "main" and "main street" keep only "main".
            if (query.IsSimpleQuery)
            {
                streetMatches = matches.FindAll(candidate => !matches.Exists(other =>
                    candidate.Text.Length > other.Text.Length
                    && candidate.Text.StartsWith(other.Text)));
            }
            else
            {
                streetMatches = matches;
            }
        }

        /// <summary>
        /// Name of the per-country string B-tree index within this data set.
        /// </summary>
        private string StringBTreeName
        {
            get
            {
                return "ddgc_stringbtree_" + country;
            }
        }

        public bool HasStringBTree()
        {
            return StringBTreeSearcher.IndexExists(dataSetId, StringBTreeName);
        }

        /// <summary>
        /// Searches the street index for the text, as a prefix only when the query is simple and
        /// allowPrefix is set. Each hit row is resolved into a StreetData through street and
        /// collected, and the search stops on cancellation, timeout or a refusal from
        /// resultsFilter.
        /// </summary>
        public SearchResult SearchStreets(string text, bool allowPrefix, AutocompleteQuery query, StringBTreeSearcher.SearchCallbackMode mode, GeocodeContext.CancelFlag options, SearchTimeout timeout, AutocompleteGeocoder.ExcludedResults excluded, StreetData street, int maxResults, Func<StreetData, bool> streetFilter, Func<List<StreetData>, bool> resultsFilter)
        {
            using (var searcher = new StringBTreeSearcher())
            {
                var found = new List<StreetData>();

                // Asks the caller's filter whether the streets found so far justify searching
                // further. The searcher also receives it directly.
                StringBTreeSearcher.ContinueCallback continueSearch = () => resultsFilter(found);

                // Runs once per index row. The SearchResult it sets tells the searcher whether to
                // keep going, and the return value is street's count of individual streets.
                StringBTreeSearcher.RowHandler processRow = (StringBTreeSearchRow row, out SearchResult result) =>
                {
                    bool skip = false;
                    result = SearchResult.Searching;
                    // When streets lacking the requested house number are excluded, the row is
                    // checked on a separate StreetData, so the shared street object is not moved
                    // onto a street that is then skipped.
                    if (query.StreetNumber != -1 && (excluded & AutocompleteGeocoder.ExcludedResults.StreetsWithoutNumberMatch) > 0)
                    {
                        StreetData numbered = CreateStreetData(street.SearchedNames, query);
                        numbered.FindStreet(row.Offset);
                        skip = !numbered.GetPointForNumber(query.StreetNumber).IsValid;
                    }

                    if (!skip)
                    {
                        StreetData match = street.FindStreet(row.Offset, streetFilter);

                        if (match != null)
                        {
                            found.Add(match);
                            // Before the threshold is reached, no check happens. From the tenth
                            // result on, each new street asks continueSearch, and a false answer
                            // ends the search as too many results.
                            if (found.Count >= ResultsCheckThreshold && !continueSearch())
                            {
                                result = SearchResult.TooManyResults;
                            }
                        }
                    }

                    // Checked last, so caller cancellation overrides everything, and a timeout
                    // overrides a plain Searching. A TooManyResults set above is kept, and any
                    // other outcome is set back to Searching.
                    if (options.IsCancelled)
                    {
                        result = SearchResult.SearchCancelled;
                    }

                    else if (timeout.Cancelled)
                    {
                        result = SearchResult.TooManyResults;
                    }

                    else if (result != SearchResult.TooManyResults)
                    {
                        result = SearchResult.Searching;
                    }

                    return street.NumberOfIndividualStreets;
                };

                // The searcher gets no row limit of its own. Stopping depends only on the row
                // handler's result and on continueSearch.
                return searcher.Search(dataSetId, StringBTreeName, query.IsSimpleQuery && allowPrefix ? SearchLevel.Prefix : SearchLevel.Exact, text, mode, int.MaxValue, processRow, continueSearch);
            }
        }

        /// <summary>
        /// Each statement is reset and disposed before the connection it was prepared on is closed.
        /// Finalization calls this with false, which releases nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                boundsStatement.Reset();
                boundsStatement.Dispose();
                postcodeStatement.Reset();
                postcodeStatement.Dispose();
                nearbyPostcodeStatement.Reset();
                nearbyPostcodeStatement.Dispose();
                geometryConnection.Close();
                geometryConnection.Dispose();
                regionPrefixStatement.Reset();
                regionPrefixStatement.Dispose();
                regionExactStatement.Reset();
                regionExactStatement.Dispose();
                regionNameStatement.Reset();
                regionNameStatement.Dispose();
                clusterPrefixStatement.Reset();
                clusterPrefixStatement.Dispose();
                clusterExactStatement.Reset();
                clusterExactStatement.Dispose();
                searchConnection.Close();
                searchConnection.Dispose();
            }
        }

        /// <summary>
        /// Runs only when Dispose was never called. It leaves the statements and connections
        /// untouched.
        /// </summary>
        ~RegionLookup()
        {
            Dispose(false);
        }

        /// <summary>
        /// Suppressing finalization afterwards stops the finalizer from running once resources are
        /// already released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
