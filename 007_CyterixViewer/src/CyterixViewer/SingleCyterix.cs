using System;
using LanraVia.Cyterix;
using LanraVia.Db;
using OsmSharp.UI.Map.Layers;

namespace CyterixViewer
{
    /// <summary>
    /// One .cyterix map inside the shared LayerMultiCyterix: the opened vector map, its map item and
    /// settings, the layer it was added with and its render theme.
    /// </summary>
    public class SingleCyterix : IDisposable
    {
        public VectorMap _vecMap;
        public MapItem _map;
        public VecmapSettings _vmapsettings;
        public Layer _layer;
        public RenderThemeEx _renderTheme;

        /// <summary>
        /// A hidden map is left out when the scene is built.
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// Hidden as of the last scene build, so a change forces a rebuild.
        /// </summary>
        public bool HiddenPrevious { get; set; }

        public void Dispose()
        {
            // The vector map owns the database connection.
            if (_vecMap != null)
            {
                _vecMap.Dispose();
                _vecMap = null;
            }
        }
    }
}
