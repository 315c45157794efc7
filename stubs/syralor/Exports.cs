// Stand-in for the native syralor engine (syralor.dll / syralor64.dll) that Zennetia.SyraLor binds through
// [DelegateImport] fields. Under Mono on Unix DelegateImportAttribute binds each field whose entry point is a
// static method of this class to that method; the other entry points keep their native import. This file
// holds the start-up entry points GbInit.Initialize calls; the database ones are in Database.cs.
using System;
using System.Runtime.InteropServices;
using Support;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;

namespace SyraLor.StandIn
{
    internal static unsafe partial class Exports
    {
        /// <summary>The engine version this stand-in answers to: 4.8.0.0, packed one byte per part.</summary>
        internal const uint Version = (4u << 24) | (8u << 16);

        private static readonly object padlock = new object();
        private static string startupError;
        private static string searchPath;
        private static GBMarshalHelper.FailDelegate failHandler;
        private static GBMarshalHelper.ExtractStackDelegate stackExtractor;
        private static DebugLogTypes.DebugLogCallback logCallback;
        private static IntPtr structProbe;

        private static void Ok(out GBError error, out IntPtr message)
        {
            error = GBError.None;
            message = IntPtr.Zero;
        }

        /// <summary>Reports an error the engine recorded while starting, once.</summary>
        internal static void _interop_RethrowStartupError(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            lock (padlock)
            {
                if (startupError != null)
                {
                    error = GBError.InvalidState;
                    message = Marshal.StringToHGlobalAnsi(startupError);
                    startupError = null;
                }
            }
        }

        internal static uint _interop_SyraLorGetVersion(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return Version;
        }

        /// <summary>
        /// The struct the binding reads to check that structs cross the boundary unpacked: an int
        /// and an inner struct of three ints, filled with 75025, 121393, 196418 and 317811.
        /// </summary>
        internal static IntPtr _interop_SyraLor_Util_SanityCheckStructUnpacking(out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            lock (padlock)
            {
                if (structProbe == IntPtr.Zero)
                {
                    structProbe = Marshal.AllocHGlobal(4 * sizeof(int));
                    int* p = (int*)structProbe;
                    p[0] = 75025;
                    p[1] = 121393;
                    p[2] = 196418;
                    p[3] = 317811;
                }
                return structProbe;
            }
        }

        internal static void _interop_SyraLorFailHandler(GBMarshalHelper.FailDelegate handler, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            failHandler = handler;
        }

        internal static void _interop_RegisterStackExtractor(GBMarshalHelper.ExtractStackDelegate extractor, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            stackExtractor = extractor;
        }

        internal static void _interop_InitLogFunction(DebugLogTypes.DebugLogCallback callback, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            logCallback = callback;
        }

        /// <summary>Sets the directory the engine looks in for its own files.</summary>
        internal static void _interop_SetSyraLorNetPath(byte* path, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            searchPath = path == null ? null : Marshal.PtrToStringAnsi(new IntPtr(path));
        }

        /// <summary>
        /// A map string as text: this engine keeps no string table, so a string's id is the
        /// address of its zero-terminated UTF-8 text.
        /// </summary>
        internal static IntPtr _interop_GBToStringPointer(GBMarshalHelper.gb_string value, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            return value.stringId;
        }

        private static readonly System.Collections.Generic.Dictionary<IntPtr, System.Collections.Generic.List<IntPtr>> allocations =
            new System.Collections.Generic.Dictionary<IntPtr, System.Collections.Generic.List<IntPtr>>();

        /// <summary>Zeroed memory owned by an allocator (IntPtr.Zero: the engine's own, kept for the process).</summary>
        internal static IntPtr _interop_Allocator_Alloc(IntPtr allocator, int count, out GBError error, out IntPtr message)
        {
            Ok(out error, out message);
            IntPtr block = Marshal.AllocHGlobal(Math.Max(1, count));
            byte* p = (byte*)block;
            for (int i = 0; i < count; i++)
                p[i] = 0;
            lock (allocations)
            {
                System.Collections.Generic.List<IntPtr> blocks;
                if (!allocations.TryGetValue(allocator, out blocks))
                    allocations[allocator] = blocks = new System.Collections.Generic.List<IntPtr>();
                blocks.Add(block);
            }
            return block;
        }

        internal static void _interop_FreeErrorMessage(IntPtr message)
        {
            if (message != IntPtr.Zero)
                Marshal.FreeHGlobal(message);
        }
    }
}
