using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Transactional;

namespace Support
{
    /// <summary>
    /// A set of mapping queries used internally by the library.
    /// Every query checks the licence before it runs.
    /// </summary>    
    internal static class SyraLorQueryApi
    {
        /// <summary>
        /// Queries the map for streets within the given rectangle.
        /// </summary>
        /// <param name="rect">
        /// The rectangle in which to search for streets.
        /// </param>
        /// <param name="mask">
        /// The type of streets that are to be included in the results.
        /// </param>
        /// <returns>
        /// A list of streets found in the given rectangle.
        /// </returns>
        public static Street[] QueryStreetsInRectangle(Rectangle rect, StreetType mask)
        {
            SyraLorLicense.CheckCanQuery();

            // Expand the query rect so we return any streets that may overlap slightly, 
            // overlapping streets may otherwise be missed because we determine whether a street
            // is overlapping by attempting to snap, which if the street is overlap BUT not within
            // 5m underneath the query rect, we would miss it.
            rect.x1 -= 16;
            rect.x2 += 16;
            return GBMarshalHelper.QueryStreets(rect, mask);
        }

        public static Street[] QueryStreetsAtPoints(LatLon[] points, StreetType mask)
        {
            SyraLorLicense.CheckCanQuery();
            return GBMarshalHelper.QueryStreets(points, mask);
        }

        /// <summary>
        /// Gets the polygons with the given feature name within a bounding box.
        /// Name matching is case insensitive.
        /// </summary>        
        /// <param name="box">The area in which to search.</param>
        /// <param name="name">The name of the polygon(s) to find.</param>
        /// <param name="expansionRatio">The search expansion ratio.</param>
        /// <returns>
        /// An array of polygons with a matching name.
        /// </returns>        
        public static Polygon[] QueryPolygonsByNameInBox(BoundingBox box, string name, double expansionRatio)
        {
            SyraLorLicense.CheckCanQuery();
            return GBMarshalHelper.QueryPolygons(box, name.ToLower(CultureInfo.InvariantCulture), expansionRatio);
        }

        public static Polygon[] FindPolygonsContainingPointByName(LatLon location, string name, double expansionRatio)
        {
            SyraLorLicense.CheckCanQuery();
            // A box of one point is queried, and then only the polygons that really contain the
            // point are kept.
            var polygons = QueryPolygonsByNameInBox(new BoundingBox(new LatLon[] { location, location }), name.ToLower(CultureInfo.InvariantCulture), expansionRatio);
            return ArrayUtils.FindAll<Polygon>(polygons, polygon => polygon.Contains(location));
        }


        /// <summary>
        /// Queries the map for polygons that are nearest to the specified lat/lon location.
        /// </summary>
        /// <param name="location">The lat/lon location from which to find the nearest polygons.</param>
        /// <param name="name">
        /// Specifies the name in order to find matching polygons only.
        /// Name matching is case insensitive. 
        /// </param>
        /// <param name="expansionRatio">
        /// The search expansion ratio.
        /// </param>
        /// <returns>
        /// An array of polygons that are nearest the specified location and that
        /// also match the specified name.
        /// </returns>
        public static Polygon[] FindNearestPolygonsByName(LatLon location, string name, double expansionRatio)
        {
            SyraLorLicense.CheckCanQuery();
            return GBMarshalHelper.FindNearestPolygons(location, name.ToLower(CultureInfo.InvariantCulture), expansionRatio);
        }

        public static PointFeature[] QueryPointsByNameInBox(BoundingBox box, string name, uint max)
        {
            SyraLorLicense.CheckCanQuery();
            return GBMarshalHelper.QueryPoints(box, name.ToLower(CultureInfo.InvariantCulture), max);
        }

        public static PointAddress[] QueryPointAddressesInBox(BoundingBox box)
        {
            SyraLorLicense.CheckCanQuery();
            return GBMarshalHelper.QueryPointAddressesDisplay(box);
        }

        public static PointAddress[] GetLinkPointAddresses(ulong linkId)
        {
            SyraLorLicense.CheckCanQuery();
            return GBMarshalHelper.GetLinkPointAddresses(linkId);
        }

