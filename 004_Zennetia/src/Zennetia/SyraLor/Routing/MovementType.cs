/*
 * Describes a driving manoeuvre as flag bits, with an ordinal from First to Sixth held in the low
 * three bits.
 */
using System;

namespace Zennetia.SyraLor.Routing
{
  [Flags()]
  public enum MovementType
  {
    None = 0x00000000,
    /// <summary>
    /// First to Sixth are counts, not separate bits. Third is 3, which equals First|Second, so a
    /// flag test for First also matches Third and Fifth. Roundabout|Third gives 0x2003.
    /// </summary>
    First = 0x00000001,
    Second = 0x00000002,
    Third = 0x00000003,
    Fourth = 0x00000004,
    Fifth = 0x00000005,
    Sixth = 0x00000006,
    Left = 0x00000020,
    Right = 0x00000040,
    Merge = 0x00000080,
    DrivingSide = 0x00000100,
    TurnOntoStreet = 0x00000200,
    Turn = 0x00000800,
    UTurn = 0x00001000,
    Roundabout = 0x00002000,
    EmbarkFerry = 0x00004000,
    DisembarkFerry = 0x00008000,
    ChangeFerry = 0x00010000,
    LeaveFreeway = 0x00020000,
    JoinFreeway = 0x00040000,
    ChangeFreeways = 0x00080000,
    Depart = 0x00100000,
    Arrive = 0x00200000,
    Split = 0x00400000,
    SkipBypass = 0x00800000
  }
}
