/*
 * Forwards typed geographic queries to a remote handler through the repository bound to the
 * calling thread. Each method packs its parameters into an object array in declaration order. It
 * calls Invoke with the fixed handler path and an operation name string. It then casts the
 * returned object array element by element to the expected feature type. No state is kept between
 * calls; the only shared dependency is the thread's current repository, so calls must run on a
 * thread where one has been set.
 */
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;

namespace Support
{
	internal class DataQueryClient
	{
		/// <summary>
		/// Every query goes to this one handler path; only the operation name and the argument
		/// array vary.
		/// </summary>
		private const string QueryPath = "DataQuery.ashx";

		/// <summary>
		/// Read on every call, so each query uses whichever repository is current for the calling
		/// thread at that moment; the cast throws InvalidCastException if that repository is not a
		/// GeoStreamRepository.
		/// </summary>
		private static GeoStreamRepository CurrentRepository
		{
			get { return (GeoStreamRepository)Repository.CurrentThreadRepository; }
		}

		public static Street[] QueryStreets(BoundingBox bounds, StreetType linkLevel)
		{
			// Arguments are positional: swapping bounds and linkLevel in the array changes what is
			// sent, even though the signature would still compile. The result must be an object[]
			// and every element a Street, otherwise a cast exception is raised.
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryStreets", new object[] { bounds, linkLevel });
			return ArrayUtils.ConvertAll<object, Street>(result, item => (Street)item);
		}

		public static StreetLink[] QueryStreetLinks(LatLon[] path)
		{
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryStreetLinks", new object[] { path });
			return ArrayUtils.ConvertAll<object, StreetLink>(result, item => (StreetLink)item);
		}
		/// <summary>
		/// Sends the same operation name as the bounding-box overload; the two calls differ only in
		/// the first argument's type.
		/// </summary>
		public static Street[] QueryStreets(LatLon[] path, StreetType linkLevel)
		{
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryStreets", new object[] { path, linkLevel });
			return ArrayUtils.ConvertAll<object, Street>(result, item => (Street)item);
		}
		public static Polygon[] FindNearestPolygons(LatLon location, string zoneType, double distance)
		{
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "FindNearestPolygons", new object[] { location, zoneType, distance });
			return ArrayUtils.ConvertAll<object, Polygon>(result, item => (Polygon)item);
		}

		public static Polygon[] QueryPolygonsAtPoint(LatLon location, string zoneType, double distance)
		{
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryPolygonsAtPoint", new object[] { location, zoneType, distance });
			return ArrayUtils.ConvertAll<object, Polygon>(result, item => (Polygon)item);
		}

		public static Line[] FindNearestLines(LatLon location, string zoneType, double distance)
		{
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "FindNearestLines", new object[] { location, zoneType, distance });
			return ArrayUtils.ConvertAll<object, Line>(result, item => (Line)item);
		}

		public static PointFeature[] FindNearestPoints(LatLon location, string zoneType)
		{
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "FindNearestPoints", new object[] { location, zoneType });
			return ArrayUtils.ConvertAll<object, PointFeature>(result, item => (PointFeature)item);
		}

		public static PointAddress[] QueryPointAddress(ulong pointAddressID)
		{
			// Both QueryPointAddress overloads share one operation name, so a single ID and a
			// bounding box are told apart only by the argument they send.
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryPointAddress", new object[] { pointAddressID });
			return ArrayUtils.ConvertAll<object, PointAddress>(result, item => (PointAddress)item);
		}
		/// <summary>
		/// Returns an array even for one area; the ID overload above also returns an array rather
		/// than a single address.
		/// </summary>
		public static PointAddress[] QueryPointAddress(BoundingBox bounds)
		{
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryPointAddress", new object[] { bounds });
			return ArrayUtils.ConvertAll<object, PointAddress>(result, item => (PointAddress)item);
		}
		public static GISObject[] QueryIndex(string zoneType, QueryType indexType, object conditions, double distance)
		{
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryIndex", new object[] { zoneType, indexType, conditions, distance });
			return ArrayUtils.ConvertAll<object, GISObject>(result, item => (GISObject)item);
		}
		public static GISObject[] QueryIndex(string zoneType, string attribute, QueryType indexType, object conditions, double distance)
		{
			// The attribute is inserted second, so this call sends five arguments where the other
			// QueryIndex sends four, with every later argument shifted by one place.
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryIndex", new object[] { zoneType, attribute, indexType, conditions, distance });
			return ArrayUtils.ConvertAll<object, GISObject>(result, item => (GISObject)item);
		}

		public static Polygon[] QueryPolygons(BoundingBox bounds, string zoneType, double distance)
		{
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryPolygons", new object[] { bounds, zoneType, distance });
			return ArrayUtils.ConvertAll<object, Polygon>(result, item => (Polygon)item);
		}
		public static Line[] QueryLines(BoundingBox bounds, string zoneType, double distance)
		{
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryLines", new object[] { bounds, zoneType, distance });
			return ArrayUtils.ConvertAll<object, Line>(result, item => (Line)item);
		}
		public static PointFeature[] QueryPoints(BoundingBox bounds, string zoneType)
		{
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryPoints", new object[] { bounds, zoneType });
			return ArrayUtils.ConvertAll<object, PointFeature>(result, item => (PointFeature)item);
		}
		public static Poi[] QueryPoi(BoundingBox bounds, PoiType[] poiTypes, string zoneType)
		{
			// poiTypes travels as one array element, not spread, so the argument array always has
			// three entries.
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryPoi", new object[] { bounds, poiTypes, zoneType });
			return ArrayUtils.ConvertAll<object, Poi>(result, item => (Poi)item);
		}
		public static StreetLink[] QueryLinks(BoundingBox bounds)
		{
			// Unlike QueryStreetLinks, which takes a path, this selects links by area alone, with
			// no zone type or distance.
			object[] result = (object[])CurrentRepository.Invoke(QueryPath, "QueryLinks", new object[] { bounds });
			return ArrayUtils.ConvertAll<object, StreetLink>(result, item => (StreetLink)item);
		}
	}
}
