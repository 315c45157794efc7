/*
 * Wraps functions of the native "syralor" library as internal static methods for geocoding: points
 * from feature numbers or mile markers, side of street, city lookups, neighbour checks, full
 * geocode requests, and allocator creation and deletion. The static constructor loads the native
 * bindings and then binds each DelegateImport-marked delegate field to its named Cdecl entry
 * point. Every wrapper follows the same path. If Settings.LoadError is set, it throws that
 * exception without touching native code. Otherwise it encodes or pins arguments, calls the
 * delegate with two extra out parameters for an error code and a message pointer, and passes both
 * to NativeErrorChecker.Check before returning.
 */
using System;
using System.Text;
using System.Runtime;
using System.Runtime.InteropServices;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;

namespace Support
{
    internal class SyraLorNativeMethods
    {
        /// <summary>
        /// The static constructor runs once, before any static member is first used, so setup
        /// finishes before the first wrapper call. EnsureLoaded comes first so the library is in
        /// place when BindDelegateImports looks up the entry points named on this type's fields.
        /// </summary>
        static SyraLorNativeMethods()
        {
            NativeBindings.EnsureLoaded();
            DelegateImportAttribute.BindDelegateImports(typeof(SyraLorNativeMethods));
        }

        /// <summary>
        /// Each delegate mirrors a native signature, with the error code and error message pointer
        /// as its last two out parameters. Under Cdecl, changing parameter order or types here
        /// without matching the export breaks the call.
        /// </summary>
        private delegate void GetPointFromNumDelegate(FeatureInfo featureInfo, int number, ref LatLon result, ref int linkIndex,
                                            out GBError delegateError, out IntPtr delegateErrorMessage);
        /// <summary>
        /// The attribute gives the library, export name and calling convention that the binding
        /// step in the static constructor uses to fill the field below.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_internalManagedGetPointFromNum", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorNativeMethods.GetPointFromNumDelegate getPointFromNumImport;
        internal static void GetPointFromNum(FeatureInfo featureInfo, int number, ref LatLon result, ref int linkIndex)
        {
            // A recorded load failure short-circuits the wrapper, so no delegate is invoked when
            // the bindings may not be usable.
            if (Settings.LoadError == null)
            {
                GBError hassle;
                IntPtr messagePointer;
                // result and linkIndex are passed by reference, so the native side can read their
                // incoming values and overwrite them in place.
                getPointFromNumImport(featureInfo, number, ref result, ref linkIndex, out hassle, out messagePointer);
                // The error code and message pointer are handed to the checker right after the
                // call, so any reported error is dealt with before control returns to the caller.
                NativeErrorChecker.Check(hassle, messagePointer);
                return;
            }
            // After a failed load, every call rethrows the same stored exception object.
            throw Settings.LoadError;
        }

