using Support;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.GeoStream
{
    /// <summary>
    /// Fetches the map data of a remote GeoStream repository block by block (blocks of the given
    /// size in miles) into the repository's tile cache layers.
    /// </summary>
    internal class TileDownloader : System.IDisposable
    {
        private bool disposed;

        internal readonly GeoStreamRepository Repository;
        internal readonly CacheLayer Cache;
        internal readonly int BlockWidthMiles;
        internal readonly int BlockHeightMiles;

        internal TileDownloader(GeoStreamRepository repository, CacheLayer cache, int blockWidthMiles, int blockHeightMiles)
        {
            Repository = repository;
            Cache = cache;
            BlockWidthMiles = blockWidthMiles;
            BlockHeightMiles = blockHeightMiles;
        }

        /// <summary>Stops further downloads; the cache itself belongs to the repository.</summary>
        public void Dispose()
        {
            disposed = true;
        }
    }
}
