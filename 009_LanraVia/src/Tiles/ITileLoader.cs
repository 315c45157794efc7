using LanraVia.Db;
using System.Threading;
using System.Threading.Tasks;

namespace LanraVia.Tiles
{
    /// <summary>
    /// Fetches map tiles by x, y and zoom. LastError and LastTileInfo describe the latest request.
    /// </summary>
    public interface ITileLoader
    {
        // 1x1 PixelTranzparent Image: 47 49 46 38 37 61 01 00 01 00 f0 00 00 ff ff ff 00 00 00 2c 00 00 00 00 01 00 01 00 00 02 02 44 01 00 3b
        // -> warning: may return same pointer, do not disturb data
        Task<byte[]> GetTile(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false);

            
        /// <summary>
        /// Metadata of the map the tiles come from.
        /// </summary>
        MapItem MapInfo { get; }
        ReportProgressDelegate ReportProgress { get; }
        /// <summary>
        /// Releases loader resources once tiles are no longer needed.
        /// </summary>
        void Dispose();
        string LastError { get; }
        string LastTileInfo { get; }
    }
}
