/*
 * Each value is a sum written out, for example Knots = 262144 + 32 = 262176; Unknown is 0 and is
 * the default.
 */
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    [MakeNativeEnum("SpeedUnit_gen.h", "SpeedUnit", "SpeedUnit")]
    public enum SpeedUnit
    {
        Unknown = 0,
        RadiansPerSecond = 65536+64,
        MetersPerSecond = 65536+8,
        KilometersPerHour = 262144+16,
        MilesPerHour = 262144+4,
        Knots = 262144+32,
        CentimetersPerSecond = 65536+256
    }

}
