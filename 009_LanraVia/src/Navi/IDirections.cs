/*
 * Simulated-location callback, the two simulator modes, and a contract that is fed new locations.
 */
using LanraVia.Geo;

namespace LanraVia.Navi
{
    public delegate void SimulatedLocationDelegate(Coordinate location);

    public enum SimulatorMode { FollowRoute, CourseSpeed }

    public interface IDirections
    {
        void NewLocation(Coordinate newlocation);
    }
}
