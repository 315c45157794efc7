/*
 * Declares the types shared with native code for allocation diagnostics, stream modes and error
 * codes. Three Cdecl callback delegates let native code hand back an AllocatorInfo, an
 * AllocationData record or a raw stack pointer. The two sequential structs, packed to 4 bytes,
 * carry per-allocator totals and per-allocation details in those callbacks. AllocatorType labels
 * the allocator in AllocatorInfo.type, GeoStreamMode is a bit set of request modes, and GBError
 * lists native result codes starting from None = 0. Field order and the explicit numbers matter,
 * because each attributed type is paired with a native header.
 */
using System;
using System.Runtime.InteropServices;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Mapping;
using Zennetia.SyraLor.Navigation.Announcements;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.Internal
{
    /// <summary>
    /// Cdecl matches how the native caller pushes and pops arguments; a mismatch corrupts the stack
    /// when native code calls the delegate through a function pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void GetAllocInfoDelegate(AllocatorInfo info);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void GetAllocationDataDelegate(AllocationData info);
    /// <summary>
    /// Receives a bare pointer with no declared layout, so what it points to has to be read with
    /// Marshal calls.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void GetTrackedAllocDelegate(IntPtr stack);

    /// <summary>
    /// With Pack = 4, the fields sit at offsets 0, 4 and 8, and linenumber follows at 12 on 32-bit
    /// or 16 on 64-bit, because filename is pointer-sized.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [MakeNativeStruct("allocationdata.h", "allocationdata_t")]
    public struct AllocationData
    {
        [CustomNativeType("unsigned int")]
        public uint allocationID;
        [CustomNativeType("unsigned int")]
        public uint blocksize;
        /// <summary>
        /// This is a native char pointer, not a managed string; turn it into text with a call such
        /// as Marshal.PtrToStringAnsi while the native memory is still valid.
        /// </summary>
        [CustomNativeType("const char*")]
        public IntPtr filename;
        [CustomNativeType("unsigned int")]
        public uint linenumber;
    }

    /// <summary>
    /// Pack = 4 puts usage straight after type at offset 4 rather than 8, so the struct is 16 bytes
    /// instead of the 24 that 8-byte alignment would give; the native side has to use the same
    /// packing.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [MakeNativeStruct("allocatorinfo.h", "allocatorinfo_t")]
    public struct AllocatorInfo
    {
        /// <summary>
        /// Stored as the enum but declared natively as int; the enum's default int underlying type
        /// keeps the field four bytes wide.
        /// </summary>
        [CustomNativeType("int")]
        public AllocatorType type;
        public ulong usage;
        public int numblocks;
    }

    /// <summary>
    /// The values are explicit and not contiguous, so never use them as array indexes or renumber a
    /// member; each number has to equal its native constant.
    /// </summary>
    [MakeNativeEnum("allocatorType.h", "AllocatorType", "AllocatorType")]
    public enum AllocatorType
    {
        Default = 42,
        FragmentHeap = 70,
        Routing = 82,
        RoutingAppearance = 65,
        RoutingSuperleg = 83,
        RoutingInterReset = 105,
        RoutingInterResetFull = 73,
        LinkEdits = 76,
        Mapper = 77,
        Matrix = 88,
        DataQuery = 81,
        ReverseGeoCode = 71,
        Temporary = 84,
        PngCache = 80,
        PngCacheDecoder = 100,
        Repository = 114,
        PageCache = 112,
        DDGC = 68,
        Traffic = 116,
        GBPager = 103,
        ForwardGeocoder = 102,
    }

    /// <summary>
    /// The members are bits, so test a mode with a mask or HasFlag rather than equality;
    /// NotSpecified is the empty set.
    /// </summary>
    [Flags]
    public enum GeoStreamMode
    {
        NotSpecified = 0,
        Navigation = 1,
        /// <summary>
        /// Each version flag is its own bit (2 and 4), so both can be set together with Navigation
        /// (1), giving 7.
        /// </summary>
        Version_3_5 = 2,
        Version_3_5_1_3 = 4,
        Async = 8, // JSON-RPC methods that run on the worker pool keep the formatter's mode
    }
}

namespace Zennetia.SyraLor.Internal
{
    /// <summary>
    /// Zero means success and every other value is a native failure code, so the numbers must stay
    /// in line with the native header.
    /// </summary>
    [MakeNativeEnum("gberror_gen.h", "GBError", "GBError")]
    internal enum GBError
    {
        None = 0,
        Unknown = 1,
        OutOfMemory = 2,
        CorruptData = 3,
        CouldNotOpenFile = 4,
        MaxOpenGBFSFilesExceeded = 5,
        FileNotFound = 6,
        InvalidFileName = 7,
        InsufficientFilePermissions = 8,
        RoutingMustHaveTwoOrMoreDifferentStops = 9,
        RoutingOutOfMemory = 10,
        CouldNotMapFile = 11,
        NotImplemented = 12,
        InvalidCamFile = 13,
        InvalidAuxiliaryLayer = 14,
        InvalidRegexp = 15,
        NoSuchRepository = 16,
        InvalidArgument = 17,
        InvalidState = 18,
        InvalidOperation = 19,
        HexadeciTreeNotInitialized = 20,
        HexadeciTreeLookupFailed = 21,
        FailedToDecodePNG = 22,
        TemporaryInputOutputOperation = 23,
        InternalRouteError = 24,
        LinkEditError = 25,
        SetLinkSpeedOutOfRange = 26,
        SetLinkSpeedNotSupported = 27,
        WritingNotSupported = 28,
        WriteFailed = 29,
        ReadFailed = 30,
        SeekFailed = 31,
        GetFileSizeFailed = 32,
        PathNotFound = 33,
        FailedToFindPNGInCache = 34,
        JournalFileTooOld = 35,
        JournalFileVersionNotEqual = 36,
        JournalDataSetHashNotEqual = 37,
        AbortRequested = 38,
        RouterExceededMemoryLimit = 39,
        MapStyleVersionMismatch = 40,
        InvalidRepositoryManifest = 41,
        InvalidAccessPath = 42,
    }
}
