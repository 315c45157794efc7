using System;
using System.Runtime.InteropServices;
using System.Text;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;

namespace Support
{
    /// <summary>
    /// Start-up of the native binding and the wrappers the marshal helper calls. Every wrapper
    /// follows the pattern of the others: a stored load error is rethrown, then the bound
    /// delegate is invoked and its error outputs are checked.
    /// </summary>
    internal partial class NativeBindings
    {
        private static readonly object initLock = new object();
        private static bool initialized;

        /// <summary>
        /// Binds the DelegateImport fields of this class once; the other native classes call this
        /// before binding their own fields.
        /// </summary>
        internal static void Initialize()
        {
            lock (initLock)
            {
                if (initialized)
                    return;
                initialized = true;
                DelegateImportAttribute.BindDelegateImports(typeof(NativeBindings));
            }
        }

        internal static void Init() { Initialize(); }
        internal static void EnsureLoaded() { Initialize(); }
        internal static void EnsureInitialized() { Initialize(); }

        /// <summary>
        /// Binds the native library and hands on any error its own start-up recorded.
        /// </summary>
        internal static void InteropInit()
        {
            Initialize();
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            RethrowStartupError(out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        /// <summary>Adds a directory the native side looks in for its own files.</summary>
        internal static unsafe void AppendPath(string path)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            fixed (byte* pathBytes = Encoding.UTF8.GetBytes(path + '\0'))
            {
                GBError error;
                IntPtr errorDetail;
                SetSyraLorNetPath(pathBytes, out error, out errorDetail);
                NativeErrorChecker.CheckErrors(error, errorDetail);
            }
        }

        internal static void SetFailHandler(GBMarshalHelper.FailDelegate handler)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            SyraLorFailHandler(handler, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static IntPtr AllocateFromAllocator(IntPtr allocator, int count)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            IntPtr result = AllocatorAlloc(allocator, count, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static int ReverseGeocode(ref GBMarshalHelper.gb_address address, LatLon location)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            int result = ReverseGeoCoderRgc(ref address, location, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static int ReverseGeocodeFull(ref GBMarshalHelper.gb_address address, ref GBMarshalHelper.GbEdgeInfo edge, ref GBMarshalHelper.ReverseGeocodeInteropArgs args)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            int result = ReverseGeoCoderRgcFull(ref address, ref edge, ref args, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static unsafe GBMarshalHelper.gb_street* LookupStreet(FeatureInfo info)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            GBMarshalHelper.gb_street* result = SyraLorLookupStreet(info, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static unsafe int QueryStreets(out void* road, ref Rectangle rect, int types)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            int result = SyraLorQueryStreets(out road, ref rect, types, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static unsafe int QueryStreetsAtPoints(out void* road, IntPtr points, int numPoints, int types)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            int result = SyraLorQueryStreetsAtPoints(out road, points, numPoints, types, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static unsafe GBMarshalHelper.gb_street* NextStreet(void* road)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            GBMarshalHelper.gb_street* result = SyraLorNextStreet(road, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static unsafe void CleanupQueryStreets(void* road)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            SyraLorCleanupQueryStreets(road, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static IntPtr GetCityState(int fileNo, int fakeZip, ref IntPtr cityName, byte[] state, ref GBMarshalHelper.gb_address address)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            IntPtr result = SyraLorGetCityState(fileNo, fakeZip, ref cityName, state, ref address, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static void EndQuery(IntPtr handle)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            SyraLorEndQuery(handle, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static void QueryRampEnds(out IntPtr handle, out IntPtr results, ref Rectangle rect)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            SyraLorQueryRampEnds(out handle, out results, ref rect, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static unsafe void QueryPolygons(out IntPtr handle, out IntPtr results, byte[] table, double simpMeters, ref Rectangle rect)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            fixed (byte* t = table)
                SyraLorQueryPolygons(out handle, out results, t, simpMeters, ref rect, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static unsafe void QueryPolygonsNearest(out IntPtr handle, out IntPtr results, byte[] table, double simpMeters, LatLon location)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            fixed (byte* t = table)
                SyraLorQueryPolygonsNearest(out handle, out results, t, simpMeters, location, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static unsafe void QueryLines(out IntPtr handle, out IntPtr results, byte[] table, double simpMeters, ref Rectangle rect)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            fixed (byte* t = table)
                SyraLorQueryLines(out handle, out results, t, simpMeters, ref rect, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static unsafe void QueryLinesNearest(out IntPtr handle, out IntPtr results, byte[] table, double simpMeters, LatLon location)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            fixed (byte* t = table)
                SyraLorQueryLinesNearest(out handle, out results, t, simpMeters, location, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static unsafe void QueryPoints(out IntPtr handle, out IntPtr results, byte[] table, uint maxPop, ref Rectangle rect)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            fixed (byte* t = table)
                SyraLorQueryPoints(out handle, out results, t, maxPop, ref rect, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static unsafe void QueryPointsNearest(out IntPtr handle, out IntPtr results, byte[] table, uint maxPop, LatLon location)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            fixed (byte* t = table)
                SyraLorQueryPointsNearest(out handle, out results, t, maxPop, location, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static void QueryPointAddressesDisplay(out IntPtr handle, out IntPtr results, ref Rectangle rect)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            SyraLorQueryPointAddressesDisplay(out handle, out results, ref rect, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static IntPtr GetPointAddressList(IntPtr allocator, ulong linkId)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            IntPtr result = GetPointAddressListInterop(allocator, linkId, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static unsafe void QueryCustomLinesOffsets(out IntPtr handle, out IntPtr results, byte[] table, double simpMeters, uint fileNum, uint[] offsets, int count)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            fixed (byte* t = table)
                SyraLorQueryCustomLinesOffsets(out handle, out results, t, simpMeters, fileNum, offsets, count, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static unsafe void QueryCustomPointsOffsets(out IntPtr handle, out IntPtr results, byte[] table, uint fileNum, uint[] offsets, int count)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            fixed (byte* t = table)
                SyraLorQueryCustomPointsOffsets(out handle, out results, t, fileNum, offsets, count, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static unsafe void QueryCustomPolygonsOffsets(out IntPtr handle, out IntPtr results, byte[] table, double simpMeters, uint fileNum, uint[] offsets, int count)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            fixed (byte* t = table)
                SyraLorQueryCustomPolygonsOffsets(out handle, out results, t, simpMeters, fileNum, offsets, count, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorGetPointAlongLinkFromNumber", CallingConvention = CallingConvention.Cdecl)]
        private static GetPointAlongLinkFromNumberDelegate SyraLorGetPointAlongLinkFromNumber;
        private delegate LatLon GetPointAlongLinkFromNumberDelegate(FeatureInfo link, int number, out int index, out GBError delegateError, out IntPtr delegateErrorMessage);

        internal static LatLon GetPointAlongLinkFromNumber(FeatureInfo link, int number, out int index)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            LatLon result = SyraLorGetPointAlongLinkFromNumber(link, number, out index, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }
            internal static void BuildLink(FeatureInfo linkId, uint linkNo, ref UnmanagedStreetLink result)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            SyraLorBuildLink(linkId, linkNo, ref result, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static void UnrefLink(ref UnmanagedStreetLink link)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            SyraLorUnrefLink(ref link, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }
            internal static IntPtr OpenPostcodeIndex(int repositoryId, int country)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            IntPtr result = CreatePostcodeReader(repositoryId, country, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static void ClosePostcodeIndex(IntPtr reader)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            DisposePostcodeReader(reader, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static void LookupPostcodeIds(IntPtr reader, IntPtr prefix, IntPtr ids, ref uint count)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            PostcodeReaderGetFakezipsFromPrefix(reader, prefix, ids, ref count, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static void LookupPostcodeLatLon(IntPtr reader, IntPtr postcode, ref LatLon location)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            PostcodeReaderGetCentroidOfPostcode(reader, postcode, ref location, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static uint QueryPostcodeField(IntPtr prefix, IntPtr fieldName, IntPtr[] streetNames, int numNames, uint fileNo, int country, IntPtr buffer, uint bufferSize)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            uint result = SyraLorGetSuffixFromPartialSuffix(prefix, fieldName, streetNames, numNames, fileNo, country, buffer, bufferSize, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static void QueryPostcodeFieldAt(IntPtr prefix, int number, IntPtr[] streetNames, int numNames, uint fileNo, int country, IntPtr buffer, uint bufferSize)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            SyraLorGetFullPostcode(prefix, number, streetNames, numNames, fileNo, country, buffer, bufferSize, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static void ForEachPostcodeRange(IntPtr prefix, IntPtr street, int fileNo, int country, GBMarshalHelper.PostcodeCallback callback)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            SyraLorGetFullPostcodesOnStreet(prefix, street, fileNo, country, callback, out error, out errorDetail);
            GC.KeepAlive(callback);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static void RetrieveCrossStreet(FeatureInfo street, LatLon intersection, ref FeatureInfo crossStreet, double maxDistance, double heading, ref LatLon crossStreetIntersection)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            SyraLorGetCrossStreet(street, intersection, ref crossStreet, maxDistance, heading, ref crossStreetIntersection, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        /// <summary>
        /// Fills features with the links inside rect; count goes in as the capacity of the buffer
        /// and comes back as the number written, or negative when the buffer was too small.
        /// </summary>
        internal static unsafe void QueryLinks(ref Rectangle rect, FeatureInfo* features, ref int count)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            SyraLorQueryLinks(ref rect, features, ref count, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }
            internal static void QuantizeBitmap(int width, int height, IntPtr bits, IntPtr remap, int remapCount, ref Zennetia.SyraLor.ImageUtils.ImageCompressor.Bitmap8BppData result)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            GbTo8Bpp(width, height, bits, remap, remapCount, ref result, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static void FreeQuantizedBitmap(Zennetia.SyraLor.ImageUtils.ImageCompressor.Bitmap8BppData bitmap)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            GbDeleteBitmap8Bpp(bitmap, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }
            internal static uint SearchStreetCount(ref GBMarshalHelper.gb_searchStreetParams search)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            uint result = SearchStreets(ref search, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static void SearchStreetCleanup(ref GBMarshalHelper.gb_searchStreetParams search)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            SearchStreetsCleanup(ref search, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }

        internal static int GetCountryForFakeZip(uint fileNo, uint fakeZip)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            int result = SyraLorGetCountryForFakeZip(fileNo, fakeZip, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static int GetGlobalWaitingThreads()
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            int result = GetGlobalWaitingThreadsCount(out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
            return result;
        }

        internal static void Decompress(byte[] source, byte[] dest)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;
            GBError error;
            IntPtr errorDetail;
            GbfsDecompress(source, dest, out error, out errorDetail);
            NativeErrorChecker.CheckErrors(error, errorDetail);
        }
    }
}
