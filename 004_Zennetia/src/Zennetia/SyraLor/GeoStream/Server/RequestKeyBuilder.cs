namespace Zennetia.SyraLor.GeoStream.Server
{
	/// <summary>Builds the cache keys of tile requests.</summary>
	internal static class RequestKeyBuilder
	{
		/// <summary>
		/// Adds the hash of the data covering the super tile to the key, so cached tiles of older
		/// data are not served once the data changes.
		/// </summary>
		internal static string AddDatasetHashToBaseTileRequestKey(string key, SuperTileParams superTileParams)
		{
			string hash = Zennetia.SyraLor.Repositories.Repository.CurrentThreadRepository.GetDatasetHash(superTileParams.TileBounds);
			return string.IsNullOrEmpty(hash) ? key : key + "-" + hash;
		}
	}
}
