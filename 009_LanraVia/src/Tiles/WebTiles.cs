/*
 * Web Mercator tile math: converts latitude/longitude to global pixel coordinates and back, and
 * pixels to tile indices and back. It builds tile lists for areas, point sets and polylines, and
 * two helpers download missing tiles into a SQLite cache. Every conversion goes through the static
 * TileSize, 256×256 unless SetTileSize changes it, so a change affects all later callers. Tile
 * lists come from projecting corner or sample points to pixels, dividing by the tile size, and
 * enumerating the indices between or around them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Tiles
{
    public class WebTiles
    {
        const double WGS84_Axis = 6378137; // WGS84-Ellipsoid
        const double WGS84_Flat = 0.003352810664775663; // f = 1.0 / 298.257223563;
        /// <summary>
        /// Latitude limits of the square Web Mercator map; inputs beyond them are clamped before
        /// projecting.
        /// </summary>
        const double MinLatitude = -85.05112878;
        const double MaxLatitude = 85.05112878;
        const double MinLongitude = -180;
        const double MaxLongitude = 180;

        static Size TileSize = new Size(256, 256);

        //http://msdn.microsoft.com/en-us/library/bb259689.aspx
        public static double GetGroundResolution(int zoom, double latitude)
        {
            // Meters per pixel is cos(latitude) times the equator length, divided by the map width
            // in pixels; MaxLongitude supplies the 180 of the degree-to-radian step. At zoom 0 on
            // the equator this is 40075016.69 / 256, about 156543 m.
            double cosLatitude = Math.Cos(latitude * Math.PI / MaxLongitude);
            double circumferenceMeter = 40075016.68557849;
            double xpixel = GetTileMatrixSizePixel(zoom).Width;
            double metersPerPixel = cosLatitude * circumferenceMeter / xpixel;
            return metersPerPixel;
        }

        /// <summary>
        /// At zoom 0 on the equator this is the full circumference; each zoom step halves it.
        /// </summary>
        public static double GetTileWidthMeter(int zoom, double latitude)
        {
            return GetGroundResolution(zoom, latitude) * TileSize.Width;
        }

        /// <summary>
        /// Downloads, one after another, each tile the cache lacks (no row or Id 0), or every tile
        /// when only_new_tiles is false. The callback saves successes and failures are ignored, so
        /// the result is always true. The URL uses only {0} zoom, {1} x and {2} y.
        /// </summary>
        public async Task<bool> DownloadTiles(List<WebTile> tiles, string url, ViewModel sqlitecache, bool only_new_tiles = true)
        {
            foreach (var tile in tiles)
            {
                Action<HelperWeb.DownloadResult> onresult = (response) =>
                {
                    if (response.IsOk) { sqlitecache.SaveMapTile(tile.Z, tile.X, tile.Y, response.ResultAsBytes); }
                };

                var cached =
                sqlitecache.GetMapTile(tile.Z, tile.X, tile.Y);
                if (cached == null || cached.Id == 0 || !only_new_tiles)
                {
                    await HelperWeb.DownloadAsync(string.Format(url, tile.Z, tile.X, tile.Y), HelperWeb.eWhat.image, onresult);
                }
            }
            return true;
        }
        /// <summary>
        /// Single-tile variant that also handles WMS and Bing templates, with an empty Bing server
        /// letter. Returns null when the tile was already cached or was saved. Returns the error
        /// text when the download callback reports failure or anything throws.
        /// </summary>
        public static async Task<string> DownloadTile(WebTile tile, string url, ViewModel sqlitecache, bool only_new_tiles = true, WMSTile _wms = null, bool _isBing = false)
        {
            string error = null;
            try
            {
                Action<HelperWeb.DownloadResult> onresult = (response) =>
                {
                    if (response.IsOk) { sqlitecache.SaveMapTile(tile.Z, tile.X, tile.Y, response.ResultAsBytes); }
                    else { error = response.ErrorMessage; }
                };

                var cached = sqlitecache.GetMapTile(tile.Z, tile.X, tile.Y);
                if (cached == null || cached.Id == 0 || !only_new_tiles)
                {
                    string _url = "";
                    if (_wms != null) { _url = _wms.GetUriString(tile.X, tile.Y, tile.Z); }
                    else if (_isBing)
                    {
                        string _quadkey = BingTiles.TileXYToQuadKey(tile.X, tile.Y, tile.Z);
                        _url = string.Format(url, "", "", "", "", _quadkey);
                    }
                    else { _url = string.Format(url, tile.Z, tile.X, tile.Y); }
                    await HelperWeb.DownloadAsync(_url, HelperWeb.eWhat.image, onresult);
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return error;

        }

        public static List<WebTile> TileListPolyline(Segment segment, int level_current, int tileswidth, int limit = int.MaxValue)
        {
            // metersperpixel receives one tile's width in meters at the first point's latitude, so
            // the segment must not be empty.
            var metersperpixel = WebTiles.GetTileWidthMeter(level_current, segment[0].Lat);
            var max = metersperpixel * 0.5;
            // Inserts points so neighbours are at most half a tile apart, which keeps the line
            // from skipping a tile between samples; this changes the caller's segment. At zoom 10
            // on the equator a tile is about 39136 m wide, so the gap becomes at most about 19568
            // m.
            segment.SubDivideMaxDist(max);
            return TileListPoints(segment, level_current, tileswidth, limit);
        }
        /// <summary>
        /// For each non-null point, adds a square of (2·tileswidth+1)² tiles centred on its tile,
        /// deduplicated by GetKey; tileswidth 1 gives up to 9 per point. Neighbours are not clipped
        /// at the map edge, so indices can be negative. The check fires once the count exceeds
        /// limit, so up to limit+1 tiles return.
        /// </summary>
        public static List<WebTile> TileListPoints(Segment points, int level_current, int tileswidth, int limit = int.MaxValue)
        {
            var tiles = new Dictionary<string, WebTile>();
            foreach (var point in points)
            {
                if (point != null)
                {
                    var cp = FromLatLngToTile(point.Lat, point.Lon, level_current);

                    for (int x = -tileswidth; x <= tileswidth; x++)
                    {
                        for (int y = -tileswidth; y <= tileswidth; y++)
                        {
                            var tile = new WebTile(level_current, cp.X + x, cp.Y + y);
                            var key = tile.GetKey();
                            if (!tiles.ContainsKey(key))
                            {
                                tiles.Add(key, tile);
                                if (tiles.Count > limit) { return tiles.Values.ToList(); }
                            }
                        }
                    }
                }
            }
            return tiles.Values.ToList();
        }

        /// <summary>
        /// Same enumeration, but deduplicated with List.Contains, which scans the list for each
        /// candidate; null points are not skipped.
        /// </summary>
        public static List<WebTile> TileListPoints_old_slow(Segment points, int level_current, int tileswidth, int limit = int.MaxValue)
        {
            var tiles = new List<WebTile>();
            foreach (var point in points)
            {
                var cp = FromLatLngToTile(point.Lat, point.Lon, level_current);

                for (int x = -tileswidth; x <= tileswidth; x++)
                {
                    for (int y = -tileswidth; y <= tileswidth; y++)
                    {
                        var tile = new WebTile(level_current, cp.X + x, cp.Y + y);
                        if (!tiles.Contains(tile))
                        {
                            tiles.Add(tile);
                            if (tiles.Count > limit) { return tiles; }
                        }
                    }
                }
            }
            return tiles;
        }

        /// <summary>
        /// 2^zoom times tilesize, so zoom 3 with 256 gives 2048; with 256-pixel tiles the int stays
        /// in range up to zoom 22.
        /// </summary>
        public static void GetPixelSize(int zoom, int tilesize, out int pixel)
        {
            int size = 1 << zoom;
            pixel = size * tilesize;
        }

        public static int GetPixelSize(int zoom, int tilesize)
        {
            int size = 1 << zoom;
            return size * tilesize;
        }

        /// <summary>
        /// Finds the tiles holding the area's NW and SE corners and returns the pixel size of the
        /// block they span. Bounds are snapped outward to tile edges: north/west from tileA's
        /// top-left, and south/east from the top-left of the tile diagonally past tileB. A
        /// world-wide area at zoom 1 gives tiles (0,0) and (1,1), so 512×512 with tilesize 256. The
        /// conversions use the static TileSize, and tilesize only scales width and height.
        /// </summary>
        public static void GetPixelSizeArea(LocationArea area, int zoom, int tilesize, out int pixelwidth, out int pixelheight, out double north, out double west, out double south, out double east)
        {
            var padding = 0;
            var tileA = FromPixelToTileXY(FromLatLngToPixel(area.North, area.West, zoom));
            var tileB = FromPixelToTileXY(FromLatLngToPixel(area.South, area.East, zoom));
            pixelwidth = ((((tileB.X + padding) - (tileA.X - padding)) + 1) * tilesize);
            pixelheight = ((((tileB.Y + padding) - (tileA.Y - padding)) + 1) * tilesize);
            var sw = FromPixelToLatLng(FromTileXYToPixel(new WebTiles.Point(tileB.X + 1, tileB.Y + 1)), zoom);
            south = sw.Lat;
            east = sw.Lon;
            var nw = FromPixelToLatLng(FromTileXYToPixel(new WebTiles.Point(tileA.X, tileA.Y)), zoom);
            north = nw.Lat;
            west = nw.Lon;
        }

        /// <summary>
        /// Projects the area's corners one level deeper and steps each a quarter of the span
        /// inward, so an area equal to one tile yields its four children. For the whole world at
        /// level 0, level-1 pixels run 0 to 511 and dx is 127. The points (127,127), (384,127),
        /// (127,384) and (384,384) then give tiles (0,0), (1,0), (0,1) and (1,1).
        /// </summary>
        public static List<WebTile> QuadTile(LocationArea area)
        {
            var nw = FromLatLngToPixel(area.North, area.West, area.Level + 1);
            var ne = FromLatLngToPixel(area.North, area.East, area.Level + 1);
            var sw = FromLatLngToPixel(area.South, area.West, area.Level + 1);
            var se = FromLatLngToPixel(area.South, area.East, area.Level + 1);

            var dx = (se.X - nw.X) / 4;
            var dy = (se.Y - nw.Y) / 4;

            var n1 = FromPixelToTileXY(new Point(nw.X + dx, nw.Y + dy));
            var n2 = FromPixelToTileXY(new Point(ne.X - dx, ne.Y + dy));
            var n3 = FromPixelToTileXY(new Point(sw.X + dx, sw.Y - dy));
            var n4 = FromPixelToTileXY(new Point(se.X - dx, se.Y - dy));

            // FromPixelToTileXY leaves Z at 0, so the child level is set here.
            n1.Z = area.Level + 1;
            n2.Z = area.Level + 1;
            n3.Z = area.Level + 1;
            n4.Z = area.Level + 1;

            return new List<WebTile> { n1, n2, n3, n4 };
        }

        /// <summary>
        /// Walks columns, then rows, from the NW corner tile to the SE corner tile, widened by
        /// padding on every side. Negative indices are dropped, with no upper bound, and it stops
        /// once limit tiles are collected. Corners in tiles (2,3) and (4,3) with padding 0 give
        /// three tiles.
        /// </summary>
        public static List<WebTile> TileListArea(LocationArea area, int zoom, int padding = 0, int limit = 1000)
        {
            var tiles = new List<WebTile>();
            var tileA = FromPixelToTileXY(FromLatLngToPixel(area.North, area.West, zoom));
            var tileB = FromPixelToTileXY(FromLatLngToPixel(area.South, area.East, zoom));

            for (int x = tileA.X - padding; x <= tileB.X + padding; x++)
            {
                for (int y = tileA.Y - padding; y <= tileB.Y + padding; y++)
                {
                    var tile = new WebTile(zoom, x, y);
                    if (!tiles.Contains(tile))
                    {
                        if (tile.X >= 0 && tile.Y >= 0) { tiles.Add(tile); }
                    }
                    if (tiles.Count >= limit) { return tiles; }
                }
            }
            return tiles;
        }

        /// <summary>
        /// Takes the column difference times the row difference of the corner tiles, each widened
        /// by twice the padding, without enumerating tiles.
        /// </summary>
        public static int TileListAreaCount(LocationArea area, int zoom, int padding = 0)
        {
            var tiles = new List<WebTile>();
            var tileA = FromPixelToTileXY(FromLatLngToPixel(area.North, area.West, zoom));
            var tileB = FromPixelToTileXY(FromLatLngToPixel(area.South, area.East, zoom));
            return ((tileB.X + padding) - (tileA.X - padding)) * ((tileB.Y + padding) - (tileA.Y - padding));
        }

        /// <summary>
        /// Changes the tile size used by every static conversion and by GetTileWidthMeter for all
        /// later callers.
        /// </summary>
        public static void SetTileSize(int width, int height)
        {
            TileSize = new Size(width, height);
        }

        internal struct Size
        {
            internal int Width;
            internal int Height;
            internal Size(int width, int height)
            {
                Width = width;
                Height = height;
            }
        }

        internal struct PointLatLng
        {
            internal double Lat;
            internal double Lon;
            internal PointLatLng(double lat, double lon)
            {
                Lat = lat;
                Lon = lon;
            }
        }

        public struct Point
        {
            public int X;
            public int Y;
            public Point(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        ///     Creates tile from the specified latitude and longitude.
        /// </summary>
        internal static WebTile FromLatLngToTile(double lat, double lon, int zoom)
        {
            // The returned tile's Z stays 0, and callers set it when needed.
            return FromPixelToTileXY(FromLatLngToPixel(lat, lon, zoom));
        }

        public static void FromXyToLatLon(int x, int y, int zoom, out double lat, out double lon)
        {
            // Gives the tile's NW corner: zoom 1, x 1, y 1 maps to pixel (256,256) and so to
            // latitude 0, longitude 0.
            var ll = FromPixelToLatLng(FromTileXYToPixel(new Point(x, y)), zoom);
            lat = ll.Lat;
            lon = ll.Lon;
        }

        /// <summary>
        ///     Creates the area covered by the specified tile files.
        /// </summary>
        public static LocationArea GetAreaFromFiles(List<string> files)
        {
            //<Level>/<X>/<Y>.jpg

            LocationArea full = new LocationArea();
            LocationArea area = null;
            foreach (var file in files)
            {
                var wt = new WebTile(file);
                if (wt.Valid)
                {
                    area = wt.ToArea();
                    full.Join(area);
                }
            }
            // With no valid file the default LocationArea is returned; otherwise the joined area
            // is expanded by the last valid tile's width and height.
            if (area != null)
            {
                full.ExpandTile(area.Width, area.Height);
            }

            return full;
        }

        public WebTiles()
        {
        }

        /// <summary>
        ///     Converts werldcoordinates (Latitude, Longitude) to pixel coordinates at a specificzoom level.
        /// </summary>
        public static Point FromLatLngToPixel(double lat, double lon, int zoom)
        {
            // Clamping keeps sinLatitude away from ±1, where the log term would be infinite.
            lat = HelperX.ClipD(lat, MinLatitude, MaxLatitude);
            lon = HelperX.ClipD(lon, MinLongitude, MaxLongitude);

            double x = (lon + 180) / 360;
            double sinLatitude = Math.Sin(lat * Math.PI / 180);
            double y = 0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI);

            var map = GetTileMatrixSizePixel(zoom);
            int mapSizeX = map.Width;
            int mapSizeY = map.Height;
            // Adding 0.5 before truncating rounds to the nearest pixel, and clipping keeps the
            // result within 0 to size−1. Latitude 0, longitude 0 at zoom 1 gives 256.5, which is
            // truncated to (256,256).
            return
                new Point
                {
                    X = (int)HelperX.ClipD(x * mapSizeX + 0.5, 0, mapSizeX - 1),
                    Y = (int)HelperX.ClipD(y * mapSizeY + 0.5, 0, mapSizeY - 1)
                };
        }

        /// <summary>
        ///     Converts a pixel from a map with a given zoom level into latitude and longitude
        /// </summary>
        internal static PointLatLng FromPixelToLatLng(int x, int y, int zoom)
        {
            var map = GetTileMatrixSizePixel(zoom);
            PointLatLng latlng;
            double mapSizeX = map.Width;
            double mapSizeY = map.Height;
            // Pixels are clipped to the map, then centred so xx and yy run from −0.5 to 0.5. Pixel
            // (0,0) at zoom 0 gives longitude −180 and latitude about 85.0511.
            double xx = (HelperX.ClipD(x, 0, mapSizeX - 1) / mapSizeX) - 0.5;
            double yy = 0.5 - (HelperX.ClipD(y, 0, mapSizeY - 1) / mapSizeY);
            latlng.Lat = 90 - 360 * Math.Atan(Math.Exp(-yy * 2 * Math.PI)) / Math.PI;
            latlng.Lon = 360 * (xx);
            return latlng;
        }

        internal static Point FromLatLngToPixel(PointLatLng p, int zoom)
        {
            return FromLatLngToPixel(p.Lat, p.Lon, zoom);
        }

        internal static PointLatLng FromPixelToLatLng(Point p, int zoom)
        {
            return FromPixelToLatLng(p.X, p.Y, zoom);
        }

        /// <summary>
        ///     Converts pixel coordinates into tile coordinates.
        /// </summary>
        internal static WebTile FromPixelToTileXY(Point p)
        {
            // Integer division picks the containing tile: with 256-pixel tiles, pixel 300 lies in
            // tile 1.
            return new WebTile(0, p.X / TileSize.Width, p.Y / TileSize.Height);
        }

        internal static Point FromTileXYToPixel(Point p)
        {
            return new Point(p.X * TileSize.Width, p.Y * TileSize.Height);
        }

        internal static Size GetTileMatrixMinXY(int zoom)
        {
            return new Size(0, 0); // top-left corner of the map with tile numbers (0, 0)
        }

        internal static Size GetTileMatrixMaxXY(int zoom)
        {
            int size = 1 << zoom;
            return new Size(size - 1, size - 1); // bottom-right corner of the map with tile numbers (2^(zoomlevel) -1 , 2^(zoomlevel) -1)
        }

        internal static Size GetTileMatrixSizeXY(int zoom)
        {
            Size boundsMin = GetTileMatrixMinXY(zoom);
            Size boundsMax = GetTileMatrixMaxXY(zoom);
            return new Size(boundsMax.Width - boundsMin.Width + 1, boundsMax.Height - boundsMin.Height + 1);
        }

        /// <summary>
        /// 4^zoom tiles; the int product overflows from zoom 16 on.
        /// </summary>
        internal static int GetTileMatrixItemCount(int zoom)
        {
            Size size = GetTileMatrixSizeXY(zoom);
            return size.Width * size.Height;
        }

        internal static Size GetTileMatrixSizePixel(int zoom)
        {
            Size size = GetTileMatrixSizeXY(zoom);
            return
                new Size(size.Width * TileSize.Width,
                    size.Height * TileSize.Height);
        }

        /// <summary>
        /// Same corner-difference count as TileListAreaCount, with the corners given as PointLatLng
        /// values.
        /// </summary>
        internal static int GetAreaTileListCount(PointLatLng topleft, PointLatLng bottomright, int zoom, int padding = 0)
        {
            var tileA = FromPixelToTileXY(FromLatLngToPixel(topleft, zoom));
            var tileB = FromPixelToTileXY(FromLatLngToPixel(bottomright, zoom));
            return ((tileB.X + padding) - (tileA.X - padding)) * ((tileB.Y + padding) - (tileA.Y - padding));
        }
    }
}
