/*
 * Quick or full route reset, tagged for a native enum. NumResetTypes, which is 2, counts the
 * members before it.
 */
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Routing
{
  [Zennetia.SyraLor.Internal.Unobfuscated]
  [Zennetia.SyraLor.Internal.MakeNativeEnum("reset_type.h", "RouteResetType", "RouteResetType")]
  enum RouteResetType
  {
    Quick,
    Full,
    NumResetTypes
  }
}
