/*
 * Declares the private delegate signatures for calls into a native library covering map queries,
 * street and address lookup, string indexes, file access, image handling, masks, a virtual machine
 * and polygon clipping. Every delegate except ErrorMessageCallbackDelegate ends with an out
 * GBError and an out IntPtr message, so each such call reports an error code and a message pointer
 * alongside any return value. NativeType attributes record the native type behind an IntPtr or raw
 * pointer, and matching those names is how a creating call is paired with the calls that later use
 * or free the same object. Raw pointers in the unsafe delegates must point at memory that stays
 * fixed for the whole call.
 */
namespace Support
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Indexes;
    using Zennetia.SyraLor.Navigation;
    using Zennetia.SyraLor.ImageUtils;
    using Zennetia.SyraLor.Internal;
    
    /// <summary>
    /// Handles all DLL interop for syralor.net.
    /// </summary>
    internal partial class NativeBindings
    {
        /// <summary>
        /// The native side writes into a caller-owned buffer at output, and outputLength is the
        /// only size it is given, so the buffer must really hold that many bytes.
        /// </summary>
        private delegate void GetNormalizedStringSetDelegate(int fileNo, [NativeType("const char*")] System.IntPtr input, [NativeType("char*")] System.IntPtr output, uint outputLength, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns a raw gb_street pointer rather than a copied struct, so the memory it points at
        /// belongs to the native side and is read in place.
        /// </summary>
        private unsafe delegate Zennetia.SyraLor.GBMarshalHelper.gb_street* SyraLorLookupStreetDelegate(Zennetia.SyraLor.FeatureInfo linkid, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// result_polygon is marked both In and Out and passed by ref, so its contents are sent in
        /// and written back; the filled polygon is the kind GpcFreePolygon takes.
        /// </summary>
        private delegate void GpcPolygonClipThreadDelegate(int stackSize, [System.Runtime.InteropServices.In()] Zennetia.SyraLor.GpcWrapper.GpcOperation set_operation, [System.Runtime.InteropServices.In()] ref Zennetia.SyraLor.GpcWrapper.gpc_polygon subject_polygon, [System.Runtime.InteropServices.In()] ref Zennetia.SyraLor.GpcWrapper.gpc_polygon clip_polygon, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref Zennetia.SyraLor.GpcWrapper.gpc_polygon result_polygon, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// handle and results come back together; results is a native linked list of features, and
        /// the handle is what DestroyQueryHandleDelegate later receives.
        /// </summary>
        private unsafe delegate void SyraLorQueryLinesNearestDelegate([NativeType("QueryHandle*")] out System.IntPtr handle, [NativeType("LinkedList<NativeFeature*>*")] out System.IntPtr results, byte* _table, double simpMeters, Zennetia.SyraLor.LatLon loc, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes no inputs besides the error pair, so any state it builds from lives on the native
        /// side.
        /// </summary>
        private delegate int BuildStreetsIndexDelegate(out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// hVM is the same MdlVm object that SyraLorVMInit sets up and SyraLorVMDestroy ends.
        /// </summary>
        private delegate int SyraLorWarningCountDelegate([NativeType("MdlVm*")] System.IntPtr hVM, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// result is passed by ref, so the caller supplies the gb_address struct and the native
        /// call fills it; the int return is separate from the error pair.
        /// </summary>
        private delegate int GetAddressAtLocationDelegate(ref Zennetia.SyraLor.GBMarshalHelper.gb_address result, Zennetia.SyraLor.LatLon location, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// _file is a raw byte pointer with no length passed beside it.
        /// </summary>
        private unsafe delegate int SyraLorFileContainsDelegate(byte* _file, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Hands back a pointer to UTF-8 text plus numitems for the iterator's current position;
        /// str points into native memory, not into a managed string.
        /// </summary>
        private delegate void BKResultGetResultDelegate([NativeType("BKResultIterator*")] System.IntPtr bktreeiter, [NativeType("const utf8char*")] out System.IntPtr str, out uint numitems, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// The bitmap struct goes in by value, so any change the native side makes to the struct's
        /// own fields is not copied back, unlike CompressRgbaBitmap, which takes its Bitmap8BppData
        /// by ref.
        /// </summary>
        private delegate void Compress8BppBitmapDelegate(Zennetia.SyraLor.ImageUtils.ImageCompressor.Bitmap8BppData bitmap8bpp, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// bool with no MarshalAs is marshaled as a four-byte Win32 BOOL by default; p is annotated
        /// as a native POINT_TYPE.
        /// </summary>
        private delegate void GetPointOfTypeDelegate([NativeType("POINT_TYPE")] out IntPoint p, uint lat, uint lon, bool forReal, ref Zennetia.SyraLor.MapQuery info, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// bitmap comes back as a raw byte pointer to pixels, with width and height the only size
        /// information for it.
        /// </summary>
        private delegate void InflatePngRawDelegate([NativeType("const char*")] System.IntPtr filename, out int width, out int height, [NativeType("byte*")] out System.IntPtr bitmap, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// The return is a bare IntPtr with no NativeType annotation, unlike GbfsRead, GbfsSeek and
        /// CloseFsFile, which mark their argument as GBFSFileHandle*.
        /// </summary>
        private unsafe delegate System.IntPtr GbfsOpenDelegate(byte* _filename, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Both arguments are enums passed by value; nothing is returned apart from the error pair.
        /// </summary>
        private delegate void SyraLorSetDrivingSideDelegate(Zennetia.SyraLor.Country country, Zennetia.SyraLor.Navigation.DrivingSide side, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// reposNo and _filename name the same repository and file that SearchStringBTree takes.
        /// </summary>
        private unsafe delegate uint GetNextStringBTreeOffsetDelegate(int reposNo, byte* _filename, int regionId, uint innerTreeOffset, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// cityname is a ref IntPtr, so the native side can replace the pointer itself, not just
        /// the text it points at; state goes as a byte array whose length is not passed.
        /// </summary>
        private delegate System.IntPtr FindCityAddressDelegate(int file_no, int fakezip, [NativeType("const utf8char*")] ref System.IntPtr cityname, byte[] state, ref Zennetia.SyraLor.GBMarshalHelper.gb_address addr, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// parms is passed by ref so the native side can both read and update the search
        /// parameters; the same struct type feeds SearchStreetCount.
        /// </summary>
        private delegate void SearchStreetParamsDelegate(ref Zennetia.SyraLor.GBMarshalHelper.gb_searchStreetParams parms, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns a 16-bit value computed from UTF-8 input given as a raw pointer.
        /// </summary>
        private unsafe delegate ushort SyraLorSoundExDelegate([NativeType("const utf8char*")] byte* _input, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes a NativeLineRenderer pointer; no other declaration here names that type.
        /// </summary>
        private delegate void DeleteNativeLineRendererDelegate([NativeType("NativeLineRenderer*")] System.IntPtr rend, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Same shape as the lines-nearest query, except the uint maxPop takes the place of the
        /// double simpMeters.
        /// </summary>
        private unsafe delegate void SyraLorQueryPointsNearestDelegate([NativeType("QueryHandle*")] out System.IntPtr handle, [NativeType("LinkedList<NativeFeature*>*")] out System.IntPtr results, byte* _table, uint maxPop, Zennetia.SyraLor.LatLon loc, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Same arguments as GbMaskPlace, but this one returns an int.
        /// </summary>
        private delegate int ApplyMaskRotatedDelegate([NativeType("Mask*")] System.IntPtr masker, int x, int y, int width, int height, int buffer, double angle, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns char** with no length attached; SyraLorWarningCount takes the same MdlVm handle
        /// and returns an int.
        /// </summary>
        private unsafe delegate char** SyraLorGetWarningsDelegate([NativeType("MdlVm*")] System.IntPtr hVM, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// bits and remap are native RGBA pointers, remapCount gives the length of remap, and
        /// result is filled in place through the ref.
        /// </summary>
        private delegate void CompressRgbaBitmapDelegate(int width, int height, [NativeType("RGBA*")] System.IntPtr bits, [NativeType("RGBA*")] System.IntPtr remap, int remapCount, ref Zennetia.SyraLor.ImageUtils.ImageCompressor.Bitmap8BppData result, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// layerOverlayDel is marshaled as a function pointer; if the native side keeps it, the
        /// managed delegate must stay referenced or the garbage collector may free it while native
        /// code can still call it.
        /// </summary>
        private delegate void SyraLorVMInitDelegate([NativeType("MdlVm*")] System.IntPtr hVM, int[] values, [MarshalHint(System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] BlendHandler layerOverlayDel, float displayScale, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes a Mask pointer, the same type GbDestroyMask takes.
        /// </summary>
        private delegate void DestroyMaskDelegate([NativeType("Mask*")] System.IntPtr mask, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// The int result comes from loading _filename into slot reposNo.
        /// </summary>
        private unsafe delegate int LoadRepositoryDelegate(int reposNo, byte* _filename, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Ends the MdlVm object that SyraLorVMInit, SyraLorWarningCount and SyraLorGetWarnings
        /// work on.
        /// </summary>
        private delegate void SyraLorVMDestroyDelegate([NativeType("MdlVm*")] System.IntPtr hVM, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// len is passed beside the array, so the native side is told the byte count explicitly.
        /// </summary>
        private delegate System.IntPtr CompileBytecodeDelegate(byte[] bytecodes, int len, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Reads from a NativeInformation pointer into an out struct; the same pointer is what
        /// DeleteNameInformation later takes.
        /// </summary>
        private delegate void GetMoreNameInformationDelegate([NativeType("NameInformation*")] System.IntPtr ni, out Zennetia.SyraLor.GBMarshalHelper.gb_name_info mni, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Pairs a window handle with a gbmap_t pointer; GbFreeUp and GbGetAuxStreetLayer take the
        /// same gbmap_t type.
        /// </summary>
        private delegate void GbDoBltDelegate([NativeType("HWND")] System.IntPtr hwnd, [NativeType("gbmap_t*")] System.IntPtr mapper, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// rows is a native array of StringBTreeSearchRow with rowsLen as its capacity, and meta is
        /// read and written through its ref.
        /// </summary>
        private unsafe delegate int SearchStringBTreeDelegate(int reposNo, byte* _filename, ref Zennetia.SyraLor.Indexes.StringBTreeSearchMeta meta, [NativeType("StringBTreeSearchRow*")] System.IntPtr rows, int rowsLen, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns an IntPtr from two ints; the mask calls that follow take that kind of object as
        /// Mask*.
        /// </summary>
        private delegate System.IntPtr GbCreateMaskDelegate(int x, int y, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// freeUpMode is an enum passed by value alongside the gbmap_t pointer.
        /// </summary>
        private delegate void GbFreeUpDelegate([NativeType("gbmap_t*")] System.IntPtr mapper, Zennetia.SyraLor.Internal.MapperFreeUpMode freeUpMode, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes the NameInformation pointer that GetMoreNameInformation reads from.
        /// </summary>
        private delegate void DeleteNameInformationDelegate([NativeType("NameInformation*")] System.IntPtr ni, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// allocator is an Allocator pointer and count an int; AllocateLinkId takes the same
        /// allocator type.
        /// </summary>
        private delegate System.IntPtr AllocateFromAllocatorDelegate([NativeType("Allocator*")] System.IntPtr allocator, int count, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes a rectangle by ref rather than a table name, and returns the same handle and
        /// result-list pair as the other query calls.
        /// </summary>
        private delegate void SyraLorQueryPointAddressesDelegate([NativeType("QueryHandle*")] out System.IntPtr handle, [NativeType("LinkedList<NativeFeature*>*")] out System.IntPtr results, ref Zennetia.SyraLor.Rectangle rect, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns a bare IntPtr with no NativeType annotation.
        /// </summary>
        private delegate System.IntPtr CreateNativeHandleDelegate(out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes a BKTreeAndFile pointer, the type BkTreeSearch also takes.
        /// </summary>
        private delegate void CloseBKTreeDelegate([NativeType("BKTreeAndFile*")] System.IntPtr bktree, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// street is an array of C string pointers with numNames as its count; suffixBuffer is
        /// caller-owned and suffixBufferSize is its only bound.
        /// </summary>
        private delegate uint SyraLorGetSuffixFromPartialSuffixDelegate([NativeType("const char*")] System.IntPtr prefix, [NativeType("const char*")] System.IntPtr partialSuffix, [NativeType("const char**")] System.IntPtr[] street, int numNames, uint fileNo, int country, [NativeType("char *")] System.IntPtr suffixBuffer, uint suffixBufferSize, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// offsets is a uint array with count passed separately, so count must not exceed the array
        /// length.
        /// </summary>
        private unsafe delegate void SyraLorQueryCustomPolygonsOffsetsDelegate([NativeType("QueryHandle*")] out System.IntPtr handle, [NativeType("LinkedList<NativeFeature*>*")] out System.IntPtr results, byte* _table, double simpMeters, uint fileNum, uint[] offsets, int count, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// The folder name is a raw byte pointer with no length passed.
        /// </summary>
        private unsafe delegate void OpenFolderDelegate(byte* _folder, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns an IntPtr; SyraLorQueryAddressRangesCleanup takes an AddressRangeInfo pointer.
        /// </summary>
        private delegate System.IntPtr SyraLorQueryAddressRangesDelegate(Zennetia.SyraLor.FeatureInfo street, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// fakezipArraySize is a ref uint, so the caller passes a value in and the native side can
        /// write a new one back over it.
        /// </summary>
        private delegate void PostcodeReaderGetFakezipsFromPrefixDelegate([NativeType("PostcodeReader*")] System.IntPtr pcr, [NativeType("char*")] System.IntPtr prefix, [NativeType("uint*")] System.IntPtr fakezipArray, ref uint fakezipArraySize, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes the BKResultIterator pointer that MoveNext, GetResult and GetResultItems also
        /// take.
        /// </summary>
        private delegate void DestroyBkResultIteratorDelegate([NativeType("BKResultIterator*")] System.IntPtr bktreeiter, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// points is a managed array with length passed separately; the IntPtr return has no
        /// NativeType annotation.
        /// </summary>
        private delegate System.IntPtr DrawArrowPolylineDelegate(Zennetia.SyraLor.LatLon[] points, int length, int argb, float width, [NativeType("ArrowProperties")] ref Zennetia.SyraLor.NativeArrowProperties arrowProperties, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// x, y, width, height, buffer and angle match ApplyMaskRotated one for one.
        /// </summary>
        private delegate void GbMaskPlaceDelegate([NativeType("Mask*")] System.IntPtr masker, int x, int y, int width, int height, int buffer, double angle, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// _road is the bare void* the street queries hand out.
        /// </summary>
        private unsafe delegate void SyraLorCleanupQueryStreetsDelegate(void* _road, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// linkId is a 64-bit value annotated as LINKID, allocated through the given Allocator.
        /// </summary>
        private delegate System.IntPtr AllocateLinkIdDelegate([NativeType("Allocator*")] System.IntPtr allocator, [NativeType("LINKID")] ulong linkId, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// bool with no MarshalAs is sent as a four-byte Win32 BOOL.
        /// </summary>
        private delegate void SetBufferedReadsDisabledDelegate(bool isDisabled, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes a PostcodeReader pointer, the type CheckPostcode and
        /// PostcodeReaderGetFakezipsFromPrefix also take.
        /// </summary>
        private delegate void DestroyPostcodeReaderDelegate([NativeType("PostcodeReader*")] System.IntPtr victim, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Unlike InflatePngRaw, the out pointer here is annotated as a GDI+ bitmap object, not raw
        /// bytes.
        /// </summary>
        private delegate void InflatePngGdiDelegate([NativeType("const char*")] System.IntPtr filename, out int width, out int height, [NativeType("Gdiplus::GpBitmap*")] out System.IntPtr bitmap, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// sendAllocInfo is a managed callback; it must stay referenced for as long as the native
        /// side may call it.
        /// </summary>
        private delegate void GetAllocatorInformationDelegate(Zennetia.SyraLor.Internal.GetAllocInfoDelegate sendAllocInfo, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// All three structs are passed by ref, so the caller allocates them and the native side
        /// fills result and extra.
        /// </summary>
        private delegate int ReverseGeoCoderRgcFullDelegate(ref Zennetia.SyraLor.GBMarshalHelper.gb_address result, ref Zennetia.SyraLor.GBMarshalHelper.GbEdgeInfo extra, ref Zennetia.SyraLor.GBMarshalHelper.ReverseGeocodeInteropArgs args, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// amount is unsigned and from is an int, passed with the GBFSFileHandle pointer.
        /// </summary>
        private delegate void GbfsSeekDelegate([NativeType("GBFSFileHandle*")] System.IntPtr file, uint amount, int from, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes the WordLevenshtein pointer that CompareLevenshtein also takes.
        /// </summary>
        private delegate void DestroyLevenshteinDelegate([NativeType("WordLevenshtein*")] System.IntPtr lev, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Same signature as SyraLorQueryPointAddresses: a rectangle by ref in, handle and result
        /// list out.
        /// </summary>
        private delegate void SyraLorQueryRampEndsDelegate([NativeType("QueryHandle*")] out System.IntPtr handle, [NativeType("LinkedList<NativeFeature*>*")] out System.IntPtr results, ref Zennetia.SyraLor.Rectangle rect, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Like the custom-polygons offsets query but without simpMeters; offsets again comes with
        /// a separate count.
        /// </summary>
        private unsafe delegate void SyraLorQueryCustomPointsOffsetsDelegate([NativeType("QueryHandle*")] out System.IntPtr handle, [NativeType("LinkedList<NativeFeature*>*")] out System.IntPtr results, byte* _table, uint fileNum, uint[] offsets, int count, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// _items is a raw void* that the native side writes through, so it must point at caller
        /// memory large enough for what it writes.
        /// </summary>
        private unsafe delegate void BKResultGetResultItemsDelegate([NativeType("BKResultIterator*")] System.IntPtr bktreeiter, void* _items, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// p is passed by ref, so the caller supplies a LatLon that the native side may overwrite.
        /// </summary>
        private delegate void CheckPostcodeDelegate([NativeType("PostcodeReader*")] System.IntPtr pcr, [NativeType("char*")] System.IntPtr postcode, ref Zennetia.SyraLor.LatLon p, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns an int read from the gbmap_t object.
        /// </summary>
        private delegate int GbGetAuxStreetLayerDelegate([NativeType("gbmap_t*")] System.IntPtr mapper_data, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes a table name, simplification distance and rectangle, and gives back the handle and
        /// result list.
        /// </summary>
        private unsafe delegate void SyraLorQueryLinesDelegate([NativeType("QueryHandle*")] out System.IntPtr handle, [NativeType("LinkedList<NativeFeature*>*")] out System.IntPtr results, byte* _table, double simpMeters, ref Zennetia.SyraLor.Rectangle rect, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// func is a managed callback handed to native code; it must stay referenced for as long as
        /// native code may call it.
        /// </summary>
        private delegate void SetGetPostcodeSplitterFunctionDelegate(PostcodeLookup.NativeLookupDelegate func, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// points is a native uint_point array with numPoints as its length; _road comes out as the
        /// same kind of void* the rectangle street query gives.
        /// </summary>
        private unsafe delegate int SyraLorQueryStreetsAtPointsDelegate(out void* _road, [NativeType("uint_point*")] System.IntPtr points, int numPoints, int types, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes the _road pointer and returns a raw gb_street pointer whose memory stays
        /// native-owned.
        /// </summary>
        private unsafe delegate Zennetia.SyraLor.GBMarshalHelper.gb_street* SyraLorNextStreetDelegate(void* _road, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns a uint for a raw filename pointer.
        /// </summary>
        private unsafe delegate uint GbfsFileExistsDelegate(byte* _filename, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes the GBFSFileHandle pointer that GbfsRead and GbfsSeek work on.
        /// </summary>
        private delegate void CloseFsFileDelegate([NativeType("GBFSFileHandle*")] System.IntPtr file, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// trackedAllocDelegate is a managed callback passed into native code.
        /// </summary>
        private delegate void GetTrackedAllocsDelegate(Zennetia.SyraLor.Internal.GetTrackedAllocDelegate trackedAllocDelegate, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Both arrays are marshaled as pointers to their first elements; no length travels with
        /// either.
        /// </summary>
        private delegate void CopyStringBytesDelegate([NativeType("const char*")] byte[] source, [NativeType("char*")] byte[] dest, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes a Mask pointer, as DestroyMask does.
        /// </summary>
        private delegate void GbDestroyMaskDelegate([NativeType("Mask*")] System.IntPtr mask, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns an int from the iterator; GetResult and GetResultItems read the same iterator.
        /// </summary>
        private delegate int BKResultIteratorMoveNextDelegate([NativeType("BKResultIterator*")] System.IntPtr bktreeiter, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// f is marshaled as a function pointer, so the managed delegate must stay referenced for
        /// as long as native code holds it.
        /// </summary>
        private delegate void SyraLorFailHandlerDelegate([MarshalHint(System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] Zennetia.SyraLor.GBMarshalHelper.FailDelegate f, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes a single IntPtr to release with no size or type annotation.
        /// </summary>
        private delegate void FreeNativeStringDelegate(System.IntPtr tofree, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes nothing beyond the error pair.
        /// </summary>
        private delegate void GbfsEnableProfilingDelegate(out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// The only delegate here without the trailing error pair; it takes just the message
        /// pointer.
        /// </summary>
        private delegate void ErrorMessageCallbackDelegate(System.IntPtr errorMessagePointer);
        
        /// <summary>
        /// _road is a bare void*. Nothing in the types ties it to SyraLorNextStreet or
        /// SyraLorCleanupQueryStreets, which also take void*, so the matching pointer has to be
        /// carried by hand.
        /// </summary>
        private unsafe delegate int SyraLorQueryStreetsDelegate(out void* _road, ref Zennetia.SyraLor.Rectangle rect, int types, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Same signature as SyraLorQueryPointAddresses.
        /// </summary>
        private delegate void SyraLorQueryPointAddressesDisplayDelegate([NativeType("QueryHandle*")] out System.IntPtr handle, [NativeType("LinkedList<NativeFeature*>*")] out System.IntPtr results, ref Zennetia.SyraLor.Rectangle rect, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// str is UTF-8 text, searched in the tree held by the BKTreeAndFile pointer.
        /// </summary>
        private delegate void BkTreeSearchDelegate([NativeType("BKTreeAndFile*")] System.IntPtr bktree, [NativeType("const utf8char*")] System.IntPtr str, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// src is a bitmap handle and dst a device context, with width and height as the copied
        /// size.
        /// </summary>
        private delegate void BlitDelegate([NativeType("HBITMAP")] System.IntPtr src, [NativeType("HDC")] System.IntPtr dst, int width, int height, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes the same by-ref parameter struct as SearchStreetParams and returns a uint.
        /// </summary>
        private delegate uint SearchStreetCountDelegate(ref Zennetia.SyraLor.GBMarshalHelper.gb_searchStreetParams parms, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// This is the only declared call here that takes a QueryHandle* as input. It is the one
        /// place the handles returned by the SyraLorQuery calls come back to.
        /// </summary>
        private delegate void DestroyQueryHandleDelegate([NativeType("QueryHandle*")] System.IntPtr handle, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// data is a caller buffer and bytes the requested count; the uint return is separate from
        /// that request.
        /// </summary>
        private delegate uint GbfsReadDelegate([NativeType("GBFSFileHandle*")] System.IntPtr file, [NativeType("byte*")] System.IntPtr data, uint bytes, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns only width and height through out parameters, with no pixel data.
        /// </summary>
        private delegate void GetBitmapDimensionsDelegate([NativeType("const char*")] System.IntPtr filename, out int width, out int height, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// address is passed by ref, so the caller supplies the struct the native side reads and
        /// fills.
        /// </summary>
        private delegate void GetAddressDelegate(ref Zennetia.SyraLor.GBMarshalHelper.gb_address address, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// polygon is marked In and passed by ref, so the native side gets the caller's struct
        /// directly.
        /// </summary>
        private delegate void GpcFreePolygonDelegate([System.Runtime.InteropServices.In()] ref Zennetia.SyraLor.GpcWrapper.gpc_polygon polygon, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Both strings are UTF-8 pointers and the result is an int.
        /// </summary>
        private delegate int CompareUtf8StringsDelegate([NativeType("const utf8char*")] System.IntPtr strOne, [NativeType("const utf8char*")] System.IntPtr strTwo, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// names is filled in place through the ref for the given feature.
        /// </summary>
        private delegate void GetNamesForFeatureDelegate(Zennetia.SyraLor.FeatureInfo fi, ref Zennetia.SyraLor.GBMarshalHelper.Names names, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns a uint computed from a raw C string pointer.
        /// </summary>
        private unsafe delegate uint SyraLorHashStringDelegate([NativeType("const char*")] byte* _input, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// gbstr is an out struct written by the native side for the given file and number.
        /// </summary>
        private delegate void SyraLorLookupStringDelegate(uint file, uint number, out Zennetia.SyraLor.GBMarshalHelper.gb_string gbstr, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Both arguments are uint32 pointers and no length is passed for either.
        /// </summary>
        private delegate void ConvertUtf32StringDelegate([NativeType("uint32*")] System.IntPtr in_u32str, [NativeType("uint32*")] System.IntPtr out_u32str, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// crossStreet and crossStreetIntersection are by-ref outputs; maxdist and heading are
        /// plain doubles passed in.
        /// </summary>
        private delegate void FindCrossStreetDelegate(Zennetia.SyraLor.FeatureInfo street, Zennetia.SyraLor.LatLon intersection, ref Zennetia.SyraLor.FeatureInfo crossStreet, double maxdist, double heading, ref Zennetia.SyraLor.LatLon crossStreetIntersection, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// The gb_string goes in by value and an IntPtr comes back.
        /// </summary>
        private delegate System.IntPtr GbToStringPointerDelegate([NativeType("gb_string")] Zennetia.SyraLor.GBMarshalHelper.gb_string pointer, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// sendBackPostCode is a managed callback passed to native code; it must stay referenced
        /// while native code may call it.
        /// </summary>
        private delegate void FindPostcodesForStreetDelegate([NativeType("const char*")] System.IntPtr prefix, [NativeType("const char*")] System.IntPtr street, int fileNo, int country, Zennetia.SyraLor.GBMarshalHelper.PostcodeCallback sendBackPostCode, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns an IntPtr with no NativeType annotation from a filename and file number.
        /// </summary>
        private delegate System.IntPtr OpenBKTreeDelegate([NativeType("const char*")] System.IntPtr filename, int file_no, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes nothing beyond the error pair.
        /// </summary>
        private delegate void SyraLorCleanUpDelegate(out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// The path is a raw byte pointer with no length passed.
        /// </summary>
        private unsafe delegate void DeletePathDelegate(byte* _path, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// result is passed by ref, so the native side can update the caller's link struct.
        /// </summary>
        private delegate void SyraLorUnrefLinkDelegate(ref Zennetia.SyraLor.UnmanagedStreetLink result, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// extraData is an out struct written for the given street and link number.
        /// </summary>
        private delegate void GetLinkExtraDataDelegate(Zennetia.SyraLor.FeatureInfo streetOffset, uint linkNo, out Zennetia.SyraLor.LinkExtraData extraData, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes the AddressRangeInfo pointer named in its annotation.
        /// </summary>
        private delegate void SyraLorQueryAddressRangesCleanupDelegate([NativeType("AddressRangeInfo*")] System.IntPtr info, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Returns an int comparing test against the WordLevenshtein object.
        /// </summary>
        private delegate int CompareLevenshteinDelegate([NativeType("WordLevenshtein*")] System.IntPtr lev, [NativeType("const char*")] System.IntPtr test, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
        
        /// <summary>
        /// Takes nothing beyond the error pair, as SyraLorCleanUp does.
        /// </summary>
        private delegate void ClearNativeStateDelegate(out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
    }
}
