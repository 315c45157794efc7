/*
 * Traffic direction on a link: NotSpecified (0), FromRef (1) or ToRef (2), tagged for a native
 * enum with a name prefix.
 */
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Traffic
{
  [Zennetia.SyraLor.Internal.MakeNativeEnum("../syralor_shared/Source/Gen/TrafficDirectionType.h", "TrafficDirectionType", "TrafficDirection_")]
  public enum TrafficDirectionType
  {
    NotSpecified=0, FromRef, ToRef
  }
}
