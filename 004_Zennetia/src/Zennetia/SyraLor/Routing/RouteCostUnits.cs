/*
 * Units a route cost can be expressed in, valued from Seconds at 0 to Custom at 6.
 */
namespace Zennetia.SyraLor.Routing
{
  public enum RouteCostUnits { Seconds, Meters, Kilometers, Yards, Miles, Currency, Custom };
}