        private delegate void GetPointFromMileMarkerDelegate(int fileNo, int fileOffset, double startMileMarker, double endMileMarker, double mileMarkerNumber, ref LatLon result,
                                            out GBError delegateError, out IntPtr delegateErrorMessage);
        [DelegateImport("syralor", EntryPoint = "_interop_internalManagedGetPointFromMileMarker", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorNativeMethods.GetPointFromMileMarkerDelegate getPointFromMileMarkerImport;
        internal static void GetPointFromMileMarker(int fileNumber, int fileOffset, double startMileMarker, double endMileMarker, double mileMarkerNumber, ref LatLon result)
        {
            if (Settings.LoadError == null)
            {
                GBError hassle;
                IntPtr messagePointer;
                // The file number, offset and the three mile-marker values go through unchanged;
                // only result is written back.
                getPointFromMileMarkerImport(fileNumber, fileOffset, startMileMarker, endMileMarker, mileMarkerNumber, ref result, out hassle, out messagePointer);
                NativeErrorChecker.Check(hassle, messagePointer);
                return;
            }
            throw Settings.LoadError;
        }

        private delegate int GetSideOfStreetForNumberDelegate(FeatureInfo streetOffset, uint number,
                                            out GBError delegateError, out IntPtr delegateErrorMessage);
        [DelegateImport("syralor", EntryPoint = "_interop_GetSideOfStreetForNumber", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorNativeMethods.GetSideOfStreetForNumberDelegate getSideOfStreetForNumberImport;
        /// <summary>
        /// The side is returned as the raw int from native code, with no mapping done here.
        /// </summary>
        internal static int GetSideOfStreetForNumber(FeatureInfo streetInfo, uint number)
        {
            if (Settings.LoadError == null)
            {
                int r = 0;
                GBError hassle;
                IntPtr messagePointer;
                r = getSideOfStreetForNumberImport(streetInfo, number, out hassle, out messagePointer);
                NativeErrorChecker.Check(hassle, messagePointer);
                return r;
            }
            throw Settings.LoadError;
        }
        /// <summary>
        /// The city names are declared as const UTF-8 pointers, and searchFiles is an untyped
        /// pointer, so the wrapper passes the caller's int* straight through.
        /// </summary>
        private unsafe delegate int AreNeighboursDelegate(void* _searchFiles,
            [NativeType("const utf8char*")] byte* _city1,
            [NativeType("const utf8char*")] byte* _city2, Country cntry, out GBError delegateError, out IntPtr delegateErrorMessage);
        [DelegateImport("syralor", EntryPoint = "_interop_AreNeighbours", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorNativeMethods.AreNeighboursDelegate areNeighboursImport;
        internal unsafe static int AreNeighbours(int* searchFiles, string city1, string city2, Country country)
        {
            if (Settings.LoadError == null)
            {
                int r = 0;
                // int* converts implicitly to the void* the delegate takes. The caller must keep
                // the memory it points to valid for the whole native call.
                var searchFilesToPass = searchFiles;
                // Appending '\0' gives the native side a zero-terminated UTF-8 string, and fixed
                // pins the array so the pointer stays valid until the block ends. For example,
                // "Köln" encodes to 5 bytes plus the terminator, 6 in all. A null city
                // concatenates as empty and becomes an empty name.
                fixed (byte* _city1 = Encoding.UTF8.GetBytes(city1 + '\0'))
                {
                    // The second name is pinned inside the first block, so both pointers are valid
                    // at the same time during the call.
                    fixed (byte* _city2 = Encoding.UTF8.GetBytes(city2 + '\0'))
                    {
                        GBError hassle;
                        IntPtr messagePointer;
                        r = areNeighboursImport(searchFilesToPass, _city1, _city2, country, out hassle, out messagePointer);
                        NativeErrorChecker.Check(hassle, messagePointer);
                    }
                }
                // r holds the native return value, and both pins have been released by this point.
                return r;
            }
            throw Settings.LoadError;
        }

        private unsafe delegate int GetCityLocationDelegate([NativeType("Allocator*")] IntPtr allocator, void* _searchFiles, byte* _name,
                byte* _state, Country country, ref LatLon point, out GBError delegateError, out IntPtr delegateErrorMessage);
        [DelegateImport("syralor", EntryPoint = "_interop_GetCityLocation", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorNativeMethods.GetCityLocationDelegate getCityLocationImport;
        /// <summary>
        /// allocator is an Allocator* handle, the same kind CreateGeocoderAllocator returns. point
        /// is filled in by reference.
        /// </summary>
        internal unsafe static int GetCityLocation(IntPtr allocator, int* searchFiles, string name, string state, Country country, ref LatLon point)
        {
            if (Settings.LoadError == null)
            {
                int r = 0;
                var searchFilesToPass = searchFiles;
                // name and state are encoded and pinned the same way as the two city names in
                // AreNeighbours.
                fixed (byte* _name = Encoding.UTF8.GetBytes(name + '\0'))
                {
                    fixed (byte* _state = Encoding.UTF8.GetBytes(state + '\0'))
                    {
                        GBError hassle;
                        IntPtr messagePointer;
                        r = getCityLocationImport(allocator, searchFilesToPass, _name, _state, country, ref point, out hassle, out messagePointer);
                        NativeErrorChecker.Check(hassle, messagePointer);
                    }
                }
                return r;
            }
            throw Settings.LoadError;
        }
        /// <summary>
        /// bounds is passed by reference as well, so native code can read and update the rectangle
        /// alongside point.
        /// </summary>
        private unsafe delegate int GetCityLocationWithinBoundsDelegate([NativeType("Allocator*")] IntPtr allocator, void* _searchFiles, byte* _name,
                byte* _state, Country country, ref LatLon point, ref Rectangle bounds, out GBError delegateError, out IntPtr delegateErrorMessage);
        [DelegateImport("syralor", EntryPoint = "_interop_GetCityLocationWithinBounds", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorNativeMethods.GetCityLocationWithinBoundsDelegate getCityLocationWithinBoundsImport;
        /// <summary>
        /// Differs from GetCityLocation only by the extra bounds argument; the string handling and
        /// error path are the same.
        /// </summary>
        internal unsafe static int GetCityLocationWithinBounds(IntPtr allocator, int* searchFiles, string name, string state, Country country, ref LatLon point, ref Rectangle bounds)
        {
            if (Settings.LoadError == null)
            {
                int r = 0;
                var searchFilesToPass = searchFiles;
                fixed (byte* _name = Encoding.UTF8.GetBytes(name + '\0'))
                {
                    fixed (byte* _state = Encoding.UTF8.GetBytes(state + '\0'))
                    {
                        GBError hassle;
                        IntPtr messagePointer;
                        r = getCityLocationWithinBoundsImport(allocator, searchFilesToPass, _name, _state, country, ref point, ref bounds, out hassle, out messagePointer);
                        NativeErrorChecker.Check(hassle, messagePointer);
                    }
                }
                return r;
            }
            throw Settings.LoadError;
        }

        /// <summary>
        /// result arrives as a gb_geocode_addr** and is passed as void*. currentRequestId is an
        /// int* per its NativeType and is passed as a bare IntPtr, so the caller owns that int and
        /// must keep it alive during the call.
        /// </summary>
        private unsafe delegate int SyraLorGeocodeDelegate([NativeType("Allocator*")] IntPtr allocator, ref gb_geocode_addr address, void* _searchFiles, void* _result, SEARCH_TYPE search_type, int requestId,
                                                            [NativeType("int*")] IntPtr currentRequestId, out GBError delegateError, out IntPtr delegateErrorMessage);
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorGeocode", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorNativeMethods.SyraLorGeocodeDelegate syraLorGeocodeImport;
        /// <summary>
        /// Here no strings are encoded; every pointer argument comes from the caller and is passed
        /// through as given.
        /// </summary>
        internal unsafe static int SyraLorGeocode(IntPtr allocator, ref gb_geocode_addr address, int* searchFiles, gb_geocode_addr** result, SEARCH_TYPE searchType, int requestId, IntPtr currentRequestId)
        {
            if (Settings.LoadError == null)
            {
                int r = 0;
                var searchFilesToPass = searchFiles;
                var resultToPass = result;
                GBError hassle;
                IntPtr messagePointer;
                // address is passed by reference, letting native code read and update the caller's
                // struct directly.
                r = syraLorGeocodeImport(allocator, ref address, searchFilesToPass, resultToPass, searchType, requestId, currentRequestId, out hassle, out messagePointer);
                NativeErrorChecker.Check(hassle, messagePointer);
                return r;
            }
            throw Settings.LoadError;
        }

        private delegate CountryFileStructure GetFileTypeDelegate(int file_no, out GBError delegateError, out IntPtr delegateErrorMessage);
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorGetFileType", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorNativeMethods.GetFileTypeDelegate getFileTypeImport;
        /// <summary>
        /// Returns the structure reported by native code for a file number, after the error check.
        /// </summary>
        internal static CountryFileStructure GetFileType(int fileNumber)
        {
            if (Settings.LoadError == null)
            {
                CountryFileStructure r = CountryFileStructure.Default;
                GBError hassle;
                IntPtr messagePointer;
                r = getFileTypeImport(fileNumber, out hassle, out messagePointer);
                NativeErrorChecker.Check(hassle, messagePointer);
                return r;
            }
            throw Settings.LoadError;
        }
        /// <summary>
        /// Unlike the other wrappers, searchFiles is a managed int[] here, so the runtime
        /// marshaller passes it instead of a caller-supplied raw pointer.
        /// </summary>
        private unsafe delegate int LookForCityDelegate([NativeType("const utf8char*")] byte* _name, int[] searchFiles, Country country,
                                                                      out GBError delegateError, out IntPtr delegateErrorMessage);
        [DelegateImport("syralor", EntryPoint = "_interop_LookForCity", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorNativeMethods.LookForCityDelegate lookForCityImport;
        internal unsafe static int LookForCity(string name, int[] searchFiles, Country country)
        {
            if (Settings.LoadError == null)
            {
                int r = 0;
                // name is terminated and pinned as in AreNeighbours, and the pointer is used only
                // inside this block.
                fixed (byte* _name = Encoding.UTF8.GetBytes(name + '\0'))
                {
                    GBError hassle;
                    IntPtr messagePointer;
                    r = lookForCityImport(_name, searchFiles, country, out hassle, out messagePointer);
                    NativeErrorChecker.Check(hassle, messagePointer);
                }
                return r;
            }
            throw Settings.LoadError;
        }

        /// <summary>
        /// Takes no inputs besides the error outputs. The IntPtr it returns is the handle the other
        /// methods accept as an Allocator*.
        /// </summary>
        private delegate IntPtr CreateGeocoderAllocatorDelegate(out GBError delegateError, out IntPtr delegateErrorMessage);
        [DelegateImport("syralor", EntryPoint = "_interop_CreateGeocoderAllocator", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorNativeMethods.CreateGeocoderAllocatorDelegate createGeocoderAllocatorImport;
        /// <summary>
        /// The returned handle is native memory that managed code cannot free on its own.
        /// </summary>
        internal static IntPtr CreateGeocoderAllocator()
        {
            if (Settings.LoadError == null)
            {
                IntPtr r;
                r = default(IntPtr);
                GBError hassle;
                IntPtr messagePointer;
                r = createGeocoderAllocatorImport(out hassle, out messagePointer);
                NativeErrorChecker.Check(hassle, messagePointer);
                return r;
            }
            throw Settings.LoadError;
        }
        /// <summary>
        /// Pairs with CreateGeocoderAllocator: the handle one returns is what this one takes back.
        /// </summary>
        private delegate void DeleteGeocoderAllocatorDelegate([NativeType("Allocator*")] IntPtr allocator, out GBError delegateError, out IntPtr delegateErrorMessage);
        [DelegateImport("syralor", EntryPoint = "_interop_DeleteGeocoderAllocator", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorNativeMethods.DeleteGeocoderAllocatorDelegate deleteGeocoderAllocatorImport;
        internal static void DeleteGeocoderAllocator(IntPtr allocator)
        {
            if (Settings.LoadError == null)
            {
                GBError hassle;
                IntPtr messagePointer;
                // Errors from deletion go through the same checker as every other call, so a
                // failed delete is reported like any native error.
                deleteGeocoderAllocatorImport(allocator, out hassle, out messagePointer);
                NativeErrorChecker.Check(hassle, messagePointer);
                return;
            }
            throw Settings.LoadError;
        }

    }
}
