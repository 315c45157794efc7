/*
 * A serializable pair of a constraint block kind and the integer value that goes with it.
 */
using Zennetia.SyraLor.Serialization;
namespace Zennetia.SyraLor.Routing
{
  [Zennetia.SyraLor.Internal.JSONSerializable]
  public unsafe struct ConditionBlock
  {
    [Zennetia.SyraLor.Internal.Serialize]
    public ConstraintBlockType blockType;
    [Zennetia.SyraLor.Internal.Serialize]
    public int blockValue;
  }
}