        public static PointFeature[] FindNearestPointsByName(LatLon location, String name, uint max)
        {
            SyraLorLicense.CheckCanQuery();
            return GBMarshalHelper.FindNearestPoints(location, name.ToLower(CultureInfo.InvariantCulture), max);
        }

        public static Line[] QueryLinesByNameInBox(BoundingBox box, String name, double expansionRatio)
        {
            SyraLorLicense.CheckCanQuery();
            return GBMarshalHelper.QueryLines(box, name.ToLower(CultureInfo.InvariantCulture), expansionRatio);
        }

        public static Line[] FindNearestLinesByName(LatLon location, string name, double expansionRatio)
        {
            SyraLorLicense.CheckCanQuery();
            return GBMarshalHelper.FindNearestLines(location, name.ToLower(CultureInfo.InvariantCulture), expansionRatio);
        }

        public static GISObject[] QueryCustomObjectsEquals(String indexName, string tableName, object value, double expansionRatio)
        {
            return QueryCustomObjects(indexName, tableName, QueryType.EQUALS, value, expansionRatio);
        }

        public static GISObject[] QueryCustomObjects(string indexName, string tableName, QueryType queryType, object value, double expansionRatio)
        {
            SyraLorLicense.CheckCanQuery();
            
            // The index name is lowered with the current culture here, while table names are
            // lowered with the invariant culture.
            indexName = indexName.ToLower();
            var results = new List<GISObject>();
            var repositories = FindRepositoriesWithIndex(indexName, Repository.CurrentThreadRepository);

            // With no repository holding the index, an empty array is returned, never null.
            if (repositories.Count == 0)
            {
                return results.ToArray();
            }

            foreach (var repository in repositories)
            {
                List<string> tableNames;
                // A null table name searches every table in the repository that has this index.
                if (tableName == null)
                {
                    tableNames = GetCustomTableNames(indexName, repository);
                }
                else
                {
                    tableNames = new List<string> { tableName };
                }
                foreach (var name in tableNames)
                {
                    // A table name that the repository doesn't hold is skipped rather than treated
                    // as an error.
                    if (repository.CustomTables.ContainsKey(name.ToLower(CultureInfo.InvariantCulture)))
                    {
                        results.AddRange(DoQuery(name.ToLower(CultureInfo.InvariantCulture), indexName, queryType, value, expansionRatio, repository));
                    }
                }
            }
            return results.ToArray();
        }

        private static object ConvertEnumToAttribute(object value, CustomIndex index)
        {
            if (index != null && value is string)
            {
                value = index.ApplyTransforms((string)value);
            }
            return value;
        }

        private static List<GISObject> DoQuery(string tableName, string indexName, QueryType queryType, object value, double expansionRatio, SimpleRepository repository)
        {
            var results = new List<GISObject>();
            var positions = new List<uint>();
            string indexFile = string.Empty;

            var idx = repository.CustomTables[tableName].Indices[indexName];
            // For enumerated indexes a string value is first turned into the index's stored
            // attribute value.
            value = ConvertEnumToAttribute(value, idx);
            // BK-tree indexes are read from their own file and support exact matches only; any
            // other index type is read through a transactional repository nested in the repository
            // file.
            if (idx.Type.ToLower() == "bktree")
            {
                if (!queryType.Equals(QueryType.EQUALS))
                {
                    throw new ArgumentException("BKTrees can only be queried with the QueryType.EQUALS condition.");
                }
                indexFile = String.Format("{0}.{1}.user.idx", tableName, indexName);
                var repositorySet = new NativeRepositorySet(indexFile);
                // The string form of the value is used as the key, and the positions from every
                // match that comes back are collected.
                var matches = repositorySet.ReadAll(value.ToString());
                foreach (var matchPositions in matches.Values)
                {
                    positions.AddRange(matchPositions);
                }
            }
            else
            {
                indexFile = String.Format("{0}!{1}.{2}.user.idx", repository.FileName, tableName, indexName);
                using (var indexRepository = new TransactionalRepository(indexFile, true, System.IO.FileAccess.Read))
                using (var transaction = new EnsureTransaction(indexRepository))
                {
                    var columnFilters = new[] { BuildColumnFilter(queryType, value) };
                    var filteredRecords = indexRepository.Tables[indexName].Indexes[indexName].Query(columnFilters);
                    foreach (Record record in filteredRecords)
                    {
                        // Positions are stored as records and parsed back into unsigned integers.
                        positions.Add(uint.Parse(record["position"].ToString()));
                    }
                }
            }

            uint repositoryId = repository.Id;

            // Table types other than these five add nothing, so such a table gives an empty
            // result.
            switch (repository.CustomTables[tableName.ToLower(CultureInfo.InvariantCulture)].Type.ToLower())
            {
                case "multilinestring":
                case "line":
                    results.AddRange(GBMarshalHelper.QueryCustomLines(positions.ToArray(), tableName, repositoryId, expansionRatio));
                    break;
                case "point":
                case "multipoint":
                    results.AddRange(GBMarshalHelper.QueryCustomPoints(positions.ToArray(), tableName, repositoryId));
                    break;
                case "polygon":
                    results.AddRange(GBMarshalHelper.QueryCustomPolygons(positions.ToArray(), tableName, repositoryId, expansionRatio));
                    break;
            }
            return results;
        }

