using Zennetia.SyraLor;

namespace Support
{
	/// <summary>
	/// The address found at a mile marker of a street: the street and region of the marker's
	/// stretch at the point it snaps to. Made empty when no marker is near.
	/// </summary>
	internal class GeocodeAddressReverse : UnknownGeocodeAddress
	{
		internal GeocodeAddressReverse()
			: base(string.Empty, string.Empty, string.Empty, string.Empty)
		{
		}

		internal GeocodeAddressReverse(MileMarkerLocator.MileMarkerEntry entry, float mileMarker)
			: base(entry.StreetName, string.Empty, entry.Region, string.Empty)
		{
			Country = entry.Country;
			Location = entry.SnappedPoint;
			Number = (int)mileMarker;
			MatchType = GeoCodeMatch.MATCH_STREET;
		}
	}
}
