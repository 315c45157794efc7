/*
 * Integer-backed enums for routing options, states, error codes, turn kinds, avoidances and
 * phases. Only RouteFlags and FeatureFlags carry [Flags]; OptionFlags uses power-of-two values
 * without that attribute.
 */
using System;

namespace Support
{
    internal enum RouteOption : int
    {
        Default = 0,
        Fastest = 1,
        Shortest = 2,
        Economic = 3,
        Scenic = 4,
        Avoid = 5,
        Preferred = 6,
        Balanced = 7,
        Custom = 8,
        Legacy = 9,
        Experimental = 10,
    }

    internal enum ToggleState2 : int
    {
        Disabled = 0,
        Enabled = 1,
    }

    /// <summary>
    /// Values rise with detail, so a numeric comparison such as level &gt;= DetailLevel.High orders
    /// them.
    /// </summary>
    internal enum DetailLevel : int
    {
        Lowest = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        Highest = 4,
    }

    /// <summary>
    /// No member equals 1, and First | Third gives 10, which ToString prints as a number because
    /// there is no [Flags] attribute.
    /// </summary>
    internal enum OptionFlags : int
    {
        None = 0,
        First = 2,
        Second = 4,
        Third = 8,
    }

    internal enum SwitchState : int
    {
        Off = 0,
        On = 1,
    }

    /// <summary>
    /// NoError is 0, so a default-initialized ErrorCode2 reads as success.
    /// </summary>
    internal enum ErrorCode2 : int
    {
        NoError = 0,
        InvalidInput = 1,
        Timeout = 2,
        NotFound = 3,
        Denied = 4,
        Conflict = 5,
        Unavailable = 6,
        Overflow = 7,
        Underflow = 8,
        Corrupt = 9,
        Unsupported = 10,
        Cancelled = 11,
        Busy = 12,
        Exhausted = 13,
        Disconnected = 14,
        Expired = 15,
        Malformed = 16,
        Incomplete = 17,
        Internal = 18,
    }

    internal enum EdgeSide : int
    {
        None = 0,
        Left = 1,
        Right = 2,
    }

    /// <summary>
    /// default(TurnType) is Straight (0), not None (-1), so an unset field reads as straight ahead.
    /// </summary>
    internal enum TurnType : int
    {
        Straight = 0,
        SlightLeft = 1,
        Left = 2,
        SharpLeft = 3,
        UTurnLeft = 4,
        SlightRight = 5,
        Right = 6,
        SharpRight = 7,
        UTurnRight = 8,
        Roundabout1 = 9,
        Roundabout2 = 10,
        Roundabout3 = 11,
        Roundabout4 = 12,
        Ferry = 13,
        Tunnel = 14,
        Bridge = 15,
        Ramp = 16,
        Merge = 17,
        // Kinds of spoken instruction (Support/Navigator.cs AnnouncementBuilderBase); None marks no instruction.
        Turn = 18,
        Sharp = 19,
        None = -1,
    }

    internal enum CacheMode : int
    {
        None = 0,
        Memory = 1,
        Disk = 2,
    }

    internal enum Availability : int
    {
        Unavailable = 0,
        Available = 1,
    }

    /// <summary>
    /// Each position lines up with RouteFlags: 1 &lt;&lt; (int)kind gives the matching bit, for
    /// example Highways 2 gives 4.
    /// </summary>
    internal enum AvoidanceKind : int
    {
        Tolls = 0,
        Ferries = 1,
        Highways = 2,
        Unpaved = 3,
    }

    /// <summary>
    /// All equals 1 | 2 | 4 | 8 = 15, so a new flag would also need to be added to All.
    /// </summary>
    [Flags]
    internal enum RouteFlags : int
    {
        None = 0,
        Tolls = 1,
        Ferries = 2,
        Highways = 4,
        Unpaved = 8,
        All = 15,
    }

    internal enum RoutePhase : int
    {
        Idle = 0,
        Planning = 1,
        Routing = 2,
        Optimizing = 3,
        Guiding = 4,
        Rerouting = 5,
        Arriving = 6,
        Finished = 7,
    }

    [Flags]
    internal enum FeatureFlags : int
    {
        None = 0,
        Verbose = 1,
    }

    internal enum ToggleMode : int
    {
        Inactive = 0,
        Active = 1,
    }

    internal enum PriorityLevel : ushort
    {
        Min = 0,
        Max = 255,
    }

    internal enum OnOffState : int
    {
        None = 0,
        Active = 1,
    }

    internal enum TravelSide : int
    {
        Outbound = 0,
        Inbound = 1,
    }
}
