using System;
using Support;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Provides a set of functions to query the data for Zennetia.SyraLor
    /// </summary>
    public class DataQuery
    {
        /// <summary>
        /// Zero is the simplification level used by the overloads that take none.
        /// </summary>
        internal const double DefaultSimplificationLevel = 0;

        public DataQuery()
        {}

#region Query Streets

        /// <summary>
        /// Performs a query of the current repository to find streets within the specified boundaries.
        /// </summary>
        public static Street[] QueryStreets(BoundingBox bbox, StreetType type)
        {
            // Every query picks its backend from the type of the current default repository on
            // each call: a GeoStreamRepository goes through DataQueryClient, anything else through
            // the local SyraLorQueryApi. Changing the default repository between calls changes the
            // backend.
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.QueryStreets(bbox, type)
                : SyraLorQueryApi.QueryStreetsInRectangle(bbox.Rectangle, type);
        }

        [Unobfuscated]
        internal static Street[] QueryStreets(LatLon[] points, StreetType type)
        {
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.QueryStreets(points, type)
                : SyraLorQueryApi.QueryStreetsAtPoints(points, type);
        }


#endregion
#region Query Polygons

        /// <summary>
        /// Finds a <see cref="Polygon"/> of the designated type nearest to the specified location.
        /// </summary>
        public static Polygon[] FindNearestPolygons(LatLon location, string tableName)
        {
            return FindNearestPolygons(location, tableName, DefaultSimplificationLevel);
        }

        /// <summary>
        /// Finds a <see cref="Polygon"/> of the designated type nearest to the specified location.
        /// </summary>
        /// <param name="location">Specifies the point around which the search is to be performed.</param>
        /// <param name="tableName">A string constant specifying the predefined type of GIS object to find (e.g. "gb_ziptab" for all zipcodes).s</param>
        /// <param name="simplificationLevel">Specifies an optional simplification algorithm to be used on the results.</param>
        public static Polygon[] FindNearestPolygons(LatLon location, string tableName, double simplificationLevel)
        {
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.FindNearestPolygons(location, tableName, simplificationLevel)
                : SyraLorQueryApi.FindNearestPolygonsByName(location, tableName, simplificationLevel);
        }

#endregion
#region Query Lines

        /// <summary>
        /// Finds a Line of designated type nearest to the specified location.
        /// Primarily used for finding transport lines or boundaries.
        /// </summary>
        public static Line[] FindNearestLines(LatLon location, string tableName)
        {
            return FindNearestLines(location, tableName, DefaultSimplificationLevel);
        }

        /// <summary>
        /// Finds a Line of designated type nearest to the specified location.
        /// Primarily used for finding transport lines or boundaries.
        /// </summary>
        /// <param name="location">Specifies the point around which the search is to be performed.</param>
        /// <param name="tableName">A string constant specifying the predefined type of GIS object to find (e.g. "gb_ziptab" for all zipcodes).s</param>
        /// <param name="simplificationLevel">Specifies an optional simplification algorithm to be used on the results.</param>
        public static Line[] FindNearestLines(LatLon location, string tableName, double simplificationLevel)
        {
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.FindNearestLines(location, tableName, simplificationLevel)
                : SyraLorQueryApi.FindNearestLinesByName(location, tableName, simplificationLevel);
        }

#endregion
#region Query Points

        /// <summary>
        /// Finds a Point feature of designated type nearest to the specified location.
        /// </summary>
        public static PointFeature[] FindNearestPoints(LatLon location, string tableName)
        {
            // The local backend is passed a fixed 0 in place of a simplification level, just as
            // QueryPoints does.
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.FindNearestPoints(location, tableName)
                : SyraLorQueryApi.FindNearestPointsByName(location, tableName, 0);
        }

#endregion
#region Query Index

        /// <summary>
        /// Query any index in the designated database directory using the data or number queried.
        /// </summary>
        /// <param name="index">Specifies which index to search. Only indexes in USA.gbd have unique names.</param>
        /// <param name="query">Specifies a value to search for. Search type is EQUALS by default.</param>
        public static GISObject[] QueryIndex(string index, object query)
        {
            return QueryIndex(index, QueryType.EQUALS, query);
        }

        /// <param name="index">Specifies the index to search.</param>
        /// <param name="table">Optional name of table to search. Used to distinguish different indexes having the same name.</param>
        /// <param name="query">Specifies a value to search for. Search type is EQUALS by default.</param>
        public static GISObject[] QueryIndex(string index, string table, object query)
        {
            return QueryIndex(index, table, QueryType.EQUALS, query);
        }

        /// <summary>
        /// Query any index in the designated database directory using the data or number queried.
        /// </summary>
        /// <param name="index">Specifies which index to search. Only indexes in USA.gbd have unique names.</param>
        /// <param name="condition">Specifies the <see cref="QueryType"/> search type .</param>
        /// <param name="query">Specifies a value to search for. Search type is EQUALS by default.</param>
        public static GISObject[] QueryIndex(string index, QueryType condition, object query)
        {
            // A null table means "no table filter", so the index name alone picks the index.
            return QueryIndex(index, null, condition, query, DefaultSimplificationLevel);
        }

        /// <param name="index">Specifies the index to search.</param>
        /// <param name="table">Optional name of table to search. Used to distinguish different indexes having the same name.</param>
        /// <param name="condition">Specifies the <see cref="QueryType"/> search type.</param>
        /// <param name="query">Specifies a value to search for. Search type is EQUALS by default.</param>
        public static GISObject[] QueryIndex(string index, string table, QueryType condition, object query)
        {
            return QueryIndex(index, table, condition, query, DefaultSimplificationLevel);
        }

        /// <param name="simplificationLevel">Specifies an optional simplification level to be applied to the results.</param>
        public static GISObject[] QueryIndex(string index, QueryType condition, object query, double simplificationLevel)
        {
            return QueryIndex(index, null, condition, query, simplificationLevel);
        }

        /// <param name="simplificationLevel">Specifies an optional simplification level to be applied to the results.</param>
        public static GISObject[] QueryIndex(string index, string table, QueryType condition, object query,
                                             double simplificationLevel)
        {
            // All QueryIndex overloads end up here. The defaults are EQUALS, a null table and
            // simplification level 0.
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.QueryIndex(index, table, condition, query, simplificationLevel)
                : SyraLorQueryApi.QueryCustomObjects(index, table, condition, query, simplificationLevel);
        }

#endregion
#region Query Polygons

        /// <summary>
        /// Performs a query of the default repository to find polygons of designated type within the specified boundaries.
        /// </summary>
        /// <param name="bbox">Specifies the boundary in which the query will search.</param>
        /// <param name="tableName">A string constant specifying the predefined type of GIS object to find (e.g. "gb_ziptab" for all zipcodes).</param>
        public static Polygon[] QueryPolygons(BoundingBox bbox, string tableName)
        {
            return QueryPolygons(bbox, tableName, DefaultSimplificationLevel);
        }

        /// <summary>
        /// Performs a query of the default repository to find polygons of designated type within the specified boundaries.
        /// </summary>
        /// <param name="bbox">Specifies the boundary in which the query will search.</param>
        /// <param name="tableName">A string constant specifying the predefined type of GIS object to find (e.g. "gb_ziptab" for all zipcodes).</param>
        /// <param name="simplificationLevel">Specifies an optional simplification level to be applied to the results.</param>
        public static Polygon[] QueryPolygons(BoundingBox bbox, string tableName, double simplificationLevel)
        {
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.QueryPolygons(bbox, tableName, simplificationLevel)
                : SyraLorQueryApi.QueryPolygonsByNameInBox(bbox, tableName, simplificationLevel);
        }

        /// <summary>
        /// Finds a <see cref="Polygon"/> of the designated type containing the specified location.
        /// </summary>
        public static Polygon[] QueryPolygonsAtPoint(LatLon loc, string tableName)
        {
            return QueryPolygonsAtPoint(loc, tableName, DefaultSimplificationLevel);
        }

        /// <summary>
        /// Finds a <see cref="Polygon"/> of the designated type containing the specified location.
        /// </summary>
        /// <param name="loc">Specifies the point at which the search is to be performed.</param>
        /// <param name="tableName">A string constant specifying the predefined type of GIS object to find (e.g. "gb_ziptab" for all zipcodes).</param>
        /// <param name="simplificationLevel">Specifies an optional simplification level to be applied to the results.</param>
        public static Polygon[] QueryPolygonsAtPoint(LatLon loc, string tableName, double simplificationLevel)
        {
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.QueryPolygonsAtPoint(loc, tableName, simplificationLevel)
                : SyraLorQueryApi.FindPolygonsContainingPointByName(loc, tableName, simplificationLevel);
        }

#endregion
#region Query Points and Lines
        /// <summary>
        /// Performs a query to find Point features within the specified boundaries.
        /// </summary>
        public static PointFeature[] QueryPoints(BoundingBox bbox, string tableName)
        {
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.QueryPoints(bbox, tableName)
                : SyraLorQueryApi.QueryPointsByNameInBox(bbox, tableName, 0);
        }

        /// <summary>
        /// Performs a query to find Line features within the specified boundaries.
        /// </summary>
        /// <param name="bbox">Specifies the boundary in which the query will search.</param>
        /// <param name="tableName">A string constant specifying the predefined type of GIS object to find (e.g. "gb_ziptab" for all zipcodes).</param>
        /// <param name="simplificationLevel">Specifies an optional simplification level to be applied to the results.</param>
        public static Line[] QueryLines(BoundingBox bbox, string tableName, double simplificationLevel)
        {
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.QueryLines(bbox, tableName, simplificationLevel)
                : SyraLorQueryApi.QueryLinesByNameInBox(bbox, tableName, simplificationLevel);
        }
        /// <summary>
        /// Performs a query to find Line features within the specified boundaries.
        /// </summary>
        /// <param name="bbox">Specifies the boundary in which the query will search.</param>
        /// <param name="tableName">A string constant specifying the predefined type of GIS object to find (e.g. "gb_ziptab" for all zipcodes).</param>
        public static Line[] QueryLines(BoundingBox bbox, string tableName)
        {
            // This overload passes 0 directly. That equals DefaultSimplificationLevel, which the
            // other overloads use.
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.QueryLines(bbox, tableName, 0)
                : SyraLorQueryApi.QueryLinesByNameInBox(bbox, tableName, 0);
        }

#endregion

#region Query POI

        /// <summary>
        /// Performs a query of the current repository to find Poi (Point of Interest) objects within the specified boundaries.
        /// </summary>
        public static Poi[] QueryPoi(BoundingBox bbox)
        {
            // Null types and null substring mean all POI types with no name filter.
            return QueryPoi(bbox, null, null);
        }

        /// <summary>
        /// Performs a query of the current repository to find Poi (Point of Interest) objects within the specified boundaries.
        /// </summary>
        /// <param name="bbox">Specifies the boundary in which the query will search.</param>
        /// <param name="type">See the <see cref="PoiType">PoiType</see> class for a list of available POI categories.</param>
        /// <param name="nameSubstring">Specifies a string which POI results must contain in order to be returned.</param>
        public static Poi[] QueryPoi(BoundingBox bbox, PoiType[] type, string nameSubstring)
        {
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.QueryPoi(bbox, type, nameSubstring)
                : SyraLorQueryApi.QueryPois(bbox, type, nameSubstring);
        }

        internal static Poi[] QueryPoiIncremental(
            BoundingBox bbox, PoiType[] type, string nameSubstring, Country[] countryIds, Func<Poi, bool> resultsCallback)
        {
            // Incremental callbacks exist only in the local API, so the stream backend throws
            // NotSupportedException here instead of ignoring the callback.
            if (Repository.DefaultRepository is GeoStreamRepository)
                throw new NotSupportedException(
                    "Calling QueryPoi with an incremental callback is not supported when using a GeoStreamRepository");

            return SyraLorQueryApi.QueryPoisFiltered(bbox, type, nameSubstring, countryIds, resultsCallback);
        }

        ///<summary>
        ///Begins asynchronously querying the default repository using the provided criteria.
        ///</summary>
        ///<param name="bbox">Specifies the boundary in which the query will search.</param>
        ///<param name="type">Specifies a filter for the returned Poi items. Only items matching one of the supplied types will be returned. Leave null to query all types of POI.</param>
        ///<param name="nameSubstring">Specifies a string which POI results must contain in order to be returned.</param>
        ///<param name="resultsCallback">Optional callback to trace the progress of your query. The callback is triggered every time the query engine finishes with a result table, possibly containing results. Some of the results of an individual query may not have been returned in the result array until your trace callback is called.</param>
        ///<param name="state">An object passed to the trace callback which can be used to control your application. Pass an instance of the <see cref="PoiAsyncResult"/> class and use its methods to stop the query or update your UI."&gt;</param>
        public static IAsyncResult BeginQueryPoi(BoundingBox bbox, PoiType[] type, string nameSubstring, AsyncCallback resultsCallback, object state)
        {
            // The query starts before the handle is returned, so the callback may fire before the
            // caller receives the handle.
            PoiAsyncResult poiAsyncResult = new PoiAsyncResult(resultsCallback, state);
            poiAsyncResult.StartQuery(bbox, type, nameSubstring);
            return poiAsyncResult;
        }

        public static Poi[] EndQueryPoi(IAsyncResult handle, out bool searchComplete)
        {
            // Only handles made by BeginQueryPoi are accepted. Anything else, including null,
            // throws InvalidAsyncResult.
            PoiAsyncResult poiAsyncResult = handle as PoiAsyncResult;

            if (poiAsyncResult == null)
            {
                throw new InvalidAsyncResult("IAsyncResult object not a valid Poi query");
            }
            // searchComplete reports whether the query finished. A false value means the array may
            // be partial.
            return poiAsyncResult.TakeResults(out searchComplete);
        }

        public static void AbortQueryPoi(IAsyncResult handle)
        {
            PoiAsyncResult poiAsyncResult = handle as PoiAsyncResult;

            if (poiAsyncResult == null)
            {
                throw new InvalidAsyncResult("IAsyncResult object not a valid Poi query");
            }
            // true is passed here, while AbortQueryPoiAsynchronously passes false for the same
            // abort. Which one waits for the query to stop is decided inside PoiAsyncResult.
            poiAsyncResult.Stop(true);
        }

        public static void AbortQueryPoiAsynchronously(IAsyncResult handle)
        {
            PoiAsyncResult poiAsyncResult = handle as PoiAsyncResult;

            if (poiAsyncResult == null)
            {
                throw new InvalidAsyncResult("IAsyncResult object not a valid Poi query");
            }
            poiAsyncResult.Stop(false);
        }
#endregion

#region Query Link Networks
        /// <summary>
        /// Performs a query of the current repository to find streets within the specified boundaries.
        /// </summary>
        public static StreetLink[] QueryLinks(BoundingBox bbox)
        {
            // The local backend gets the bounding box's Rectangle, while the stream backend gets
            // the box itself.
            return Repository.DefaultRepository is GeoStreamRepository
                ? DataQueryClient.QueryLinks(bbox)
                : SyraLorQueryApi.QueryStreetLinksInRectangle(bbox.Rectangle);
        }
#endregion
    }
}
