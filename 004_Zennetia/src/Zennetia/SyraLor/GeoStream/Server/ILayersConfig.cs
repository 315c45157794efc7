using System.Collections.Generic;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// A list of map styles currently in use
    /// </summary>
    public interface ILayersConfig
    {
        /// <summary>
        /// Used to define legacy map layer sources
        /// </summary>
        List<LegacyLayer> LegacyLayers { get; }

        /// <summary>
        /// WMS-backed layers, kept apart from the legacy layers.
        /// </summary>
        List<WmsLayer> WmsLayers { get; }

        /// <summary>
        /// Layers drawn by a renderer.
        /// </summary>
        List<RendererLayer> RendererLayers { get; }
    }

}
