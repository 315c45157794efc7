/*
 * Internal struct holding a single constant, the name CustomData, and no instance state.
 */
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream.Server
{
    [Unobfuscated]
    internal struct CustomDataOverlayAssembly
    {
        public const string Name = "CustomData";
    }
}
