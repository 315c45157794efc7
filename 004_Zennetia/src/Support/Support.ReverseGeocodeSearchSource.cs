/*
 * Search source that claims queries shaped like a coordinate pair and hands them to a
 * ReverseGeocodeSearch operation, at a fixed priority and for the reverse-geocode result type
 * alone.
 */
using System.Xml.XPath;
using System.Text.RegularExpressions;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;

namespace Support
{
	class ReverseGeocodeSearchSource : LocationSearchSource
	{
		/// <summary>
		/// Two decimal numbers separated by a comma, each with optional minus and fraction, such as
		/// "47.6, -122.3" or "47.,-122"; a leading plus or surrounding spaces fail the match.
		/// </summary>
		static Regex coordinatePattern = new Regex(@"^-?\d+(\.\d*)?\s*,\s*-?\d+(\.\d*)?$");

		public override LocationSearchOperation CreateSearchOperation(LocationSearchArgs args)
		{
			return new ReverseGeocodeSearch(args);
		}

		public override bool IsApplicableToSearch(LocationSearchArgs args)
		{
			return coordinatePattern.Match(args.Query).Success;
		}

		public override LocationSearch.ResultType HandledResultTypes
		{
			get { return LocationSearch.ResultType.ReverseGeocode; }
		}

		public override int PriorityForSearch( LocationSearchArgs args )
		{
			return DefaultReverseGeocodingPriority;
		}

		public override LocationSearch.ResultType GetIgnoredTypesForMatchingSearches(LocationSearchArgs args)
		{
			// When this source matches, every other result type is ignored.
			return LocationSearch.ResultType.All & ~LocationSearch.ResultType.ReverseGeocode;
		}

		public override string Name
		{
			get
			{
				return "ReverseGeocode";
			}
		}
	}
}
