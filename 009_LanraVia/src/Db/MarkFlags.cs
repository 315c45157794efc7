using System;

namespace LanraVia.Db
{
    /// <summary>
    /// Bits of IMark.Flags. Where EnumsConsts.eFlags has the bit already it is reused; the others
    /// take bits eFlags leaves free.
    /// </summary>
    [Flags]
    public enum eMarkFlags
    {
        SharedTrack = EnumsConsts.eFlags.SharedLocation,
        Visible = 0x10,
        Hidden = 0x20,
        TemporaryDrawLocationDest = 0x40,
        HasSpeedVal = 0x80,
    }

    /// <summary>Route and route-waypoint bits of IMark.Flags.</summary>
    [Flags]
    public enum MarkOptionFlags
    {
        Route_NotAutoRecalcEveryTime = EnumsConsts.eFlags.RouteDontAutoCalc,
        Routewp_Intermediate = EnumsConsts.eFlags.IntermediatePoint,
        Route_NotVisibleStart = 0x100,
        Route_HasRoute = 0x200,
    }

    /// <summary>Flag sets of marks and mark styles read by the online portals.</summary>
    public static class Mark
    {
        [Flags]
        public enum eFlagStyle
        {
            Symbol_Base64 = 0x40000,
        }

        [Flags]
        public enum eFlagTypes
        {
            NeedsFullDataDownloaded = 0x1000000,
        }
    }
}
