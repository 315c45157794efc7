/*
 * Tile request for a single WMS underlay layer rendered as a local map in a given style. The
 * supertile is fetched for that one layer with its own expiry. When a fallback image is needed, it
 * is drawn by a standard map tile request built from the same page, parameters, style and
 * repository.
 */
using System;
using System.Drawing;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.GeoStream.Server;

namespace Support
{
    internal class WmsStyledTileRequest : WmsTileRequestBase
    {
        internal WmsStyledTileRequest(ITile tile, TileParams tileParams, ILogger logger, string layersString, MapStyle style)
            : base(tile, tileParams, logger, layersString, style)
        {
            // Only resolved layers are counted, so unresolvable names in the string do not trigger
            // this 400 error.
            if (LayerEntries.Count > 1)
            {
                throw new TileRequestException(400, "Only one underlay layer can be specified per request");
            }
            
            // The base path combines style id, dataset hash and the layer name.
            _basePath = String.Format("{0}/{1}/WMSUnderlay/{2}", _style.Id, DatasetHash, LayerEntries[0].Layer.Name);
        }

        protected override MapType MapType
        {
            get
            {
                return MapType.LocalMap;
            }
        }

        protected override SuperTile GetSuperTile()
        {
            var item = LayerEntries[0];
            return FetchSuperTile(item.Layer.Name, item.Renderer, RequestKey, item.Layer.ExpiryMinutes);
        }

        internal override Func<Image> FallbackImageFactory
        {
            get
            {
                return delegate { return new GBMapTileRequest(Page, Parameters, Logger, _style) { Repository = Repository }.GenerateTileImage(); };
            }
        }
    }
}
