/*
 * Serializable argument types for geocoding requests. A shared base holds the country, a result
 * limit and two switches choosing the internal and external geocoders, both on by default.
 * Subclasses carry the address as a single line, as a few structured fields, or split into street
 * parts. String fields start empty rather than null.
 */
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Geocoding
{
	#region SimpleGeoCodeArgs class

	[JSONSerializable]
	public class GeoCodeArgs
	{
		[Serialize]
		public Country  Country;
		[Serialize]
		public int		MaxResults            = -1;
		[Serialize]
		public bool		UseInternalGeocoder   = true;
		[Serialize]
		public bool		UseExternalGeocoder   = true;
	}

	[JSONSerializable]
	public class OneLineGeoCodeArgs : GeoCodeArgs
	{
		[Serialize]
		public string	OneLineAddress        = string.Empty;
	}

	[JSONSerializable]
	public class StructuredGeoCodeArgs : GeoCodeArgs
	{
		[Serialize]
		public string	Address               = string.Empty;
		[Serialize]
		public string	City                  = string.Empty;
		[Serialize]
		public string	Region                = string.Empty;
		[Serialize]
		public string	PostalCode            = string.Empty;
	}

	#endregion SimpleGeoCodeArgs class

	#region ExtendedGeoCodeArgs class

	/// <summary>
	/// Derives straight from GeoCodeArgs, not from StructuredGeoCodeArgs, so it declares its own
	/// City, Region and PostalCode fields.
	/// </summary>
	[JSONSerializable]
	public class ExtendedStructuredGeoCodeArgs : GeoCodeArgs
	{
		/// <summary>
		/// Has no initializer, so it is 0 when unset, unlike the string fields around it.
		/// </summary>
		[Serialize]
		public int		Number;
		[Serialize]
		public string	Prefix                = string.Empty;
		[Serialize]
		public string	StreetTypeBefore      = string.Empty;
		[Serialize]
		public string	Name                  = string.Empty;
		[Serialize]
		public string	StreetTypeAfter       = string.Empty;
		[Serialize]
		public string	Suffix                = string.Empty;
		[Serialize]
		public string	City                  = string.Empty;
		[Serialize]
		public string	Region                = string.Empty;
		[Serialize]
		public string	PostalCode            = string.Empty;
	}

	#endregion ExtendedGeoCodeArgs class
}
