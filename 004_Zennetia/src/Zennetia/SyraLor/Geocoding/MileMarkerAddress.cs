using Support;

namespace Zennetia.SyraLor
{
	/// <summary>
	/// A geocode result for a mile marker on a highway: the street and region of the marker's
	/// stretch, placed at the point the marker snaps to.
	/// </summary>
	internal class MileMarkerAddress : UnknownGeocodeAddress
	{
		/// <summary>The mile marker asked for.</summary>
		internal readonly double MileMarker;

		internal MileMarkerAddress(MileMarkerLocator.MileMarkerEntry entry, double mileMarker)
			: base(entry.StreetName, string.Empty, entry.Region, string.Empty)
		{
			MileMarker = mileMarker;
			Country = entry.Country;
			Location = entry.SnappedPoint;
			Number = (int)mileMarker;
			MatchType = GeoCodeMatch.MATCH_STREET;
		}
	}
}
