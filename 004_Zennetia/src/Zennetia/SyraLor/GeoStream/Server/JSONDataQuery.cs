/*
 * Exposes geographic data queries as JSON-RPC methods. Each public method first calls
 * CheckAuthorization and then, in most cases, passes its arguments straight to DataQuery and
 * returns the result unchanged. A few do work of their own: QueryStreets and QueryPoi turn string
 * arguments into enum values, QueryStreetLinks finds a street by its exact point list, and
 * GetExpandedStreet finds a link by id and vendor before expanding it. Several overloads share one
 * RPC name and differ in parameter count or types, and each carries a
 * MaximumExpectedProcessingTime taken from the constants below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Support;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Json handler for GeoStream server, streets
    /// </summary>
    [Unobfuscated]
    public class JSONDataQuery : JSONHandler
    {
        public JSONDataQuery() { }

        #region Security
        /// <summary>
        /// Callers are only gated when the inherited user is set; with no user, every query runs
        /// unchecked and nothing is counted. For a permitted user, DataQueryDone is called before
        /// the query runs, so a query that later throws is still recorded.
        /// </summary>
        [Unobfuscated]
        protected void CheckAuthorization()
        {
            if (user != null)
            {
                if (!user.CanDataQuery())
                    throw new PermissionException("execute Data Queries");
                user.DataQueryDone();
            }
        }
        #endregion

        /// <summary>
        /// These budgets are passed to MaximumExpectedProcessingTime by query shape: index and
        /// single-point lookups share 1000, bounding-box queries get 3000, and street expansion
        /// gets 20000.
        /// </summary>
        private const int MaxExpectedDataQueryTime_Index = 1000;

        private const int MaxExpectedDataQueryTime_Point = 1000;

        private const int MaxExpectedDataQueryTime_Region = 3000;

        private const int MaxExpectedExpandedStreetTime = 20000;
        #region Street data
        /// <param name="bbox">bbox</param>
        /// <param name="type">type</param>
        /// <returns>street list</returns>
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Region)]
        [Unobfuscated]
        [JsonRpcMethod("QueryStreets")]
        public Street[] QueryStreets(BoundingBox bbox, string type)
        {
            CheckAuthorization();
            // Enum.Parse here is case-sensitive, unlike the case-insensitive parse in QueryPoi; an
            // unknown name throws ArgumentException.
            StreetType st = (StreetType)Enum.Parse(typeof(StreetType), type);
            return DataQuery.QueryStreets(bbox, st);
        }
		   
		/// <summary>
		/// Return Links corresponding to a given street
		/// </summary>
		/// <param name="points">LatLon list of street</param>
		/// <returns>LinkStore list</returns>
        [JsonRpcMethod("QueryStreetLinks")]
        [Unobfuscated]
        public List<StreetLink> QueryStreetLinks(LatLon[] points)
        {
            CheckAuthorization();
            // Only the first point builds the search box, so candidates are the streets found
            // around it; an empty points array throws IndexOutOfRangeException here.
            Street[] streets = DataQuery.QueryStreets(new BoundingBox(new LatLon[] { points[0] }), StreetType.ALL);

            // The first candidate whose point list matches exactly, in order, wins; its links are
            // copied into a new list.
            foreach (Street s in streets)
                if (ArePointsEqual(points, s.Points))
                    return new List<StreetLink>(s.Links);

            // Unlike GetExpandedStreet, a missing street is an error here rather than an empty
            // result.
            throw new ArgumentException("No such street to query links from");
        }

        /// <summary>
        /// Returns the street corresponding to a given linkid.
        /// </summary>
        /// <param name="location">Location to search around.</param>
        /// <param name="linkId">Link identifier.</param>
        /// <param name="vendor">Links Vendor.</param>
        /// <param name="flags">Street data to include</param>
        /// <returns>The resultant expanded street.</returns>
        [JsonRpcMethod("GetExpandedStreet")]
        [MaximumExpectedProcessingTime(MaxExpectedExpandedStreetTime)]
        [Unobfuscated]
        public LogicalStreetLink[] GetExpandedStreet(LatLon location, long linkId, string vendor, ExpansionFlags flags)
        {
            CheckAuthorization();
            // Links are looked up around the given location, so linkId must belong to a link this
            // box query returns.
            StreetLink[] streetLinkStore = DataQuery.QueryLinks(new BoundingBox(new LatLon[] { location }));
            StreetLink streetLink = null;
            // Linear scan for the first link with the same id, compared after a cast to long, and
            // the same vendor, compared with ordinal, case-sensitive string equality.
            foreach (StreetLink sl in streetLinkStore)
                if ((long)sl.LinkId == linkId && sl.Vendor == vendor)
                {
                    streetLink = sl;
                    break;
                }

            if (streetLink != null)
            {
                // The matched link and the caller's flags drive the expansion, and Expand's result
                // is returned as is.
                StreetLinkExpander expander = new StreetLinkExpander( streetLink, flags );
                return expander.Expand();
            }
            // No matching link yields an empty array, not an exception.
            return new LogicalStreetLink[0];
        }

        /// <summary>
        /// Equal only when both arrays have the same length and every position holds equal points
        /// by LatLon's != operator, so order matters: [A, B] and [B, A] differ.
        /// </summary>
        static bool ArePointsEqual(LatLon[] points, LatLon[] streetPoints)
        {
            if (streetPoints.Length != points.Length)
                return false;
            for (int a = 0; a < points.Length; a++)
                if (points[a] != streetPoints[a])
                    return false;
            return true;
        }

        #endregion

        #region Polygon data
        [JsonRpcMethod("FindNearestPolygons")]
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Point)]
        [Unobfuscated]
        public Polygon[] FindNearestPolygons(LatLon location, string tableName, double simplificationLevel)
        {
            CheckAuthorization();
            return DataQuery.FindNearestPolygons(location, tableName, simplificationLevel);
        }
        #endregion

        #region Line data
        [JsonRpcMethod("FindNearestLines")]
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Point)]
        [Unobfuscated]
        public Line[] FindNearestLines(LatLon location, string tableName)
        {
            CheckAuthorization();
            return DataQuery.FindNearestLines(location, tableName);
        }
        /// <summary>
        /// A second FindNearestLines overload under the same RPC name, told apart by its third
        /// parameter, which it forwards as the simplification level.
        /// </summary>
        [Unobfuscated]
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Point)]
        [JsonRpcMethod("FindNearestLines")]
        [Obsolete]
        public Line[] FindNearestLines(LatLon location, string tableName, double simplificationLevel)
        {
            CheckAuthorization();
            return DataQuery.FindNearestLines(location, tableName, simplificationLevel);
        }
        #endregion

        #region Generic Index Queries
        /// <summary>
        /// Six QueryIndex overloads share one RPC name, varying by optional table, optional
        /// QueryType condition and optional simplification level. The three- and four-argument
        /// pairs have equal parameter counts and differ only in whether the second argument is a
        /// table name or a QueryType.
        /// </summary>
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Index)]
        [Unobfuscated]
        [JsonRpcMethod("QueryIndex")]
        public GISObject[] QueryIndex(String index, Object query)
        {
            CheckAuthorization();
            return DataQuery.QueryIndex(index, query);
        }
        [Unobfuscated]
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Index)]
        [JsonRpcMethod("QueryIndex")]
        public GISObject[] QueryIndex(String index, String table, Object query)
        {
            CheckAuthorization();
            return DataQuery.QueryIndex(index, table, query);
        }
        [JsonRpcMethod("QueryIndex")]
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Index)]
        [Unobfuscated]
        public GISObject[] QueryIndex(String index, QueryType condition, Object query)
        {
            CheckAuthorization();
            // Without a simplification level, 0 is passed to DataQuery.
            return DataQuery.QueryIndex(index, condition, query, 0);
        }
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Index)]
        [Unobfuscated]
        [JsonRpcMethod("QueryIndex")]
        public GISObject[] QueryIndex(String index, String table, QueryType condition, Object query)
        {
            CheckAuthorization();
            return DataQuery.QueryIndex(index, table, condition, query, 0);
        }
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Index)]
        [Unobfuscated]
        [JsonRpcMethod("QueryIndex")]
        public GISObject[] QueryIndex(String index, QueryType condition, Object query, double simplificationLevel)
        {
            CheckAuthorization();
            return DataQuery.QueryIndex(index, condition, query, simplificationLevel);
        }
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Index)]
        [Unobfuscated]
        [JsonRpcMethod("QueryIndex")]
        public GISObject[] QueryIndex(String index, String table, QueryType condition, Object query, double simplificationLevel)
        {
            CheckAuthorization();
            return DataQuery.QueryIndex(index, table, condition, query, simplificationLevel);
        }

        #endregion
        #region Region Queries
        /// <summary>
        /// Region queries forward the box or point and table name unchanged. Overloads without a
        /// simplification level call DataQuery's shorter overloads rather than passing a default.
        /// </summary>
        [Unobfuscated]
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Region)]
        [JsonRpcMethod("QueryPolygons")]
        public Polygon[] QueryPolygons(BoundingBox bbox, string tableName)
        {
            CheckAuthorization();
            return DataQuery.QueryPolygons(bbox, tableName);
        }
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Region)]
        [Unobfuscated]
        [JsonRpcMethod("QueryPolygons")]
        public Polygon[] QueryPolygons(BoundingBox bbox, String tableName, double simplificationLevel)
        {
            CheckAuthorization();
            return DataQuery.QueryPolygons(bbox, tableName, simplificationLevel);
        }
        [Unobfuscated]
        [JsonRpcMethod("QueryPolygonsAtPoint")]
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Point)]
        public Polygon[] QueryPolygonsAtPoint(LatLon loc, String tableName)
        {
            CheckAuthorization();
            return DataQuery.QueryPolygonsAtPoint(loc, tableName);
        }
        [Unobfuscated]
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Point)]
        [JsonRpcMethod("QueryPolygonsAtPoint")]
        public Polygon[] QueryPolygonsAtPoint(LatLon loc, String tableName, double simplificationLevel)
        {
            CheckAuthorization();
            return DataQuery.QueryPolygonsAtPoint(loc, tableName, simplificationLevel);
        }
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Region)]
        [JsonRpcMethod("QueryPoints")]
        [Unobfuscated]
        public PointFeature[] QueryPoints(BoundingBox bbox, String tableName)
        {
            CheckAuthorization();
            return DataQuery.QueryPoints(bbox, tableName);
        }
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Region)]
        [Unobfuscated]
        [JsonRpcMethod("QueryLines")]
        public Line[] QueryLines(BoundingBox bbox, String tableName, double simplificationLevel)
        {
            CheckAuthorization();
            return DataQuery.QueryLines(bbox, tableName, simplificationLevel);
        }
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Region)]
        [Unobfuscated]
        [JsonRpcMethod("QueryLines")]
        public Line[] QueryLines(BoundingBox bbox, String tableName)
        {
            CheckAuthorization();
            return DataQuery.QueryLines(bbox, tableName);
        }
        #endregion

        #region POI Queries
        /// <summary>
        /// Returns Poi's of the given type, within the given bounding box.
        /// </summary>
        /// <param name="bbox">BoundingBox bbox</param>
        /// <param name="type">PoiType</param>
        /// <param name="name">string name</param>
        /// <returns>PoiStore</returns>
        [JsonRpcMethod("QueryPoi")]
        [Unobfuscated]
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Region)]
        public Poi[] QueryPoi(BoundingBox bbox, object[] type, string name)
        {
            CheckAuthorization();
            // Put all Objects into a poi array
            PoiType[] p = null;
            // A null type array is passed on as null. Otherwise each element is converted with
            // ToString and parsed case-insensitively, so a JSON string or a number both work. A
            // null element throws NullReferenceException, and an unknown name throws
            // ArgumentException.
            if (type != null)
            {
                // An empty type array gives an empty PoiType array, not null.
                p = new PoiType[type.Length];
                for (int i = 0; i < type.Length; i++)
                    p[i] = (PoiType)Enum.Parse(typeof(PoiType), type[i].ToString(), true);
            }

            // query
            return DataQuery.QueryPoi(bbox, p, name);
        }
        #endregion

        #region Link Data
        /// <summary>
        /// Returns all links within a bounding box.
        /// </summary>
        /// <param name="bbox">BoundingBox bbox</param>
        /// <returns>The links within the bounding box</returns>
        [JsonRpcMethod("QueryLinks")]
        [Unobfuscated]
        [MaximumExpectedProcessingTime(MaxExpectedDataQueryTime_Region)]
        public StreetLink[] QueryLinks(BoundingBox bbox)
        {
            // Returns DataQuery's links for the box unchanged; GetExpandedStreet makes the same
            // call around a single point.
            CheckAuthorization();
            return DataQuery.QueryLinks(bbox);
        }
        #endregion
    }
}
