/*
 * Bit flags that describe how a country file is laid out; members combine with bitwise OR.
 */
using System;

namespace Zennetia.SyraLor.Internal
{
    [Flags]
    [MakeNativeEnum("countryfilestructure.h", "CountryFileStructure", "")]
    public enum CountryFileStructure
    {
        [CustomNativeName("CFSDefault", true)]
        Default = 0,
        FullStateNames = 1,
        PCStringFollow = 2,
        HasRealZips = 8,
        /// <summary>
        /// PCIntFollow is 4 | 8 = 12, so it includes the HasRealZips bit: HasFlag(HasRealZips) is
        /// also true whenever PCIntFollow is set.
        /// </summary>
        PCIntFollow = 4 | 8,
        NoStateNames = 16,
        HasRegionCount = 32,
        RegionCountPlus1 = 64,
        RegionCountPlus2 = 128,
        RegionCountPlus4 = 256,
        PCFullLookaside = 512,
        HasPCSuffix = 1024,
        HasSubregionCount = 2048,
    }
}
