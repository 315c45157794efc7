/*
 * Flags for rendering passes, each on its own bit, so PreMap | Labelling gives 5.
 */
using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    [MakeNativeEnum("rendermode_gen.h", "RenderMode", "RenderMode")]
    [Flags]
    public enum RenderMode
    {
        None = 0,
        PreMap = 1,
        PreLabelling = 2,
        Labelling = 4,
        PostLabelling = 8
    }

}
