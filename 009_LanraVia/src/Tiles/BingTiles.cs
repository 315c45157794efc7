using System.Text;

namespace LanraVia.Tiles
{
    /// <summary>Bing Maps tile system helpers.</summary>
    public static class BingTiles
    {
        /// <summary>The quadkey of a tile: one digit 0..3 per zoom level, most significant first.</summary>
        public static string TileXYToQuadKey(int tileX, int tileY, int levelOfDetail)
        {
            var quadKey = new StringBuilder();
            for (int i = levelOfDetail; i > 0; i--)
            {
                char digit = '0';
                int mask = 1 << (i - 1);
                if ((tileX & mask) != 0)
                    digit++;
                if ((tileY & mask) != 0)
                {
                    digit++;
                    digit++;
                }
                quadKey.Append(digit);
            }
            return quadKey.ToString();
        }
    }
}
