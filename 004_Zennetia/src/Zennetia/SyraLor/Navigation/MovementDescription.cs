/*
 * Lists navigation movement kinds with explicit values 0 to 19 in alphabetical order, ending with
 * Unknown; because each number is fixed, a new member needs its own value rather than a
 * renumbering.
 */
namespace Zennetia.SyraLor.Navigation
{
    public enum MovementDescription
    {
        Arrival = 0,
        BearLeft = 1,
        BearRight = 2,
        ChangeFreeway = 3,
        ChangeLaneLeft = 4,
        ChangeLaneRight = 5,
        Departure = 6,
        EnterFreeway = 7,
        ExitFreeway = 8,
        RoundAboutLeft = 9,
        RoundAboutRight = 10,
        RoundAboutStraight = 11,
        RoundAboutUTurn = 12,
        SharpLeft = 13,
        SharpRight = 14,
        Straight = 15,
        TurnLeft = 16,
        TurnRight = 17,
        UTurn = 18,
        Unknown = 19,
    }
}
