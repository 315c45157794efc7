/*
 * Combinable link filters; AllLinks is 0, so HasFlag(AllLinks) is true for every value.
 */
using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    [MakeNativeEnum("rgcmode.h", "ReverseGeoCodeMode", "RGCMode")]
    [Flags]
    public enum ReverseGeoCodeMode
    {
        AllLinks = 0,
        MustHaveName = 1,
        RealLinksOnly = 2,
        VehiclesAllowedOnly = 4
    }

}
