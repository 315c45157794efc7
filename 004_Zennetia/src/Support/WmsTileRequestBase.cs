/*
 * Shared base for WMS tile requests. The constructor resolves a comma-separated layer string
 * against the tile's WMS layers. It drops retina output when no layer enables it and builds one
 * renderer per layer. It then sets the response max age from the smallest non-zero layer expiry.
 * Subclasses supply the map type and fetch supertiles through FetchSuperTile, which attaches cache
 * settings and logs fetch failures.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.GeoStream.Server;

namespace Support
{
    internal abstract class WmsTileRequestBase : TileRequest
    {
        protected const int NoMaxAge = 0;

        protected class LayerEntry
        {
            public WmsLayer Layer;
            public TileRenderer Renderer;
        }
        
        /// <summary>
        /// One entry per resolved layer, in the order the names appear in the layer string.
        /// </summary>
        protected List<LayerEntry> LayerEntries;

        private List<WmsLayer> ParseLayer(string layersString)
        {
            List<WmsLayer> wmslayers = new List<WmsLayer>();
            
            string[] layerStrings = layersString.Split(',');

            // Unresolved names are logged and skipped; if none resolve, the result is an empty
            // list with a warning, not an exception.
            foreach (string layerString in layerStrings)
            {
                WmsLayer layer;
                if (!Tile.WmsLayers.TryGetValue(layerString, out layer))
                {
                    Logger.Warn("Unable to resolve WMS layer: {0}", layerString);
                    continue;
                }

                wmslayers.Add(layer);
            }

            if (wmslayers.Count == 0)
            {
                Logger.Warn("Unable to resolve any layers supported on this server from requested layer string: {0}", layersString);
            }

            return wmslayers;
        }
        
        internal WmsTileRequestBase(ITile tile, TileParams tileParams, ILogger logger, string layersString, MapStyle style)
            : base(tile, tileParams, logger, style)
        {
            List<WmsLayer> wmsLayers = ParseLayer(layersString);
            
            // if none of the layers are supporting high-res imagery - force low re-res imagery (since our source core
            // data doesn't do anything with retina)
            if (wmsLayers.TrueForAll(delegate(WmsLayer wmsLayer){ return !wmsLayer.EnableRetina; }))
            {
                // TrueForAll is also true for an empty list, so a request with no resolved layers
                // takes this branch as well.
                Parameters = new TileParams(Parameters, true);
            }
            
            // Runs after Parameters may have been replaced, so every renderer's map is built from
            // the updated parameters.
            LayerEntries = ConvertLayersToMap(wmsLayers);
            // With no layers the max age is zero; otherwise it comes from the layers' expiry
            // settings.
            ResponseMaxAge = LayerEntries == null || LayerEntries.Count == 0 ? TimeSpan.Zero : GetResponseMaxAge();
        }
        
        public override TileRequestType TileRequestType
        {
            get { return TileRequestType.Wms; }
        }

        public override string WorkerPoolId
        {
            get { return TileRequestType.Wms.ToString(); }
        }

        /// <summary>
        /// Returns the smaller of two values while treating zero as "unset", so zero comes back
        /// only when both are zero: (0, 15) gives 15, (30, 0) gives 30, (30, 15) gives 15.
        /// </summary>
        protected int MinNonZero(int value1, int value2)
        {
            if (value1 == 0 || (value2 != 0 && value1 >= value2))
            {
                return value2;
            }

            return value1;
        }

        protected TimeSpan GetResponseMaxAge()
        {
            // Calculate the minimum cache time needed
            int minutes = 0;
            foreach (LayerEntry item in LayerEntries)
            {
                int configMinute = item.Layer.ExpiryMinutes;
                // Expiries of 30, 0 and 15 give 30, then MinNonZero(0, 30) = 30, then
                // MinNonZero(15, 30) = 15, so the max age is 15 minutes.
                minutes = MinNonZero(configMinute, minutes);
            }

            // If the user didn't specify any cache-time at all, we max it as an unlimited cache time.
            if (minutes != 0)
            {
                return TimeSpan.FromMinutes(minutes);
            }

            return TimeSpan.FromMinutes(Int32.MaxValue);
        }

        protected TileCacheSettings CreateCacheSettings(string key, int minutes)
        {
            // Zero minutes means the cache entry never expires (DateTime.MaxValue); otherwise the
            // expiry is the local current time plus the minutes.
            return new TileCacheSettings
                   {
                       Key = key,
                       Expiry = (minutes == 0) ? DateTime.MaxValue : DateTime.Now + TimeSpan.FromMinutes(minutes),
                       TileRequestType = TileRequestType.Wms
                   };
        }

        private List<LayerEntry> ConvertLayersToMap(List<WmsLayer> layers)
        {
            return layers
                .ConvertAll(
                    delegate(WmsLayer wmsLayer)
                    {
                        TileParams requestedTileParams = Parameters;

                        // A layer without retina support gets the replaced parameters even when
                        // the request as a whole keeps retina.
                        if (!wmsLayer.EnableRetina)
                        {
                            requestedTileParams = new TileParams(Parameters, true);
                        }
                        
                        // This runs inside the base constructor, so the subclass's MapType
                        // override is called before the subclass constructor body and must not
                        // rely on state set there.
                        Map m = SuperTile.CreateMap(requestedTileParams, MapType);

                        TileRenderer result = new TileRenderer(wmsLayer.Name, m, MapType);
                        
                        return new LayerEntry
                               {
                                   Layer = wmsLayer, 
                                   Renderer = result
                               };
                    });
        }

        protected SuperTile FetchSuperTile(string name, TileRenderer renderer, string key, int minutes)
        {
            try
            {
                return GetSuperTile(null, name, renderer, CreateCacheSettings(key, minutes));
            }
            catch (WmsFetchException ex)
            {
                Logger.LogException(ex, "Imagery fetch error");
                // throw; rethrows the same exception with its original stack trace after logging.
                throw;
            }
        }
    }
}
