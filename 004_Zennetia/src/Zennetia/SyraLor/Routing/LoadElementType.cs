/*
 * Serializable pair of a load category and its weight. The weight is unsigned, so it is never
 * negative.
 */
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.Routing
{
  [Zennetia.SyraLor.Internal.JSONSerializable]
  public unsafe struct LoadElementType
  {
    [Zennetia.SyraLor.Internal.Serialize]
    public LoadType LoadType;
    [Zennetia.SyraLor.Internal.Serialize]
    public uint LoadWeight;
  } // LoadElementType
}
