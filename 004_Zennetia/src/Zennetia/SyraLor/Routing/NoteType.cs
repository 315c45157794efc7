/*
 * Kinds of note placed along directions. Members after NameChange continue implicitly, so
 * FreewayEnds is 4.
 */
namespace Zennetia.SyraLor.Routing
{
  public enum NoteType
  {
    StateChange = 0,
    TollwayBegins = 1,
    TollwayEnds = 2,
    NameChange = 3,
    FreewayEnds,
    WayPointApproaching,
    WayPointPassed,
    DrivingBreak,
  }
}
