using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream.Server
{
	/// <summary>
	/// Represents the caching settings for a particular tile requests.
	/// </summary>
	public class TileCacheSettings
	{
		/// <summary>
		/// The type of tile the settings is for.
		/// </summary>
		public TileRequestType TileRequestType;

		/// <summary>
		/// The Key for this particular tile type.
		/// </summary>
		public string Key;

		/// <summary>
		/// The expiry for the tiles contained in this type.
		/// </summary>
		public DateTime Expiry = DateTime.MaxValue;
	}
}
