/*
 * Sequential explicit values 0 to 7 that are not flags, so unlike StreetType they cannot be
 * combined.
 */
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    [MakeNativeEnum("streetclass_gen.h", "StreetClass", "StreetClass_")]
    internal enum StreetClass
    {
        Super = 0,
        Major = 1,
        Secondary = 2,
        Arterial = 3,
        Surface = 4,
        Pedestrian = 5,
        Restricted = 6,
        Ferry = 7
    }

}
