/*
 * Cdecl delegate type that native code can call with an int count and three pointers, returning an
 * ErrorCode.
 */
using System;
using System.Runtime.InteropServices;
using Support;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Database
{
    [Unobfuscated]
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate ErrorCode SL_ReturnResults(IntPtr unused, int argc, IntPtr argv, IntPtr colnames);

}