        private static List<string> GetCustomTableNames(string indexName, SimpleRepository repository)
        {
            var results = new List<string>();
            foreach (CustomTable customTable in repository.CustomTables.Values)
            {
                if (customTable.Indices.ContainsKey(indexName))
                {
                    results.Add(customTable.Name);
                }
            }
            return results;
        }

        internal static ColumnFilter BuildColumnFilter(QueryType queryType, object value)
        {
            ColumnFilter columnFilter = null;
            switch (queryType)
            {
                case QueryType.CONTAINS:
                    // CONTAINS casts the value to string, so any value that isn't a string throws
                    // here.
                    columnFilter = new ContainsFilter("key", (string)value);
                    break;
                case QueryType.EQUALS:
                    columnFilter = new EqualFilter("key", value);
                    break;
                case QueryType.GREATER:
                    // GREATER and LESS are range filters with one bound fixed: LESS starts at 0,
                    // so negative keys are never matched, and GREATER runs up to double.MaxValue.
                    columnFilter = new RangeFilter("key", value, double.MaxValue);
                    break;
                case QueryType.LESS:
                    columnFilter = new RangeFilter("key", 0, value);
                    break;
            }
            // A query type not listed here returns null.
            return columnFilter;
        }

        internal static List<SimpleRepository> FindRepositoriesWithIndex(string indexName, Repository repository)
        {
            var results = new List<SimpleRepository>();
            // Nested multi-repositories are walked recursively; children of any other kind are
            // left out.
            if (repository is MultiRepository)
            {
                var multiRepository = repository as MultiRepository;
                foreach (Repository child in multiRepository)
                {
                    if (child is SimpleRepository || child is MultiRepository)
                    {
                        results.AddRange(FindRepositoriesWithIndex(indexName, child));
                    }
                }
                return results;
            }
            if (repository is SimpleRepository)
            {
                var simpleRepository = repository as SimpleRepository;
                foreach (CustomTable customTable in simpleRepository.CustomTables.Values)
                {
                    // A repository is added once, however many of its tables have the index.
                    if (customTable.Indices.ContainsKey(indexName) && !results.Contains(simpleRepository))
                    {
                        results.Add(simpleRepository);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Queries all POIs located within the specified rectangle that match the given filters by name and/or categories.
        /// </summary>
        /// <param name="rect">
        /// The rectangle in which the search for POIs will be performed.
        /// </param>
        /// <param name="types">
        /// An array of POI categories to include in the results. See <see cref="PoiType"/>.
        /// <para/>If null or empty, all POIs will satisfy the condition.
        /// </param>
        /// <param name="name">
        /// Name of the POI. Case- insensitive. The list of results will include all POIs whose name contains the specified value.
        /// </param>
        /// <returns>A non-null (but possibly empty) array of <see cref="Poi"/> instances.</returns>
        public static Poi[] QueryPois(BoundingBox rect, PoiType[] types, string name)
        {
            return QueryPoisFromRepositories(rect, types, name, null, null);
        }

        public static Poi[] QueryPoisFiltered(BoundingBox rect, PoiType[] types, string name, Country[] countries, Func<Poi, bool> filter)
        {
            Poi[] results = new Poi[0];

            // Only for a box wider or taller than 0.05 is an inflated pass run first, so results
            // near the edges arrive before the exact-box pass.
            if (rect.Width > 0.05 || rect.Height > 0.05)
            {
                bool matched = true;
                var inflatedRect = new BoundingBox(rect);
                // The copy is inflated, so the caller's box is left unchanged for the second pass
                // below.
                inflatedRect.InflateBy(0.5);
                results = QueryPoisFromRepositories(inflatedRect, types, name, countries, poi =>
                {
                    matched = filter(poi);
                    return matched;
                });
                // Once the caller's filter has asked to stop, the partial results are returned and
                // the second pass is skipped.
                if (!matched)
                {
                    return results;
                }
            }
            // POIs already returned by the first pass are matched on location and name.
            Func<Poi, bool> returnedBefore = poi => ArrayUtils.Exists<Poi>(results, found => found.Location.Equals(poi.Location) && found.Name == poi.Name);
            var remaining = QueryPoisFromRepositories(rect, types, name, countries, poi =>
            {
                // The search just goes on past a POI returned before, so the filter is not called a
                // second time for it. Duplicates are still added to this pass's results, and are
                // left out when the two passes are joined below.
                return returnedBefore(poi) || filter(poi);
            });
            return ArrayUtils.Concat<Poi>(results, ArrayUtils.FindAll<Poi>(remaining, poi => !returnedBefore(poi)));
        }

        /// <summary>
        /// Queries all POIs located within the specified rectangle that match the given filters by name and/or categories.
        /// </summary>
        /// <param name="rect">
        /// The rectangle in which the search for POIs will be performed.
        /// </param>
        /// <param name="types">
        /// An array of POI categories to include in the results. See <see cref="PoiType"/>.
        /// <para/>If null or empty, all POIs will satisfy the condition.
        /// </param>
        /// <param name="name">
        /// Name of the POI. Case- insensitive. The list of results will include all POIs whose name contains the specified value.
        /// </param>
        /// <param name="countries">
        ///  An array of countries in which to limit results to.
        /// </param>
        /// <param name="filter">
        /// The function which is called for each POI satisfying the condition. Return true to continue search, false - to stop.
        /// </param>
        /// <returns>A non-null (but possibly empty) array of <see cref="Poi"/> instances.</returns>
        public static Poi[] QueryPoisFromRepositories(BoundingBox rect, PoiType[] types, string name, Country[] countries, Func<Poi, bool> filter)
        {
            SyraLorLicense.CheckCanQuery();

            // A null rect adds no location filter, and a null or empty name or type list adds no
            // filter for that field.
            var filters = GetFilters(rect, types, name);
            var repository = (LocalRepository)Repository.CurrentThreadRepository;
            var databaseName = "poi.gbdb";
            var results = new List<Poi>();
            var subRepositories = repository.OpenTransactionalRepositories(databaseName, true, countries, rect);
            bool stop = false;
            foreach (TransactionalRepository subRepository in subRepositories)
            {
                var idx = subRepository.Indexes["poiByLocationType"];
                // The transaction is opened on each sub-repository before its index is read and
                // closed once its records are read, including when the filter stops the search
                // early.
                subRepository.BeginTransaction();
                var records = idx.Query(filters.ToArray());
                foreach (Record record in records)
                {
                    Poi poi = CreatePoi(record);
                    results.Add(poi);
                    if (filter != null)
                    {
                        // The POI that made the filter return false is already in the results, and
                        // no further sub-repositories are searched.
                        if (!filter(poi))
                        {
                            stop = true;
                            break;
                        }
                    }
                }
                subRepository.EndTransaction();
                if (stop)
                    break;
            }

            return results.ToArray();
        }

        private static List<ColumnFilter> GetFilters(BoundingBox rect, PoiType[] types, string name)
        {
            var filters = new List<ColumnFilter>();

            if (rect != null)
            {
                filters.Add(new IntersectFilter("location", rect));
            }

            if (!string.IsNullOrEmpty(name))
            {
                name = StringUtil.Normalize(name);
                // After normalising, every character outside 0x20-0x7F is removed, so the search
                // text matches how the name column is compared; a name made only of such
                // characters becomes an empty contains filter.
                name = System.Text.RegularExpressions.Regex.Replace(name, "[^\\u0020-\\u007F]", string.Empty);
                filters.Add(new ContainsFilter("name", name));
            }

            if (!ArrayUtils.IsNullOrEmpty(types))
            {
                var typeCodes = ArrayUtils.ConvertAll<PoiType, int>(types, type => (int)type);
                ColumnFilter typeFilter = new ListFilter<int>("type", typeCodes);
                if (ArrayUtils.Contains(types, PoiType.Restaurant))
                {
                    // When restaurants are asked for, the type filter is combined with the
                    // 5801-5899 range so that the restaurant subtypes stored under those codes can
                    // match too.
                    ColumnFilter restriction = new RangeFilter("type", 5801, 5899);
                    typeFilter = new CombinedColumnFilter("type", typeFilter, restriction);
                }
                filters.Add(typeFilter);
            }
            return filters;
        }

        private static Poi CreatePoi(Record record)
        {
            var poi = new Poi();
            long type = (long)record["type"];
            // Integer division strips the last two digits, so any code from 5800 to 5899 becomes a
            // restaurant; for example 5812 gives Restaurant with a food type of 12.
            if ((int)(type / 100 * 100) == 5800)
            {
                poi.Type = PoiType.Restaurant;
                poi.FoodType = (PoiRestaurantType)(int)(type - (int)poi.Type);
            }
            else
            {
                poi.Type = (PoiType)(int)type;
                poi.FoodType = PoiRestaurantType.UNKNOWN;
            }

            poi.Location = (LatLon)record["location"];
            poi.Name = (string)record["name"];
            poi.Phone = (string)record["phone"];
            return poi;
        }

        /// <summary>
        /// Queries the map for street links within the specified rect.
        /// </summary>
        /// <param name="rect">The rectangle in which to search for street links.</param>
        /// <returns>The links of all streets found in the rectangle.</returns>
        public static StreetLink[] QueryStreetLinksInRectangle(Rectangle rect)
        {
            SyraLorLicense.CheckCanQuery();

            unsafe
            {
                // Expand the query rect so we return any streets that may overlap slightly, 
                // overlapping streets may otherwise be missed because we determine whether a street
                // is overlapping by attempting to snap, which if the street is overlap BUT not within
                // 5m underneath the query rect, we would miss it.
                rect.x1 -= 16;
                rect.x2 += 16;
                int count = 0;
                var features = new Zennetia.SyraLor.FeatureInfo[64];
                // The native call is retried with a buffer four times larger each pass (64, 256,
                // 1024, ...) while it reports a negative count, which is taken to mean the buffer
                // was too small; the loop stops before the size reaches 2^30.
                for (int size = features.Length; size < (1 << 30); size <<= 2)
                {
                    if (size > features.Length)
                    {
                        features = new Zennetia.SyraLor.FeatureInfo[size];
                    }

                    // On entry, count carries the capacity of the buffer to the native call; on
                    // return it holds the number of features written, or a negative value.
                    count = size;

                    // The array is pinned so the native code can write into it without the garbage
                    // collector moving it; pinning element zero needs a non-empty array, which
                    // every pass has.
                    fixed (Zennetia.SyraLor.FeatureInfo* featuresPointer = &features[0])
                    {
                        NativeBindings.QueryLinks(ref rect, featuresPointer, ref count);
                    }

                    if (count >= 0)
                    {
                        break;
                    }
                }

                // If every size was too small the loop ends with count still negative, and this
                // constructor then throws for a negative capacity.
                var links = new List<StreetLink>(count * 3);

                for (int i = 0; i < count; i++)
                {
                    var street = GBMarshalHelper.QueryStreet(features[i]);
                    links.AddRange(street.Links);
                }

                return links.ToArray();
            }
        }

        #region Nested type: StreetLinkCollector

        internal class StreetLinkCollector
        {
            private ArrayList links;

            internal StreetLinkCollector()
            {
                links = new ArrayList();
            }

            internal StreetLink[] Links
            {
                // The list is copied out as a typed array each time this is read.
                get { return (StreetLink[])links.ToArray(typeof(StreetLink)); }
            }

            internal void AddLink(FeatureInfo feature, uint version)
            {
                links.Add(LocalStreetLink.GetStreetLink(feature, version));
            }
        }

        #endregion
    }
}
