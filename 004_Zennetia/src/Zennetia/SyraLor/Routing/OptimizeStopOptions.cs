/*
 * Options for stop-order optimisation. UseWindows and UseTimedTraffic sit on separate bits, 1 and
 * 2.
 */
namespace Zennetia.SyraLor.Routing
{
  [Zennetia.SyraLor.Internal.Unobfuscated]
  enum OptimizeStopOptions
  {
    None = 0,
    UseWindows = 1,
    UseTimedTraffic = 2
  }
}
