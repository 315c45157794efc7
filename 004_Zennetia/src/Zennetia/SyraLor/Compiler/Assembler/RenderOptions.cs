/*
 * Render options enum tagged with MakeNativeEnum, which names a header, a native type and a member
 * prefix.
 */
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Compiler.Assembler
{
    [MakeNativeEnum("renderoptions.h", "RenderOptions", "RendOpt_")]
    public enum RenderOptions
    {
        offset,
        singleDigitisedStreetOffset,
        invalid
    }

}
