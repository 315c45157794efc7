/*
 * Maps super-tile requests to page image paths and checks names against an exclusion list that
 * ignores case.
 */
using System.Collections.Generic;
using Zennetia.SyraLor.GeoStream.Server;

namespace Support
{
    internal class PageNameResolver
    {
        private readonly List<string> excludedNames;
        private readonly string pagePath;

        public PageNameResolver(string pagePath, List<string> excludedNames)
        {
            this.pagePath = pagePath;
            // The stored copies are lowercased so IsAllowed can compare names case-insensitively.
            // A null list throws here.
            this.excludedNames = excludedNames.ConvertAll(name => name.ToLower());
        }

        public string GetPagePath(SuperTileParams tileParams, int scale)
        {
            // Integer arithmetic: TileSize 256, TilesPerSide 4, scale 2 gives 512, and Size 512
            // returns the base path. Otherwise "page.png" with scale 2, column 3, row 1 becomes
            // "page_2_3_1.png".
            if (tileParams.Size == tileParams.TileSize * tileParams.TilesPerSide / scale)
                return pagePath;

            return pagePath.Replace(".png", "_" + scale + "_" + tileParams.Column + "_" + tileParams.Row + ".png");
        }

        public bool IsAllowed(string name)
        {
            // Null or empty names are always allowed.
            return string.IsNullOrEmpty(name) || !excludedNames.Contains(name.ToLower());
        }
    }
}
