/*
 * Explicit values 0 to 8 keep each number independent of member order; ZIP_WITHSUFFIX is 8, placed
 * after REGION.
 */
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    [Unobfuscated]
    [MakeNativeEnum("geocodetypes.h", "GeocodeSearchType", "")]
    internal enum SEARCH_TYPE : int
    {
        ZIP        = 0,
        CITY       = 1,
        STREET     = 2,
        ZIP_NONUM  = 3,
        CITY_NONUM = 4,
        STREET_NONUM = 5,
        STATE      = 6,
        REGION     = 7,
        ZIP_WITHSUFFIX = 8,
    }
}
