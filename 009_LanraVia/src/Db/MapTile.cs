/*
 * One cached map tile row, holding the tile image bytes and its zoom and X/Y position, each
 * indexed for lookup. ToString formats the position, for example "z:3 x:4 y:2".
 */
using SQLite;

namespace LanraVia.Db
{
    /// <summary>
    /// (Geo-)Map Tile for offline caching
    /// </summary>
    public class MapTile
    {
        #region Properties and indexer
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [SQLite.Indexed]
        public int Z { get; set; }
        [SQLite.Indexed]
        public int X { get; set; }
        [SQLite.Indexed]
        public int Y { get; set; }
        public byte[] Tile { get; set; }
        #endregion
        public override string ToString()
        {
            return string.Format("z:{0} x:{1} y:{2}", Z, X, Y);
        }
    }
}
