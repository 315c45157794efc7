/*
 * Declares the managed entry points into the native "syralor" library as private static delegate
 * fields, each tagged with a DelegateImport attribute that gives the library name, the exported
 * symbol and the Cdecl calling convention. None of the fields has an initializer, so their values
 * depend entirely on whatever reads these attributes and assigns them; the class body shown holds
 * no logic of its own. The fields fall roughly into groups: error handling and allocation,
 * postcode and street lookup, spatial queries, string utilities, polygon clipping and bitmap
 * masks, a VM, the GBFS file layer, BK-tree and string B-tree search, PNG loading, name
 * normalization and word distance. Several groups declare an opening export and a closing or
 * cleanup export side by side. Nothing here ties such a pair together, so the calling code has to
 * make both calls.
 */
using System.Runtime.InteropServices;
namespace Support
{
    internal partial class NativeBindings
    {
        /// <summary>
        /// Each field is filled by binding the named export of the "syralor" library to its
        /// delegate type. Until that happens it holds null, and a call through it throws
        /// NullReferenceException. The EntryPoint string is what gets looked up, not the field
        /// name. A field can be renamed freely, but any edit to the string has to match the native
        /// export exactly.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_FreeErrorMessage", CallingConvention = CallingConvention.Cdecl)]
        private static ErrorMessageCallbackDelegate FreeErrorMessage;
        /// <summary>
        /// The delegate type, here InitializeCallback, and not the field name, fixes the argument
        /// and return types that get marshalled. Its signature is what must agree with the native
        /// function's C prototype, because binding by name alone never checks parameters.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_RethrowStartupError", CallingConvention = CallingConvention.Cdecl)]
        private static InitializeCallback RethrowStartupError;
        /// <summary>
        /// Cdecl means the caller pops the arguments after the call. On 32-bit x86 a mismatch with
        /// how the native function was compiled unbalances the stack. On x64 there is a single
        /// convention, so the setting has no effect there.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_Allocator_Alloc", CallingConvention = CallingConvention.Cdecl)]
        private static AllocateFromAllocatorDelegate AllocatorAlloc;
        /// <summary>
        /// The field name and the delegate type name differ here (SyraLorGetCityState against
        /// FindCityAddressDelegate). Lookup goes by the EntryPoint string and the call shape comes
        /// from the delegate, so neither name has to echo the other.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorGetCityState", CallingConvention = CallingConvention.Cdecl)]
        private static FindCityAddressDelegate SyraLorGetCityState;
        /// <summary>
        /// Every field is private and static, so one bound delegate serves the whole process and
        /// can be invoked only from inside NativeBindings.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorGetFullPostcode", CallingConvention = CallingConvention.Cdecl)]
        private static AddressLookupDelegate SyraLorGetFullPostcode;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorGetSuffixFromPartialSuffix", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorGetSuffixFromPartialSuffixDelegate SyraLorGetSuffixFromPartialSuffix;
        /// <summary>
        /// This native symbol starts with a lowercase searchStreets, while the field is
        /// SearchStreets. Symbol lookup through the platform loader is case-sensitive, so the
        /// lowercase spelling in the string must be kept.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_searchStreets", CallingConvention = CallingConvention.Cdecl)]
        private static SearchStreetCountDelegate SearchStreets;
        /// <summary>
        /// It is declared next to SearchStreets under the matching searchStreetsCleanup name. When
        /// either export's signature is edited, the other entry should be checked too.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_searchStreetsCleanup", CallingConvention = CallingConvention.Cdecl)]
        private static SearchStreetParamsDelegate SearchStreetsCleanup;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorGetFullPostcodesOnStreet", CallingConvention = CallingConvention.Cdecl)]
        private static FindPostcodesForStreetDelegate SyraLorGetFullPostcodesOnStreet;
        /// <summary>
        /// Each delegate type in this class is used by exactly one field. Changing
        /// SyraLorSetDrivingSideDelegate's signature to match its export therefore affects no other
        /// binding here.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorSetDrivingSide", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorSetDrivingSideDelegate SyraLorSetDrivingSide;
        /// <summary>
        /// CreatePostcodeReader is typed OpenFileCallback and DisposePostcodeReader is typed
        /// DestroyPostcodeReaderDelegate. If the reader value crosses the boundary as a handle,
        /// both delegate declarations must use the same managed type for it, or it cannot be handed
        /// from one call to the other unchanged.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_CreatePostcodeReader", CallingConvention = CallingConvention.Cdecl)]
        private static OpenFileCallback CreatePostcodeReader;
        [DelegateImport("syralor", EntryPoint = "_interop_DisposePostcodeReader", CallingConvention = CallingConvention.Cdecl)]
        private static DestroyPostcodeReaderDelegate DisposePostcodeReader;
        /// <summary>
        /// The export spells fakezips in lower case after a capitalized prefix. Copy it exactly,
        /// since a recased symbol is not found.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_PostcodeReaderGetFakezipsFromPrefix", CallingConvention = CallingConvention.Cdecl)]
        private static PostcodeReaderGetFakezipsFromPrefixDelegate PostcodeReaderGetFakezipsFromPrefix;
        /// <summary>
        /// The delegate name CheckPostcodeDelegate does not echo the export name. What managed code
        /// gets back is fixed by that delegate's declared return and parameters, so read its
        /// declaration before calling.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_PostcodeReaderGetCentroidOfPostcode", CallingConvention = CallingConvention.Cdecl)]
        private static CheckPostcodeDelegate PostcodeReaderGetCentroidOfPostcode;
        /// <summary>
        /// SetSyraLorNetPath is bound through DeletePathDelegate. Binding ignores that wording, so
        /// the delegate type can be renamed without affecting lookup as long as its parameter list
        /// stays the same.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SetSyraLorNetPath", CallingConvention = CallingConvention.Cdecl)]
        private static DeletePathDelegate SetSyraLorNetPath;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorFileContains", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorFileContainsDelegate SyraLorFileContains;
        /// <summary>
        /// This export writes CleanUp with a capital U, unlike the Cleanup spelling in
        /// _interop_searchStreetsCleanup and _interop_SyraLor_ReverseGeoCoder_Cleanup. Each string
        /// must be spelled exactly as written.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorCleanUp", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorCleanUpDelegate SyraLorCleanUp;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorFailHandler", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorFailHandlerDelegate SyraLorFailHandler;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorGetCrossStreet", CallingConvention = CallingConvention.Cdecl)]
        private static FindCrossStreetDelegate SyraLorGetCrossStreet;
        /// <summary>
        /// The EntryPoint already ends in Interop, so the string reads _interop_ … Interop. Both
        /// the prefix and the suffix belong to the native symbol and must stay.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_GetPointAddressListInterop", CallingConvention = CallingConvention.Cdecl)]
        private static AllocateLinkIdDelegate GetPointAddressListInterop;
        /// <summary>
        /// The reverse geocoder exports share _interop_SyraLor_ReverseGeoCoder_Cleanup as their
        /// native release path.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLor_ReverseGeoCoder_Rgc", CallingConvention = CallingConvention.Cdecl)]
        private static GetAddressAtLocationDelegate ReverseGeoCoderRgc;
        /// <summary>
        /// RgcFull is a separate export from Rgc, not an overload. C symbols cannot be overloaded,
        /// so each variant needs its own field and its own delegate type.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLor_ReverseGeoCoder_RgcFull", CallingConvention = CallingConvention.Cdecl)]
        private static ReverseGeoCoderRgcFullDelegate ReverseGeoCoderRgcFull;
        /// <summary>
        /// ReverseGeoCoderCleanup is typed GetAddressDelegate. That delegate must describe the
        /// cleanup export's own parameters, not those of the two Rgc calls above it.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLor_ReverseGeoCoder_Cleanup", CallingConvention = CallingConvention.Cdecl)]
        private static GetAddressDelegate ReverseGeoCoderCleanup;
        /// <summary>
        /// _interop_SyraLorBuildLink is paired with _interop_SyraLorUnrefLink below.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorBuildLink", CallingConvention = CallingConvention.Cdecl)]
        private static GetStreetLinkCallback SyraLorBuildLink;
        /// <summary>
        /// Nothing in these fields links SyraLorBuildLink to SyraLorUnrefLink. Code that calls the
        /// build export has to arrange the matching unref call itself.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorUnrefLink", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorUnrefLinkDelegate SyraLorUnrefLink;
        /// <summary>
        /// The export writes FakeZip in camel case, while the postcode reader export above uses
        /// lowercase fakezips. Each spelling stays as shown.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorGetCountryForFakeZip", CallingConvention = CallingConvention.Cdecl)]
        private static FileStatusCallback SyraLorGetCountryForFakeZip;
        /// <summary>
        /// SyraLorLookupString and SyraLorLookupStreet differ by one word. Binding checks only the
        /// name, so swapping these two strings would bind each field to the other function with no
        /// error at load time. The fault would show only when a call reaches mismatched native
        /// parameters.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorLookupString", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorLookupStringDelegate SyraLorLookupString;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorLookupStreet", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorLookupStreetDelegate SyraLorLookupStreet;
        /// <summary>
        /// The street query group has a query, a next-item call, a per-result release
        /// (_interop_SyraLorFreeStreetResult) and a query cleanup. All of them have to stay bound
        /// for a query to be walked and torn down.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryStreets", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryStreetsDelegate SyraLorQueryStreets;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryStreetsAtPoints", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryStreetsAtPointsDelegate SyraLorQueryStreetsAtPoints;
        /// <summary>
        /// The word order here is Cleanup before QueryStreets. That differs from the Cleanup suffix
        /// on _interop_searchStreetsCleanup and _interop_SyraLorQueryAddressRangesCleanup.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorCleanupQueryStreets", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorCleanupQueryStreetsDelegate SyraLorCleanupQueryStreets;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorNextStreet", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorNextStreetDelegate SyraLorNextStreet;
        /// <summary>
        /// The delegate type name speaks of a string while the export speaks of a street result. Go
        /// by the delegate's declared parameters when calling, not by either name.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorFreeStreetResult", CallingConvention = CallingConvention.Cdecl)]
        private static FreeNativeStringDelegate SyraLorFreeStreetResult;
        /// <summary>
        /// _interop_SyraLorEndQuery is the native end call bound next to the spatial query exports.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryLinks", CallingConvention = CallingConvention.Cdecl)]
        private static GetRectangleCallback SyraLorQueryLinks;
        /// <summary>
        /// DestroyQueryHandleDelegate types SyraLorEndQuery. Where a field sits in the class has no
        /// effect on binding, only on reading order.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorEndQuery", CallingConvention = CallingConvention.Cdecl)]
        private static DestroyQueryHandleDelegate SyraLorEndQuery;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryPolygons", CallingConvention = CallingConvention.Cdecl)]
        private static QueryRectCallback SyraLorQueryPolygons;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryLines", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryLinesDelegate SyraLorQueryLines;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryPoints", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryPointsDelegate SyraLorQueryPoints;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryPointAddresses", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryPointAddressesDelegate SyraLorQueryPointAddresses;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryPointAddressesDisplay", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryPointAddressesDisplayDelegate SyraLorQueryPointAddressesDisplay;
        /// <summary>
        /// The three Nearest exports starting here each have their own delegate type, separate from
        /// QueryPolygons, QueryLines and QueryPoints above. Their parameter lists can therefore
        /// differ from the plain queries.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryPolygonsNearest", CallingConvention = CallingConvention.Cdecl)]
        private static QueryLocationCallback SyraLorQueryPolygonsNearest;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryLinesNearest", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryLinesNearestDelegate SyraLorQueryLinesNearest;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryPointsNearest", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryPointsNearestDelegate SyraLorQueryPointsNearest;
        /// <summary>
        /// The three Custom…Offsets exports follow the same Polygons, Lines, Points order as the
        /// plain and Nearest groups. The Lines one is typed QueryResultsCallback, which breaks the
        /// naming pattern of its neighbors but not their binding.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryCustomPolygonsOffsets", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryCustomPolygonsOffsetsDelegate SyraLorQueryCustomPolygonsOffsets;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryCustomLinesOffsets", CallingConvention = CallingConvention.Cdecl)]
        private static QueryResultsCallback SyraLorQueryCustomLinesOffsets;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryCustomPointsOffsets", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryCustomPointsOffsetsDelegate SyraLorQueryCustomPointsOffsets;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryRampEnds", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryRampEndsDelegate SyraLorQueryRampEnds;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorSoundEx", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorSoundExDelegate SyraLorSoundEx;
        /// <summary>
        /// SixBitEncode and SixBitDecode are two separate exports. Each string is matched exactly,
        /// so SixBit must keep its capital B.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SixBitEncode", CallingConvention = CallingConvention.Cdecl)]
        private static ParseInputCallback SixBitEncode;
        [DelegateImport("syralor", EntryPoint = "_interop_SixBitDecode", CallingConvention = CallingConvention.Cdecl)]
        private static FormatOutputCallback SixBitDecode;
        /// <summary>
        /// NormalizedStrcmp keeps the C-style lowercase cmp in its symbol. How its string arguments
        /// are marshalled is set on CompareUtf8StringsDelegate, not here.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_NormalizedStrcmp", CallingConvention = CallingConvention.Cdecl)]
        private static CompareUtf8StringsDelegate NormalizedStrcmp;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorHashString", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorHashStringDelegate SyraLorHashString;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorRegexMatch", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorRegexMatchDelegate SyraLorRegexMatch;
        /// <summary>
        /// The native symbols in this and later graphics entries use an upper-case GB prefix, while
        /// the field names use Gb. Only the string side has to keep GB.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_GBToStringPointer", CallingConvention = CallingConvention.Cdecl)]
        private static GbToStringPointerDelegate GbToStringPointer;
        /// <summary>
        /// The gpc exports keep lower-case, underscore-separated names after _interop_. The
        /// PascalCase field names are free to differ.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_gpc_polygon_clip_thread", CallingConvention = CallingConvention.Cdecl)]
        private static GpcPolygonClipThreadDelegate GpcPolygonClipThread;
        [DelegateImport("syralor", EntryPoint = "_interop_gpc_polygon_clip", CallingConvention = CallingConvention.Cdecl)]
        private static GpcPolygonClipDelegate GpcPolygonClip;
        [DelegateImport("syralor", EntryPoint = "_interop_gpc_free_polygon", CallingConvention = CallingConvention.Cdecl)]
        private static GpcFreePolygonDelegate GpcFreePolygon;
        [DelegateImport("syralor", EntryPoint = "_interop_GBTo8Bpp", CallingConvention = CallingConvention.Cdecl)]
        private static CompressRgbaBitmapDelegate GbTo8Bpp;
        /// <summary>
        /// GbDeleteBitmap8Bpp is typed Compress8BppBitmapDelegate, a name that says compress where
        /// the export says delete. Check that delegate's declaration before assuming what it takes
        /// or returns.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_GBDeleteBitmap8Bpp", CallingConvention = CallingConvention.Cdecl)]
        private static Compress8BppBitmapDelegate GbDeleteBitmap8Bpp;
        /// <summary>
        /// The export is LatLontoXY with a lower-case t, while the field is LatLonToXY. Recasing
        /// the string to match the field would make the lookup miss.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_LatLontoXY", CallingConvention = CallingConvention.Cdecl)]
        private static GetPointOfTypeDelegate LatLonToXY;
        [DelegateImport("syralor", EntryPoint = "_interop_GBMaskTry", CallingConvention = CallingConvention.Cdecl)]
        private static ApplyMaskRotatedDelegate GbMaskTry;
        [DelegateImport("syralor", EntryPoint = "_interop_GBMaskPlace", CallingConvention = CallingConvention.Cdecl)]
        private static GbMaskPlaceDelegate GbMaskPlace;
        [DelegateImport("syralor", EntryPoint = "_interop_GBCreateMask", CallingConvention = CallingConvention.Cdecl)]
        private static GbCreateMaskDelegate GbCreateMask;
        [DelegateImport("syralor", EntryPoint = "_interop_GBDestroyMask", CallingConvention = CallingConvention.Cdecl)]
        private static GbDestroyMaskDelegate GbDestroyMask;
        /// <summary>
        /// GbResetMask is typed DestroyMaskDelegate, while GbDestroyMask uses
        /// GbDestroyMaskDelegate. The names cross over, so before changing either signature confirm
        /// which field actually uses which type.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_GBResetMask", CallingConvention = CallingConvention.Cdecl)]
        private static DestroyMaskDelegate GbResetMask;
        [DelegateImport("syralor", EntryPoint = "_interop_GBCreateAuxiliaryMapper", CallingConvention = CallingConvention.Cdecl)]
        private static GetMapperCallback GbCreateAuxiliaryMapper;
        [DelegateImport("syralor", EntryPoint = "_interop_GBGetAuxStreetLayer", CallingConvention = CallingConvention.Cdecl)]
        private static GbGetAuxStreetLayerDelegate GbGetAuxStreetLayer;
        /// <summary>
        /// GbFreeMapper uses DisposeMapCallback and sits two fields after GbCreateAuxiliaryMapper,
        /// with GbGetAuxStreetLayer between them.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_GBFreeMapper", CallingConvention = CallingConvention.Cdecl)]
        private static DisposeMapCallback GbFreeMapper;
        [DelegateImport("syralor", EntryPoint = "_interop_GBFreeUp", CallingConvention = CallingConvention.Cdecl)]
        private static GbFreeUpDelegate GbFreeUp;
        [DelegateImport("syralor", EntryPoint = "_interop_GBDoBlt", CallingConvention = CallingConvention.Cdecl)]
        private static GbDoBltDelegate GbDoBlt;
        /// <summary>
        /// _interop_SyraLorVMCreate is paired with _interop_SyraLorVMDestroy, and
        /// _interop_SyraLorVMInit is bound further down.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorVMCreate", CallingConvention = CallingConvention.Cdecl)]
        private static CompileBytecodeDelegate SyraLorVMCreate;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorVMDestroy", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorVMDestroyDelegate SyraLorVMDestroy;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorVMGetTimeMeasurements", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorVMGetTimeMeasurementsDelegate SyraLorVMGetTimeMeasurements;
        /// <summary>
        /// SyraLorWarningCount and SyraLorGetWarnings are separate exports bound side by side.
        /// Nothing in these fields joins the two calls into one operation.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorWarningCount", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorWarningCountDelegate SyraLorWarningCount;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorGetWarnings", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorGetWarningsDelegate SyraLorGetWarnings;
        /// <summary>
        /// The whole of SetGetPostcodeSplitterFunction is one symbol and must not be split or
        /// shortened.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SetGetPostcodeSplitterFunction", CallingConvention = CallingConvention.Cdecl)]
        private static SetGetPostcodeSplitterFunctionDelegate SetGetPostcodeSplitterFunction;
        /// <summary>
        /// The GBFS exports put an underscore after GBFS (GBFS_Open, GBFS_Read and so on), which
        /// the field names drop. That underscore is part of each symbol.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_GBFS_Open", CallingConvention = CallingConvention.Cdecl)]
        private static GbfsOpenDelegate GbfsOpen;
        /// <summary>
        /// GbfsClose is typed CloseFsFileDelegate. No code here makes sure that a file opened
        /// through GbfsOpen is closed.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_GBFS_Close", CallingConvention = CallingConvention.Cdecl)]
        private static CloseFsFileDelegate GbfsClose;
        [DelegateImport("syralor", EntryPoint = "_interop_GBFS_Read", CallingConvention = CallingConvention.Cdecl)]
        private static GbfsReadDelegate GbfsRead;
        [DelegateImport("syralor", EntryPoint = "_interop_GBFS_Seek", CallingConvention = CallingConvention.Cdecl)]
        private static GbfsSeekDelegate GbfsSeek;
        /// <summary>
        /// GbfsTell is typed GetFileHandleCallback. The value it hands back is whatever that
        /// delegate declares, regardless of its name.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_GBFS_Tell", CallingConvention = CallingConvention.Cdecl)]
        private static GetFileHandleCallback GbfsTell;
        [DelegateImport("syralor", EntryPoint = "_interop_GBFS_FileExists", CallingConvention = CallingConvention.Cdecl)]
        private static GbfsFileExistsDelegate GbfsFileExists;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorGetVersion", CallingConvention = CallingConvention.Cdecl)]
        private static GetVersionCallback SyraLorGetVersion;
        /// <summary>
        /// If managed delegates are passed into native code through InitLogFunction or
        /// RegisterStackExtractor, they must stay referenced from managed code for as long as
        /// native code may call them. The garbage collector does not see references held on the
        /// native side.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_InitLogFunction", CallingConvention = CallingConvention.Cdecl)]
        private static SetLogCallback InitLogFunction;
        [DelegateImport("syralor", EntryPoint = "_interop_RegisterStackExtractor", CallingConvention = CallingConvention.Cdecl)]
        private static RegisterStackExtractorDelegate RegisterStackExtractor;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryAddressRanges", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryAddressRangesDelegate SyraLorQueryAddressRanges;
        /// <summary>
        /// This cleanup is separate from the street query group's SyraLorCleanupQueryStreets. Each
        /// query family here has its own release export.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorQueryAddressRangesCleanup", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorQueryAddressRangesCleanupDelegate SyraLorQueryAddressRangesCleanup;
        /// <summary>
        /// GetOffsetSeconds is typed ConvertTimeCallback. Read that delegate for the units and
        /// types it passes.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_GetOffsetSeconds", CallingConvention = CallingConvention.Cdecl)]
        private static ConvertTimeCallback GetOffsetSeconds;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorTimeZoneGetTimeZoneDetails", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorTimeZoneGetTimeZoneDetailsDelegate SyraLorTimeZoneGetTimeZoneDetails;
        [DelegateImport("syralor", EntryPoint = "_interop_MakeNativeLineRenderer", CallingConvention = CallingConvention.Cdecl)]
        private static DrawArrowPolylineDelegate MakeNativeLineRenderer;
        /// <summary>
        /// DeleteNativeLineRenderer is declared right after MakeNativeLineRenderer, which is typed
        /// DrawArrowPolylineDelegate.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_DeleteNativeLineRenderer", CallingConvention = CallingConvention.Cdecl)]
        private static DeleteNativeLineRendererDelegate DeleteNativeLineRenderer;
        [DelegateImport("syralor", EntryPoint = "_interop_GetStreetBasenames", CallingConvention = CallingConvention.Cdecl)]
        private static GetNamesForFeatureDelegate GetStreetBasenames;
        /// <summary>
        /// EnableFilePageCache is typed ClearNativeStateDelegate. The field is named after the
        /// export, so read the delegate declaration for its actual parameters.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_EnableFilePageCache", CallingConvention = CallingConvention.Cdecl)]
        private static ClearNativeStateDelegate EnableFilePageCache;
        [DelegateImport("syralor", EntryPoint = "_interop_OpenBKTree", CallingConvention = CallingConvention.Cdecl)]
        private static OpenBKTreeDelegate OpenBKTree;
        [DelegateImport("syralor", EntryPoint = "_interop_QueryBKTree", CallingConvention = CallingConvention.Cdecl)]
        private static BkTreeSearchDelegate QueryBKTree;
        [DelegateImport("syralor", EntryPoint = "_interop_CloseBKTree", CallingConvention = CallingConvention.Cdecl)]
        private static CloseBKTreeDelegate CloseBKTree;
        /// <summary>
        /// BK is upper case in every BK-tree export string (OpenBKTree, GetBKResultIterator,
        /// FreeBKResultIterator), while some delegate types write Bk. The strings keep BK.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_GetBKResultIterator", CallingConvention = CallingConvention.Cdecl)]
        private static GetBKTreeCallback GetBKResultIterator;
        [DelegateImport("syralor", EntryPoint = "_interop_BKResultIteratorMoveNext", CallingConvention = CallingConvention.Cdecl)]
        private static BKResultIteratorMoveNextDelegate BKResultIteratorMoveNext;
        [DelegateImport("syralor", EntryPoint = "_interop_BKResultGetResult", CallingConvention = CallingConvention.Cdecl)]
        private static BKResultGetResultDelegate BKResultGetResult;
        [DelegateImport("syralor", EntryPoint = "_interop_BKResultGetResultItems", CallingConvention = CallingConvention.Cdecl)]
        private static BKResultGetResultItemsDelegate BKResultGetResultItems;
        /// <summary>
        /// The iterator release is declared separately from CloseBKTree. Freeing an iterator and
        /// closing its tree are two distinct native calls.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_FreeBKResultIterator", CallingConvention = CallingConvention.Cdecl)]
        private static DestroyBkResultIteratorDelegate FreeBKResultIterator;
        [DelegateImport("syralor", EntryPoint = "_interop_DdgcSplitChars", CallingConvention = CallingConvention.Cdecl)]
        private static CreateNativeHandleDelegate DdgcSplitChars;
        /// <summary>
        /// The export begins with a lowercase stripAccentsUtf32, while the field is
        /// StripAccentsUtf32. The lowercase s must stay in the string.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_stripAccentsUtf32", CallingConvention = CallingConvention.Cdecl)]
        private static ConvertUtf32StringDelegate StripAccentsUtf32;
        [DelegateImport("syralor", EntryPoint = "_interop_GetGlobalWaitingThreadsCount", CallingConvention = CallingConvention.Cdecl)]
        private static GetLastErrorCallback GetGlobalWaitingThreadsCount;
        [DelegateImport("syralor", EntryPoint = "_interop_SetLoggingFolder", CallingConvention = CallingConvention.Cdecl)]
        private static OpenFolderDelegate SetLoggingFolder;
        /// <summary>
        /// The export writes HBITMAP in full capitals while the field is DeleteHBitmap. Only the
        /// string's spelling reaches the loader.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_DeleteHBITMAP", CallingConvention = CallingConvention.Cdecl)]
        private static GetBitmapCallback DeleteHBitmap;
        [DelegateImport("syralor", EntryPoint = "_interop_Blit", CallingConvention = CallingConvention.Cdecl)]
        private static BlitDelegate Blit;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorCreateIndexDirect", CallingConvention = CallingConvention.Cdecl)]
        private static OpenIndexCallback SyraLorCreateIndexDirect;
        [DelegateImport("syralor", EntryPoint = "_interop_BuildStreetsIndex", CallingConvention = CallingConvention.Cdecl)]
        private static BuildStreetsIndexDelegate BuildStreetsIndex;
        [DelegateImport("syralor", EntryPoint = "_interop_GetAllocatorInformation", CallingConvention = CallingConvention.Cdecl)]
        private static GetAllocatorInformationDelegate GetAllocatorInformation;
        [DelegateImport("syralor", EntryPoint = "_interop_GetTrackedAllocs", CallingConvention = CallingConvention.Cdecl)]
        private static GetTrackedAllocsDelegate GetTrackedAllocs;
        /// <summary>
        /// This is the only field whose name starts with a lower-case letter and carries a Native
        /// suffix. The export it binds is _interop_GetLinkExtraData, so the field can be renamed
        /// without touching the string.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_GetLinkExtraData", CallingConvention = CallingConvention.Cdecl)]
        private static GetLinkExtraDataDelegate getLinkExtraDataNative;
        [DelegateImport("syralor", EntryPoint = "_interop_StringBTreeHasTree", CallingConvention = CallingConvention.Cdecl)]
        private static LoadTreeDelegate StringBTreeHasTree;
        [DelegateImport("syralor", EntryPoint = "_interop_GetNextStringBTreeOffset", CallingConvention = CallingConvention.Cdecl)]
        private static GetNextStringBTreeOffsetDelegate GetNextStringBTreeOffset;
        [DelegateImport("syralor", EntryPoint = "_interop_StringBTreePrefixSearch", CallingConvention = CallingConvention.Cdecl)]
        private static SearchBTreeCallback StringBTreePrefixSearch;
        /// <summary>
        /// StringBTreeRead is typed SearchStringBTreeDelegate, and StringBTreePrefixSearch is typed
        /// SearchBTreeCallback. Match fields to types by their declarations, not by the verbs.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_StringBTreeRead", CallingConvention = CallingConvention.Cdecl)]
        private static SearchStringBTreeDelegate StringBTreeRead;
        [DelegateImport("syralor", EntryPoint = "_interop_StringBTreeIsFileSupported", CallingConvention = CallingConvention.Cdecl)]
        private static LoadRepositoryDelegate StringBTreeIsFileSupported;
        [DelegateImport("syralor", EntryPoint = "_interop_LoadPng", CallingConvention = CallingConvention.Cdecl)]
        private static GetBitmapDimensionsDelegate LoadPng;
        /// <summary>
        /// LoadPng, InflatePngGdi and InflatePngRaw are three distinct symbols. Gdi and Raw are
        /// part of the export names and must be kept as written.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_InflatePngGdi", CallingConvention = CallingConvention.Cdecl)]
        private static InflatePngGdiDelegate InflatePngGdi;
        [DelegateImport("syralor", EntryPoint = "_interop_InflatePngRaw", CallingConvention = CallingConvention.Cdecl)]
        private static InflatePngRawDelegate InflatePngRaw;
        /// <summary>
        /// The export has an extra SyraLor_Util_ segment whose underscores the field name folds
        /// into SyraLorUtil.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLor_Util_SanityCheckStructUnpacking", CallingConvention = CallingConvention.Cdecl)]
        private static CreateHandleCallback SyraLorUtilSanityCheckStructUnpacking;
        [DelegateImport("syralor", EntryPoint = "_interop_CreateNameInformation", CallingConvention = CallingConvention.Cdecl)]
        private static GetFileOffsetCallback CreateNameInformation;
        /// <summary>
        /// DeleteNameInformation sits between CreateNameInformation and GetMoreNameInformation. Its
        /// delegate is separate from both, so its parameters may differ from theirs.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_DeleteNameInformation", CallingConvention = CallingConvention.Cdecl)]
        private static DeleteNameInformationDelegate DeleteNameInformation;
        [DelegateImport("syralor", EntryPoint = "_interop_GetMoreNameInformation", CallingConvention = CallingConvention.Cdecl)]
        private static GetMoreNameInformationDelegate GetMoreNameInformation;
        [DelegateImport("syralor", EntryPoint = "_interop_GetNormalizedString", CallingConvention = CallingConvention.Cdecl)]
        private static TransformCallback GetNormalizedString;
        /// <summary>
        /// GetNormalizedString and GetNormalizedStringSet are separate exports with separate
        /// delegate types, so the set variant's signature need not match the single-string one.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_GetNormalizedStringSet", CallingConvention = CallingConvention.Cdecl)]
        private static GetNormalizedStringSetDelegate GetNormalizedStringSet;
        [DelegateImport("syralor", EntryPoint = "_interop_CreateWordLevenshtein", CallingConvention = CallingConvention.Cdecl)]
        private static CreateWordLevenshteinDelegate CreateWordLevenshtein;
        [DelegateImport("syralor", EntryPoint = "_interop_WordLevenshteinGetDistance", CallingConvention = CallingConvention.Cdecl)]
        private static CompareLevenshteinDelegate WordLevenshteinGetDistance;
        /// <summary>
        /// FreeWordLevenshtein is declared after CreateWordLevenshtein and
        /// WordLevenshteinGetDistance. Nothing here ties a created object to its free call.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_FreeWordLevenshtein", CallingConvention = CallingConvention.Cdecl)]
        private static DestroyLevenshteinDelegate FreeWordLevenshtein;
        /// <summary>
        /// SyraLorVMInit is declared far below SyraLorVMCreate and SyraLorVMDestroy. Declaration
        /// order sets no call order, so any sequence among create, init and destroy is up to the
        /// calling code.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLorVMInit", CallingConvention = CallingConvention.Cdecl)]
        private static SyraLorVMInitDelegate SyraLorVMInit;
        [DelegateImport("syralor", EntryPoint = "_interop_SetBufferedReadsDisabled", CallingConvention = CallingConvention.Cdecl)]
        private static SetBufferedReadsDisabledDelegate SetBufferedReadsDisabled;
        /// <summary>
        /// The filesystem exports carry a SyraLor_Filesystem_ prefix that the field names drop. The
        /// prefix must stay in the string or the lookup misses.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLor_Filesystem_GBFS_SetDecompressionCacheSize", CallingConvention = CallingConvention.Cdecl)]
        private static AllocateCallback GbfsSetDecompressionCacheSize;
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLor_Filesystem_GBFS_EnableProfiling", CallingConvention = CallingConvention.Cdecl)]
        private static GbfsEnableProfilingDelegate GbfsEnableProfiling;
        /// <summary>
        /// If this delegate marshals managed arrays or strings, the marshaller pins or copies them
        /// only for the duration of the call. Native code must not keep pointers to such buffers
        /// after it returns.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_SyraLor_Filesystem_GBFS_Decompress", CallingConvention = CallingConvention.Cdecl)]
        private static CopyStringBytesDelegate GbfsDecompress;
    }
}
