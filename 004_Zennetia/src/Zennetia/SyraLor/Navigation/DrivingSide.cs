/*
 * Side of the road for driving, with Left = -1 and Right = 1 on either side of Unknown = 0.
 */
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Navigation
{
    [MakeNativeEnum("drivingside.h", "DrivingSide", "DrivingSide")]
    public enum DrivingSide
    {
        Unknown = 0,
        Left = -1,
        Right = 1,
    }
}
