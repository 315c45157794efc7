using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
	/// <summary>
	/// The parameters of a reverse geocode: the location and how the nearest street is chosen.
	/// A heading of 1000 or more means no heading is known, as in GeoCodeFull.
	/// </summary>
	[JSONSerializable]
	public class ReverseGeoCodeArgs
	{
		[Serialize]
		public LatLon Location;
		/// <summary>Street names of the last result, preferred when nearly as close.</summary>
		[Serialize]
		public string[] LastNames;
		/// <summary>How far from the location a street may be, in degrees.</summary>
		[Serialize]
		public double MaxDistance = 0.01;
		[Serialize]
		public double Heading = 1000.0;
		/// <summary>Speed in miles per hour; 0 when not moving.</summary>
		[Serialize]
		public double Speed;
		/// <summary>Whether the world-wide data is searched when the local data has no street.</summary>
		[Serialize]
		public bool Global = true;
		[Serialize]
		public ReverseGeoCodeMode Mode;
		/// <summary>How far from the street a cross street may be, in degrees.</summary>
		[Serialize]
		public double CrossStreetDist = 0.001;
		[Serialize]
		public bool UseRoadWidth;

		public ReverseGeoCodeArgs()
		{
			Location = LatLon.Empty;
		}

		public ReverseGeoCodeArgs(LatLon location)
		{
			Location = location;
		}
	}
}
