/*
 * Builds the three kinds of map tile request, each subclassing TileRequest. Each constructor fills
 * the inherited _basePath, which decides where the tile is cached. Each GetSuperTile override
 * calls the base GetSuperTile with its own request parameters, renderer and cache settings.
 * ImageUnderlayTileRequest extends GBMapTileRequest: it keeps that class's parameters and path but
 * adds an underlay renderer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.GeoStream.Server;

namespace Support
{
    // Renders a map and provides the map in the Response.
    internal class GeoStreamRendererTileRequest : TileRequest
    {
        private const string RendererPartitionTypeFragment = "GSRenderers";

        private GeoStreamRenderer _renderer;

        internal GeoStreamRendererTileRequest
            (ITile tile, GeoStreamRenderer renderer, 
             TileParams tileParams, ILogger logger)
            : base(tile, tileParams, logger, MapStyle.TransparentStyle)
        {
            _renderer = renderer;

            // Joins the request path's file name with the renderer's CacheId, so a request for
            // /t/12.png with CacheId 7 gives "12_7".
            var uniqueFileName = string.Format ("{0}_{1}", Filename, _renderer.CacheId);

            // A data-dependent renderer's tiles are split by style content hash and dataset hash;
            // otherwise the path holds only the renderer fragment and file name, so every style
            // and dataset shares it.
            _basePath = _renderer.DataDependentCache ? 
                string.Format ("{0}/{1}/{2}/{3}", _style.ContentHash, DatasetHash, RendererPartitionTypeFragment, uniqueFileName) : 
                string.Format ("{0}/{1}", RendererPartitionTypeFragment, uniqueFileName);

            ResponseMaxAge = _renderer.ExpiresAfter;
        }

        public override TileRequestType TileRequestType { get { return TileRequestType.GSRenderer; } }

        public override string WorkerPoolId { get { return TileRequestType.GSRenderer.ToString(); } }

        protected override MapType MapType { get { return MapType.LocalMap; } }

        private string Filename
        {
            get
            {
                return Path.GetFileNameWithoutExtension (Page.Request.Url.AbsolutePath);
            }
        }

        protected override SuperTile GetSuperTile()
        {
            // TimeSpan.MaxValue is mapped to DateTime.MaxValue because adding it to DateTime.Now
            // would overflow and throw.
            var expiryTime = _renderer.ExpiresAfter == TimeSpan.MaxValue
                ? DateTime.MaxValue : DateTime.Now + _renderer.ExpiresAfter;

            var renderingArguments = string.Empty; // No custom rendering arguments.
            var renderer = _renderer;

            var superTile = base.GetSuperTile (null, renderingArguments, renderer, 
                new TileCacheSettings { Key = RequestKey, Expiry = expiryTime, TileRequestType = TileRequestType.GSRenderer});

            // Make sure that if the bounds of the renderer are specified that they intersect to tile request
            if (IntersectsRendererBounds (superTile.Map))
                return superTile;

            Logger.Info ("Tile {0},{1} at zoom {2} was outside the bounds of the renderer", Parameters.X, Parameters.Y, Parameters.Zoom);

            return null;
        }

        private bool IntersectsRendererBounds (IMap map)
        {
            // A renderer with no bounds is treated as covering every tile.
            if (_renderer.Bounds == null)
                return true;

            // Converts the full pixel rectangle of the map, from the origin to its width and
            // height, into geographic bounds.
            var mapBounds = map.XYtoBoundingBox (0, 0, map.Size.Width, map.Size.Height);
            return _renderer.Bounds.Intersects (mapBounds);
        }
    }

    // Renders a GBMap tile into the response
    internal class GBMapTileRequest : TileRequest
    {
        protected Dictionary<string, float> RequestParameters;

        internal GBMapTileRequest(ITile tile, TileParams tileParams, 
            ILogger logger, MapStyle style)
            : base(tile, tileParams, logger, style)
        {
            // The parameters are read once here, so the cache path and later rendering use the
            // same values.
            RequestParameters = GetRequestParameters ();
            _basePath = string.Format ("{0}/{1}{2}/GBMapTiles", _style.Id, DatasetHash, GetParameterString (RequestParameters));
        }

        public override TileRequestType TileRequestType { get { return TileRequestType.GBMap; } }

        public override string WorkerPoolId { get { return TileRequestType.GBMap.ToString(); } }

        protected override MapType MapType { get { return MapType.LocalMap; } }

        protected override SuperTile GetSuperTile()
        {
            var renderingArguments = string.Empty;  // No custom rendering arguments.

            // Unlike the renderer request, this passes no renderer and sets no Expiry in the cache
            // settings.
            return GetSuperTile (RequestParameters, renderingArguments, null, 
                new TileCacheSettings {Key = RequestKey, TileRequestType = TileRequestType.GBMap});
        }
    }

    // Renders a map and provides the map including an image underlay in the Response.
    internal class ImageUnderlayTileRequest : GBMapTileRequest
    {
        private ImageUnderlayRules _renderer;

        internal ImageUnderlayTileRequest
            (ITile tile, TileParams tileParams, ILogger logger, 
             MapStyle style, string underlayUrl)
            : base(tile, tileParams, logger, 
                   style)
        {
            // The underlay rules act as the renderer and are built from the tile parameters and
            // the underlay URL.
            _renderer = new ImageUnderlayRules (new SuperTileParams (tileParams), underlayUrl);
        }

        protected override SuperTile GetSuperTile()
        {
            // _basePath comes unchanged from the GBMapTileRequest constructor, and these cache
            // settings carry only the key.
            return base.GetSuperTile (RequestParameters, string.Empty, _renderer, 
                new TileCacheSettings { Key = RequestKey});
        }

        public override TileRequestType TileRequestType { get { return TileRequestType.ImageUnderlay; } }

        /// <summary>
        /// Work is queued on the GBMap worker pool, while TileRequestType still reports
        /// ImageUnderlay.
        /// </summary>
        public override string WorkerPoolId { get { return TileRequestType.GBMap.ToString(); } }
    }
}
