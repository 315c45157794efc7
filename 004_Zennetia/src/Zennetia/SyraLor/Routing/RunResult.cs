/*
 * Outcome codes of a routing run, from NoRoutesFound at 0 to NoRoutesPossible at 4. Declaration
 * order sets each value.
 */
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Routing
{
  [Zennetia.SyraLor.Internal.Unobfuscated]
  [Zennetia.SyraLor.Internal.MakeNativeEnum("runresult.h", null, "")]
  enum RunResult
  {
    NoRoutesFound,
    FoundRoute,
    ReachedMaxCost,
    RunAborted,
    NoRoutesPossible
  };
}
