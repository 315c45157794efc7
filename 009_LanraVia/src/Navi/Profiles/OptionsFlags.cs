/*
 * Routing option bits. MoreOptionFlags holds avoid options and temporary route flags; OptionFlags
 * packs engine and vehicle choices into one int, with mask members alongside.
 */
using System;

namespace LanraVia.Navi.Profiles
{
    /// <summary>
    /// Bits combine by OR, e.g. OptionAvoidFerries | OptionAvoidToll = 2 + 4 = 6. Bit 0 has no
    /// name.
    /// </summary>
    [Flags]
    public enum MoreOptionFlags
    {
        NoFlags = 0,
        OptionAvoidFerries = 0x00000002,
        OptionAvoidToll = 0x00000004,
        OptionAvoidHighway = 0x00000008,
        OptionAvoidSameRoadTwice = 0x00000010,
        OptionAvoidNarrowRoads = 0x00000020,
        OptionLoadRouterDbInMemory = 0x00000040,
        OptionOptimize = 0x00000080,
        OptionAvoidTraffic = 0x00000100,
        OptionAvoidCities = 0x00000200,
        OptionAvoidUTurns = 0x00000400,

        /// <summary>
        /// The temporary flags sit at bits 21 to 24, well apart from the avoid options in bits 1 to
        /// 10.
        /// </summary>
        TempIsDestination = 0x00200000,
        TempFollowTrack = 0x00400000,
        TempRouteDontRenderRwps = 0x00800000,
        TempTrackbackRoute = 0x01000000,
    }

    /// <summary>
    /// One value can carry an engine and a vehicle together, e.g. EngineGraphhopper | VehicleCar =
    /// 2 + 128 = 130.
    /// </summary>
    [Flags]
    public enum OptionFlags
    {
        NoFlags = 0,
        EngineNone = 1,
        EngineGraphhopper = 2,
        EngineOnroadZennetia = 4,
        EngineOffroad = 16,
        EngineOnroadGoogle = 32,
        EngineRoadbook = 4096,
        EngineOnroadQMR = 2097152,
        EngineOnroadBing = 4194304,
        EngineOnroadMicrosoft = 0x04000000,
        /// <summary>
        /// 0x0800000 has seven hex digits, so this is 8388608, bit 23.
        /// </summary>
        EngineOSRM = 0x0800000,
        VehicleWalking = 64,
        VehicleCar = 128,
        VehicleFastest = 256,
        VehicleShortest = 512,
        VehicleBicycle = 1024,
        Vehicle4x4 = 16777216,
        VehicleCarTomTom = 262144,
        VehicleScooter = 524288,
        VehicleHiking = 1048576,
        VehicleMotorcycleCurvy = 134217728,
        VehicleSmallTruck = 0x10000000,
        VehicleTruck = 0x20000000,
        VehicleMoutainbike = 0x40000000,
        /// <summary>
        /// unchecked is needed because 0x80000000 exceeds int.MaxValue. The result is int.MinValue,
        /// so this flag makes any value holding it negative.
        /// </summary>
        VehicleRacebike = unchecked((int)0x80000000),
        VehicleMask = -115603520,
        EngineMask = 81793079,
        /// <summary>
        /// 2 &lt;&lt; 2 is 8, i.e. bit 3.
        /// </summary>
        unused_2 = 2 << 2,
        unused_b = 1 << 13,
        unused_c = 1 << 14,
        unused_d = 1 << 15,
        unused_e = 1 << 16,
        unused_f = 1 << 17,
        IS_ELE = 0x02000000
    }
}
