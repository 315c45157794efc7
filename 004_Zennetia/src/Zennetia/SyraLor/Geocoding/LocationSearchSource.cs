using Zennetia.SyraLor.Geocoding;

namespace Zennetia.SyraLor.Geocoding
{
	/// <summary>
	/// A source of location search operations.  This is generally created within SyraLor
	/// and should not be overriden or extended.  LocationSearch.AddSource is the only correct
	/// way to extend location searching.  This is mainly for internal use.
	/// </summary>
	public abstract class LocationSearchSource
	{
		/// <summary>
		/// Create a search operation for the given search.
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public abstract LocationSearchOperation CreateSearchOperation( LocationSearchArgs args );

		/// <summary>
		/// Check if this search is feasible with the given arguments
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public virtual bool IsApplicableToSearch( LocationSearchArgs args ) { return true; }

		/// <summary>
		/// Get a set of ResultTypes this search will (potentially) return
		/// </summary>
		public abstract LocationSearch.ResultType HandledResultTypes { get; }

		///  <summary>
		///  Get the ResultTypes which should be ignored during searches in which either the remote
		///  or local search is applicable.
		///  </summary>
		/// <param name="args"></param>
		///  <returns></returns>
		public virtual LocationSearch.ResultType GetIgnoredTypesForApplicableSearches(LocationSearchArgs args)
		{
			// None means no result types are suppressed by default.
			return LocationSearch.ResultType.None;
		}

		/// <summary>
		/// Get the ResultTypes which should be ignored during searches in which BOTH the remote
		/// or local search is applicable.
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public virtual LocationSearch.ResultType GetIgnoredTypesForMatchingSearches(LocationSearchArgs args)
		{
			return LocationSearch.ResultType.None;
		}

		/// <summary>
		/// The default priority for geocoding sources.
		/// </summary>
		public const int DefaultGeocodingPriority = 50;

		/// <summary>
		/// The default priority for point of interest sources.
		/// </summary>
		public const int DefaultPoiPriority = 60;

		/// <summary>
		/// The default priority for point of interest sources on relative queries.
		/// </summary>
		public const int DefaultRelativePoiPriority = 70;

		/// <summary>
		/// The default priority for reverse geocoding (coordinate search) sources.
		/// </summary>
		public const int DefaultReverseGeocodingPriority = 90;

		/// <summary>
		/// Maximum possible priority for a source.
		/// </summary>
		public const int MaximumPriority = 100;

		/// <summary>
		/// The priority above which remote search will only proceed if local search yields no results.
		/// </summary>
		public const int PriorityToStartRemoteSources = 80;

		/// <summary>
		/// Calculate the priority of this search
		/// </summary>
		/// <returns></returns>
		public abstract int PriorityForSearch( LocationSearchArgs args );

		/// <summary>
		/// The user-friendly name of this source
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Similar to IsApplicable, except this defines sources which have been parameterized to restrict your search
		/// </summary>
		/// <returns></returns>
		public virtual CustomArg[] GetCustomSearchArgs()
		{
			// Returns a new empty array per call, never null.
			return new CustomArg[0];
		}

		/// <summary>
		/// Returns true if this LocationSearchOperation communicates over HTTP or some other async remote communication.
		/// </summary>
		public virtual bool SearchesRemotely { get { return false; } }
	}
}
