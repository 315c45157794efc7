using LanraVia.Db;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanraVia.Tiles
{
    /// <summary>
    /// One row of the tiles table of an MBTiles file; tile_row counts from the south (TMS).
    /// </summary>
    public class MapBoxTile
    {
        public int zoom_level { get; set; }
        public int tile_column { get; set; }
        public int tile_row { get; set; }
    }

    /// <summary>
    /// Reads the raster tiles of an MBTiles file (SQLite: tiles(zoom_level, tile_column, tile_row,
    /// tile_data)). GetTile takes XYZ numbering (y from the north) like the other tile loaders.
    /// </summary>
    public class MapBoxTileManager : ITileLoader
    {
        private SQLiteConnectionEx _connection;

        public MapBoxTileManager(MapItem mapinfo, SQLiteConnectionEx connection, ReportProgressDelegate reportprogress)
        {
            MapInfo = mapinfo;
            _connection = connection;
            ReportProgress = reportprogress;
        }

        public MapItem MapInfo { get; }
        public ReportProgressDelegate ReportProgress { get; }
        public string LastError { get; private set; }
        public string LastTileInfo { get; private set; }

        public int GetTilesCount()
        {
            return (int)_connection.ExecuteScalar<long>("SELECT COUNT(*) FROM tiles");
        }

        public IEnumerable<MapBoxTile> GetAllTiles()
        {
            return _connection.Query<MapBoxTile>("SELECT zoom_level, tile_column, tile_row FROM tiles ORDER BY zoom_level, tile_column, tile_row");
        }

        /// <summary>
        /// Turns a TMS row into an XYZ row and back: at zoom 2, row 0 is row 3.
        /// </summary>
        public int InvertY(int row, int zoom)
        {
            return (1 << zoom) - 1 - row;
        }

        public Task<byte[]> GetTile(int x, int y, int zoom, CancellationToken cancellationtoken, bool fillcachemode = false)
        {
            try
            {
                LastTileInfo = string.Format("{0}/{1}/{2}", zoom, x, y);
                byte[] data = _connection.ExecuteScalar<byte[]>("SELECT tile_data FROM tiles WHERE zoom_level = ? AND tile_column = ? AND tile_row = ?", zoom, x, InvertY(y, zoom));
                return Task.FromResult(data);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return Task.FromResult<byte[]>(null);
            }
        }

        public void Dispose()
        {
            _connection?.Dispose();
            _connection = null;
        }
    }
}
