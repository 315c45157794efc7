/*
 * Declares small structs paired with native headers, plus a list of named features.
 * MoreNameInformation holds four position and length pairs, one each for the prefix, the type
 * before, the type after and the suffix. StringsGBDVersion is a major and minor version pair.
 * Features names capabilities and releases as plain enum members.
 */
namespace Zennetia.SyraLor.Internal
{
    [MakeNativeStruct("moreNameInfo.h", "MoreNameInfo")]
    [Unobfuscated]
    public struct MoreNameInformation
    {
        [CustomNativeType("posLenPair")]
        public PosLenPair prefix;
        [CustomNativeType("posLenPair")]
        public PosLenPair typBef;
        [CustomNativeType("posLenPair")]
        public PosLenPair typAft;
        [CustomNativeType("posLenPair")]
        public PosLenPair suffix;
    }
    [Unobfuscated]
    [MakeNativeStruct("posLenPair.h", "posLenPair")]
    public struct PosLenPair
    {
        /// <summary>
        /// pos and len are bytes, so a span can only start at or extend to at most 255.
        /// </summary>
        public byte pos;
        public byte len;
    }
    [Unobfuscated]
    [MakeNativeStruct("stringGBDVersion.h", "StringGBDVersion")]
    public struct StringsGBDVersion
    {
        public ushort major;
        public ushort minor;
    }

    /// <summary>
    /// The implicit values 0 to 20 follow declaration order, so adding a member anywhere but the
    /// end renumbers every member after it.
    /// </summary>
    [Unobfuscated]
    internal enum Features
    {
        Release_3_0,
        RouteHighlightData,
        RouteMatrixConstraints,
        TimeAndDistanceLimits,
        DDGCStreetCollating,
        ModalReverseGC,
        SubregionSearch,
        Release_3_5,
        Case_4799,
        Case_5176,
        Case_5296,
        Case_969,
        Case_4928,
        Case_5338,
        Case_4709,
        Case_5793,
        WaypointRoutes,
        WaypointNavigation,
        GenericEnumUtils,
        Case_6875_6893,
        Case_7401,
    }
}
