using System;
using System.Globalization;
using System.Text;
using System.Web;
using Support;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.GeoStream
{
    /// <summary>
    /// Tile parameters. Contains information for the layout of the tiles.
    /// </summary>
    public class TileParams
    {
        internal const string IgnoreCacheKey = "ignorecache";
        internal const string AuxiliaryLayerKey = "auxlayer";
        internal const string TileRequestKey = "t";

        /// <summary>
        /// The geographic x coordinate
        /// </summary>
        public readonly int X;
        /// <summary>
        /// The geographic y coordinate
        /// </summary>
        public readonly int Y;
        /// <summary>
        /// The tile size in pixels
        /// </summary>
        public readonly int TileSize;
        /// <summary>
        /// The number of tiles per super tile in each directions.
        /// e.g. 2 would mean 4 tiles per super tile, 2 horizontally and 2 vertically
        /// </summary>
        public readonly int TilesPerSuperTile;
        /// <summary>
        /// The zoom that the super tile is at
        /// </summary>
        public readonly int Zoom;
        /// <summary>
        /// The display scale.
        /// Anything over 1 won't work with a pure client implementation.
        /// </summary>
        public readonly int DisplayScale = 1;
        /// <summary>
        /// The basemap layer.
        /// Primarily used to render an auxiliary layer
        /// </summary>
        public BasemapLayer BasemapLayer;

        private string _stringValue;
        private string _styleName;
        private MapStyle _style;
        private string _satelliteName;
        private string[] _layers;
        private string[] _dataSets;
        private bool _ignoreCache;

        /// <summary>
        /// The three query keys are read separately. The "t" value must be present, because the
        /// string constructor throws on null or empty input.
        /// </summary>
        internal TileParams(HttpRequest request)
            : this(request[TileRequestKey], request[AuxiliaryLayerKey], ParseIgnoreCache(request[IgnoreCacheKey]))
        { }

        internal TileParams(string tileParams, string auxLayer, string ignoreCache)
            : this(tileParams, auxLayer, ParseIgnoreCache(ignoreCache))
        { }

        /// <summary>
        /// Convert.ToBoolean accepts "true" and "false" in any case, and returns false for null.
        /// Any other text is true only if it is exactly "1".
        /// </summary>
        private static bool ParseIgnoreCache(string param)
        {
            try
            {
                return Convert.ToBoolean(param);
            }
            catch (FormatException)
            {
                return param == "1";
            }
        }

        private TileParams(string tileParams, string auxLayer, bool ignoreCache)
            : this(tileParams)
        {
            // An auxiliary layer value that is not an integer is ignored without an error, and
            // BasemapLayer keeps its default value.
            if (!string.IsNullOrEmpty(auxLayer))
            {
                int intValue;

                bool result = ParseHelpers.TryParseInt(auxLayer, out intValue);
                if (result)
                {
                    BasemapLayer = new BasemapLayer
                    {
                        IsAuxiliaryLayer = true,
                        AuxiliaryLayer = intValue
                    };
                }
            }

            IgnoreCache = ignoreCache;
        }

        /// <summary>
        /// Create a new optimized tileparams instance
        /// </summary>
        /// <param name="originalTileParams">A TileParams instance to copy from</param>
        /// <param name="forceScaling">
        /// if true a new instance is constructed scaled as if the display scale was used.
        /// e.g. a tile 256x256 would become a tile 512x512 with DisplayScale = 2
        /// if false a new instance is constructed with fields set exactly as in the original, except DisplayScale
        /// </param>
        internal TileParams(TileParams originalTileParams, bool forceScaling)
            : this(
                originalTileParams._stringValue,
                originalTileParams.BasemapLayer.IsAuxiliaryLayer
                    ? originalTileParams.BasemapLayer.AuxiliaryLayer.ToString()
                    : string.Empty,
                originalTileParams.IgnoreCache)
        {
            // Multiplying by DisplayScale applies the scale, so the copy asks for the scaled tile
            // at scale 1. Example: a 256 tile at scale 2 becomes a 512 tile at scale 1.
            if (forceScaling && DisplayScale != 1)
            {
                TileSize *= DisplayScale;
                DisplayScale = 1;
            }
        }

        /// <summary>
        /// Parses a tile params string generated from ToString()
        /// </summary>
        /// <exception cref="ArgumentException">Thrown when the string is unusable</exception>
        /// <exception cref="UnexpectedArgumentException">Thrown when the string contains illegal values</exception>
        public TileParams(string t)
        {
            if (string.IsNullOrEmpty(t))
            {
                throw new ArgumentException("Tile params request string cannot be null or empty");
            }

            // The raw request string is kept, so ToString returns exactly what was parsed and
            // never rebuilds it.
            _stringValue = t;

            string[] values = _stringValue.Split(',');

            // A string with fewer than five comma-separated fields fails here with an index
            // exception, not with the documented exceptions. A non-numeric field throws
            // FormatException.
            X = int.Parse(values[0]);
            Y = int.Parse(values[1]);

            TileSize = int.Parse(values[2]);
            // TileSize must be one of the configured base tile sizes. DisplayScale is checked
            // against its own list further down.
            if (!Array.Exists(GeoStreamSettings.AllowedBaseTileSizes, delegate(int obj) { return obj == TileSize; }))
            {
                throw new UnexpectedArgumentException("Invalid value for the TileSize");
            }

            TilesPerSuperTile = int.Parse(values[3]);

            Zoom = int.Parse(values[4]);
            // The zoom is used as a multiplier for the tile count, so zero or a negative value
            // would give a zero or negative width. The lowest zoom accepted is 1.
            if (Zoom < 1)
            {
                throw new UnexpectedArgumentException("You must have a zoom of more than 1");
            }
            if (TilesPerSuperTile < 1)
            {
                throw new UnexpectedArgumentException("You must have a positive number of tiles per supertile");
            }
            // This check accepts 2, 4, 6 and so on, which keeps the half-width shift above a whole
            // number of tiles.
            if (TilesPerSuperTile % 2 == 1)
            {
                throw new UnexpectedArgumentException("You must have an even number of tiles per supertile");
            }

            // Worked in long so TilesPerSuperTile * Zoom cannot overflow before the modulo.
            // Example: 4 tiles per super tile at zoom 3 gives 12 tiles across.
            long tilesAcross = (long)TilesPerSuperTile * Zoom;

            // The incoming X is centred on zero and is shifted by half the world width to become a
            // zero-based column. Example: with 12 tiles across, X = -6 becomes 0 and X = 5 becomes
            // 11.
            long x = X + tilesAcross / 2;
            // Y gets the same half-width shift, but it is not wrapped, so a row outside
            // 0..Zoom*TilesPerSuperTile-1 stays out of range and is reported by AreOutOfBounds.
            // This multiplication is done in int, unlike the one for X.
            Y += TilesPerSuperTile * Zoom / 2;

            //Bring the x coord back within bounds
            x %= tilesAcross;
            // C# % keeps the sign of the dividend, so a negative remainder is moved back into
            // 0..tilesAcross-1. Example: -1 % 12 = -1, which becomes 11.
            if (x < 0)
            {
                x += tilesAcross;
            }
            X = (int)x;

            // A sixth field is optional. Without it, DisplayScale stays at 1, its field
            // initializer value.
            if (values.Length >= 6)
            {
                try
                {
                    DisplayScale = int.Parse(values[5]);
                }
                catch
                {
                    throw new UnexpectedArgumentException("DisplayScale must be an integer");
                }
            }

            // This check runs even when no scale field was given, so the allowed scales must
            // include 1 or every five-field string is rejected.
            if (!Array.Exists(GeoStreamSettings.AllowedScales, delegate(int obj) { return obj == DisplayScale; }))
            {
                throw new UnexpectedArgumentException("Invalid value for the DisplayScale");
            }
        }


        internal TileParams(
            int x,
            int y,
            int tileSize,
            int tilesPerSuperTile,
            int zoom,
            BasemapLayer basemapLayer,
            MapStyle style,
            string styleName,
            string[] dataSets,
            string satelliteName,
            string[] satelliteNames,
            bool ignoreCache)
        {
            X = x;
            Y = y;
            TilesPerSuperTile = tilesPerSuperTile;
            TileSize = tileSize;
            Zoom = zoom;
            BasemapLayer = basemapLayer;
            Style = style;
            StyleName = styleName;
            // A null satellite name is stored as empty, so ToString can test it with IsNullOrEmpty
            // and leave out the satellite parameter.
            SatelliteName = satelliteName ?? string.Empty;
            DataSets = dataSets;
            Layers = satelliteNames;
            IgnoreCache = ignoreCache;
        }

        public bool AreOutOfBounds
        {
            get
            {
                // Only Y is checked, because X has already been wrapped around the world width by
                // the parser.
                return Y < 0 || Y >= Zoom*TilesPerSuperTile;
            }
        }

        internal string StyleName
        {
            get
            {
                return _styleName;
            }
            private set
            {
                _styleName = value;
            }
        }

        internal MapStyle Style
        {
            get
            {
                return _style;
            }
            private set
            {
                _style = value;
            }
        }

        internal string SatelliteName
        {
            get
            {
                return _satelliteName;
            }
            private set
            {
                _satelliteName = value;
            }
        }

        internal string[] Layers
        {
            get
            {
                return _layers;
            }
            private set
            {
                _layers = value;
            }
        }

        internal string[] DataSets
        {
            get
            {
                return _dataSets;
            }
            private set
            {
                _dataSets = value;
            }
        }

        internal bool IgnoreCache
        {
            get
            {
                return _ignoreCache;
            }
            private set
            {
                _ignoreCache = value;
            }
        }

        /// <summary>
        /// Converts the params back into a easily parseable string.
        /// </summary>
        public override string ToString()
        {
            // The built string is cached in _stringValue. Later changes to BasemapLayer, which is
            // a public field, will not show up in it.
            if (string.IsNullOrEmpty(_stringValue))
            {
                // The result starts with "t=". The parsing constructor expects the value without
                // that key, so this output must be split into query parameters before it can be
                // parsed again.
                StringBuilder tileParams = new StringBuilder(string.Format("{6}={0},{1},{2},{3},{4},{5}", X, Y, TileSize, TilesPerSuperTile, Zoom, DisplayScale, TileRequestKey));

                if (DataSets != null && DataSets.Length > 0)
                {
                    bool first = true;
                    foreach (string dataSet in DataSets)
                    {
                        if (first)
                        {
                            tileParams.Append("&data=");
                        }
                        else
                        {
                            tileParams.Append(",");
                        }
                        tileParams.Append(dataSet);

                        first = false;
                    }
                }

                if (!string.IsNullOrEmpty(SatelliteName))
                {
                    tileParams.AppendFormat(CultureInfo.InvariantCulture,
                        "&" + "satellite" + "={0}",
                        Uri.EscapeUriString(SatelliteName));
                }

                if (Layers != null && Layers.Length > 0)
                {
                    tileParams.AppendFormat(CultureInfo.InvariantCulture,
                        "&" + "layer" + "={0}",
                        string.Join(",", ArrayUtils.ConvertAll<string, string>(Layers, Uri.EscapeUriString)));
                }

                if (Style != null)
                {
                    // The style hash is written only when it differs from the default style. A
                    // reader given no "s" parameter is therefore expected to fall back to the
                    // default.
                    if (Style.ContentHash != MapStyle.DefaultStyle.ContentHash)
                    {
                        tileParams.Append(string.Format("&s={0}", Style.ContentHash));
                    }
                    foreach (string param in Style.ParameterNames)
                    {
                        float paramValue = Style.GetParameterValue(param);
                        // A parameter value of -1 is treated as unset and is left out of the
                        // string.
                        if (paramValue != -1)
                        {
                            tileParams.Append(string.Format("&param_{0}={1}", param, Style.GetParameterValue(param)));
                        }
                    }
                }
                else if (StyleName != null)
                {
                    tileParams.Append(string.Format("&s={0}", StyleName));
                }

                if (BasemapLayer.IsAuxiliaryLayer)
                {
                    tileParams.Append(string.Format("&{0}={1}", AuxiliaryLayerKey, BasemapLayer.AuxiliaryLayer));
                }

                if (IgnoreCache)
                {
                    tileParams.Append(string.Format("&{0}=true", IgnoreCacheKey));
                }

                _stringValue = tileParams.ToString();
            }

            return _stringValue;
        }

        internal int WorldSize
        {
            get
            {
                // World width in pixels. Example: 256 px tiles, 4 per super tile, zoom 3 gives
                // 3072.
                return TileSize*TilesPerSuperTile*Zoom;
            }
        }

        /// <summary>
        /// Gets the bounding box of the super tile in projected coordinates
        /// </summary>
        internal BoundingBox TileBounds
        {
            get
            {
                // The whole grid, Zoom*TilesPerSuperTile tiles per side, is passed as the tile
                // count, so the map spans the full world and not just one super tile.
                return ComputeBounds(X, Y, TileSize, Zoom*TilesPerSuperTile);
            }
        }

        /// <summary>
        /// Transforms a supertiles params into a bounding box.
        /// </summary>
        /// <param name="x">The tile x that the supertile is centered at</param>
        /// <param name="y">The tile y that the supertile is centered at</param>
        /// <param name="tileSize">The tile size in pixels</param>
        /// <param name="tilesPerSuperTile">The number of tiles per super tile in each direction.
        /// 2 would mean 4 tiles per super tile, 2x2, where 3 would be 9 and 3x3
        /// </param>
        internal static BoundingBox ComputeBounds(int x, int y, int tileSize, int tilesPerSuperTile)
        {
            int worldWidth = tileSize*tilesPerSuperTile;
            Map map = new Map(new LatLon(0,0), worldWidth, worldWidth, 18000);
            map.Projected = false;

            // Pixel y grows upward on this map, so the top-left corner uses the tile's upper edge,
            // y*tileSize + tileSize. Example: tile (1,2) at 256 px spans x from 256 to 512 and y
            // from 512 to 768.
            LatLon tileTopLeft = map.XYtoLatLon(x*tileSize, y*tileSize + tileSize);
            LatLon tileBottomRight = map.XYtoLatLon(x*tileSize + tileSize, y*tileSize);

            return new BoundingBox
            {
                P1 = tileTopLeft,
                P2 = tileBottomRight,
            };
        }
    }
}
