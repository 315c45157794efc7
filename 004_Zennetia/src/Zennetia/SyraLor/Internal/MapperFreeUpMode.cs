/*
 * Native-paired switch that says whether a mapper should clean up its VM when freed.
 */
namespace Zennetia.SyraLor.Internal
{
    [MakeNativeEnum("mapper_free_up_mode_gen.h", "MapperFreeUpMode", "")]
    internal enum MapperFreeUpMode
    {
        CleanUpVM = 0,
        DontCleanUpVM = 1,
    }
}
