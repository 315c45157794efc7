/*
 * Builds WMS overlay super tiles for one or more comma-separated layer names. The constructor sets
 * the base path from "WMSOverlay" and the layer names joined by underscores, so "roads,rivers"
 * becomes "WMSOverlay/roads_rivers". GetSuperTile fetches a single layer directly under
 * RequestKey. For several layers, it takes each layer's super tile from the shared cache or
 * fetches it, logs and skips layers that fail, and merges the rest under an image key built from
 * RequestKey and an expiry folded through MinNonZero.
 */
namespace Support {
    using System;
    using System.Collections.Generic;
    
    internal class WmsTileRequest : WmsTileBase {
        
        /// <summary>
        /// The tile type.
        /// </summary>
        private const string TileType = "WMSOverlay";
        
        internal WmsTileRequest(Zennetia.SyraLor.GeoStream.Server.ITile tile, Zennetia.SyraLor.GeoStream.TileParams tileParams, Zennetia.SyraLor.Diagnostics.ILogger logger, string layers) : 
                base(tile, tileParams, logger, layers, null) {
            // Names are split on ',' without trimming, so "a, b" gives the path segment "a_ b".
            string[] layerNames = layers.Split(',');
            _basePath = string.Format("{0}/{1}", TileType, string.Join("_", layerNames));
        }
        
        protected override Zennetia.SyraLor.GeoStream.Server.MapType MapType {
            get {
                return Zennetia.SyraLor.GeoStream.Server.MapType.MapOverlay;
            }
        }
        
        protected override Zennetia.SyraLor.GeoStream.Server.SuperTile GetSuperTile() {
            WmsTileBase.LayerRequest layer;
            if (RequestedLayers.Count == 1) {
                // Just one layer, fetch the super tile directly.
                layer = RequestedLayers[0];
                // With one layer, RequestKey is used as the key and the shared cache is not
                // checked here.
                return this.FetchSuperTile(layer.Layer.Name, layer.Renderer, this.RequestKey, layer.Layer.ExpiryMinutes);
            }
            System.Collections.Generic.List<Zennetia.SyraLor.GeoStream.Server.SuperTile> superTiles = new System.Collections.Generic.List<Zennetia.SyraLor.GeoStream.Server.SuperTile>();
            // Starts at zero and is folded with each layer's expiry, including layers whose fetch
            // later fails.
            int expiryMinutes = 0;
            System.Exception exception = null;
            foreach (WmsTileBase.LayerRequest layer2 in RequestedLayers) {
                // Merge a single WMS layer with the specified WMS key to form the cache key.
                int layerExpiryMinutes = layer2.Layer.ExpiryMinutes;
                expiryMinutes = this.MinNonZero(layerExpiryMinutes, expiryMinutes);
                string key = base.GetKey(string.Format("{0}/{1}", TileType, layer2.Layer.Name));
                try {
                    Zennetia.SyraLor.GeoStream.Server.SuperTile superTile;
                    // The cache key is built per layer from "WMSOverlay/<layer name>" through
                    // GetKey, not from RequestKey.
                    if (!Zennetia.SyraLor.GeoStream.Server.Tile.superTileCache.TryGetSuperTile(key, out superTile)) {
                        superTile = this.FetchSuperTile(layer2.Layer.Name, layer2.Renderer, key, layerExpiryMinutes);
                    }
                    superTiles.Add(superTile);
                } catch (Zennetia.SyraLor.GeoStream.Server.WmsFetchException e) {
                    Exception cause = (e.InnerException ?? e);
                    // The first failure's cause is kept, unless the kept cause is a
                    // WmsDataUnavailableException; then a later cause replaces it. For example, if
                    // layer A is unavailable and layer B fails otherwise, B's cause is kept.
                    if (exception == null || exception is Zennetia.SyraLor.GeoStream.Server.WmsDataUnavailableException) {
                        exception = cause;
                    }
                    Logger.LogException(e, string.Format("Error fetching imagery for layer {0}", layer2.Layer.Name), new object[0]);
                }
            }
            // If RequestedLayers is empty, the loop never runs and this throws with a null inner
            // exception.
            if (superTiles.Count == 0) {
                throw new Zennetia.SyraLor.GeoStream.Server.WmsFetchException("Could not retrieve imagery for any requested layers", exception);
            }
            // A single surviving layer is returned as-is, with no merge step.
            if (superTiles.Count == 1) {
                return superTiles[0];
            }
            string imageKey = this.GetImageKey(this.RequestKey, expiryMinutes);
            return this.GetSuperTile(imageKey, superTiles.ToArray());
        }
    }
}
