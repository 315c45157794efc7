/*
 * Classifies an intersection by manoeuvre shape, covering splits, roundabouts, ramps, ferries,
 * U-turns, departures and end points.
 */
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Routing
{
  [Zennetia.SyraLor.Internal.Unobfuscated]
  enum IntersectionType
  {
    /// <summary>
    /// Only int_None is fixed at 0. Every later value follows from declaration order.
    /// </summary>
    int_None=0, int_T, int_YSplit,  int_YJoin,  int_4Way,  int_Complex,  int_SkipBypass,
    int_RoundAboutEntry,  int_RoundAboutInside,  int_RoundAboutExit,
    int_RampExit,
    int_RampEntry,
    int_IntersectionEntry, int_IntersectionExit,
    int_ChangeFerry, int_UTurn, int_InsideIntersection,
    int_Split, int_Continue, int_EmbarkFerry, int_DisembarkFerry, int_Departure, int_EndPoint
  };
}
