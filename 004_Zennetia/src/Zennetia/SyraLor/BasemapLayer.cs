/*
 * Maps a flat layer index to a basemap layer: index 0 is the default, non-auxiliary layer, and any
 * other index n is auxiliary layer n - 1.
 */
using System;

namespace Zennetia.SyraLor
{
    public struct BasemapLayer
    {
        internal static BasemapLayer FromIndex(int index)
        {
            if (index == 0)
            {
                return default(BasemapLayer);
            }
            // The BasemapLayer's auxiliary index is off by 1, so BasemapLayer::Layer 0 is the BasemapLayer's auxiliary index 1
            return new BasemapLayer() { IsAuxiliaryLayer = true, AuxiliaryLayer = index - 1 };
        }

        public int Index
        {
            get
            {
                if (IsAuxiliaryLayer)
                {
                    // Inverse of FromIndex: auxiliary layer 2 gives index 3, which FromIndex(3)
                    // turns back into auxiliary layer 2.
                    return AuxiliaryLayer + 1;
                }
                return 0;
            }
        }
        
        public bool IsAuxiliaryLayer;
        public int AuxiliaryLayer;
    }
}
