/*
 * Kinds of intersection node, held in IntersectionUnmanaged.type and valued 0 to 3.
 */
namespace Zennetia.SyraLor.Routing
{
  [Zennetia.SyraLor.Internal.Unobfuscated]
  enum IntersectionClass
  {
    Intersection,
    VirtualIntersection,
    StopIntersection,
    OverlayIntersection
  }
}
