/*
 * Road-crossing policy, running from Allowed at 0 through Discouraged to Forbidden at 2.
 */
namespace Zennetia.SyraLor.Routing
{
  public enum RoadCrossingBehavior
  {
    Allowed,
    Discouraged,
    Forbidden
  }
}
