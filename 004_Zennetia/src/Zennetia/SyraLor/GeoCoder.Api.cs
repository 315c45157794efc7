using System;
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor.Repositories;
using Support;

namespace Zennetia.SyraLor
{
	/// <summary>
	/// Geocoding against the current thread's repository: a GeoStream repository is asked over
	/// the network, a local one is searched by the local geocoder.
	/// </summary>
	public static class GeoCoder
	{
		private static GeoStreamRepository Remote
		{
			get { return Repository.CurrentThreadRepository as GeoStreamRepository; }
		}

		public static GeocodeAddress[] GeoCode(OneLineGeoCodeArgs args)
		{
			var remote = Remote;
			return remote != null ? GeocoderClient.GeoCode(remote, args) : LocalGeoCoder.GeoCode(args);
		}

		/// <summary>
		/// A one-line geocode that the given flag of a GeocodeContext can stop.
		/// </summary>
		internal static GeocodeAddress[] GeoCode(OneLineGeoCodeArgs args, GeocodeContext.CancelFlag request)
		{
			var remote = Remote;
			return remote != null ? GeocoderClient.GeoCode(remote, args) : LocalGeoCoder.GeoCodeOneLineInternal(args, request);
		}

		public static GeocodeAddress[] GeoCode(StructuredGeoCodeArgs args)
		{
			var remote = Remote;
			return remote != null ? GeocoderClient.GeoCode(remote, args) : LocalGeoCoder.GeoCode(args);
		}

		public static GeocodeAddress[] GeoCode(ExtendedStructuredGeoCodeArgs args)
		{
			var remote = Remote;
			return remote != null ? GeocoderClient.GeoCode(remote, args) : LocalGeoCoder.GeoCode(args);
		}

		/// <summary>
		/// The address nearest to the location.
		/// </summary>
		public static Address ReverseGeoCode(LatLon location)
		{
			var remote = Remote;
			return remote != null
				? GeocoderClient.ReverseGeoCodeAddress(remote, location)
				: LocalGeoCoder.ReverseGeocodeAddress(new ReverseGeoCodeArgs(location));
		}

		public static GeoCodeFull ReverseGeoCodeFull(LatLon location)
		{
			return ReverseGeoCodeFull(new ReverseGeoCodeArgs(location));
		}

		/// <summary>
		/// The nearest address with its street link, intersection and time zone; null when no
		/// street is near enough.
		/// </summary>
		public static GeoCodeFull ReverseGeoCodeFull(ReverseGeoCodeArgs args)
		{
			var remote = Remote;
			return remote != null
				? GeocoderClient.ReverseGeoCodeFull(remote, args)
				: LocalGeoCoder.ReverseGeoCodeDetailed(args);
		}

		public static GeoCodeFull[] BulkReverseGeoCodeFull(ReverseGeoCodeArgs[] args)
		{
			var remote = Remote;
			return remote != null
				? GeocoderClient.ReverseGeoCodeFullBatch(remote, args)
				: Array.ConvertAll(args, LocalGeoCoder.ReverseGeoCodeDetailed);
		}

		public static LogicalStreetLink ReverseGeoCodeToLink(ReverseGeoCodeArgs args)
		{
			var remote = Remote;
			return remote != null
				? GeocoderClient.ReverseGeoCodeLink(remote, args)
				: LocalGeoCoder.GetReverseLogicalStreetLink(args);
		}
	}
}
