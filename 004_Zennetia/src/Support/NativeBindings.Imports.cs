using System;
using System.Runtime.InteropServices;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Indexes;
using Zennetia.SyraLor.Internal;

namespace Support
{
    /// <summary>
    /// The native imports that the wrappers of NativeBindings.HandlesAndFiles.cs and
    /// NativeBindings.IndexesAndRecords.cs call, each with the delegate type its call needs. Entry
    /// points NativeBindings.cs already imports are called through its fields and not imported
    /// again here.
    /// </summary>
    internal partial class NativeBindings
    {
        /// <summary>
        /// Every import here uses Cdecl, where the caller pops the arguments off the stack.
        /// Declaring another convention for a cdecl export unbalances the stack on 32-bit x86, so
        /// this must match the native export. The trailing error and errorDetail outs are the only
        /// failure channel these signatures have. Check error after each call before trusting a
        /// return value or any other out parameter.
        /// </summary>
        [DelegateImport("syralor", EntryPoint = "_interop_ResolveHandle", CallingConvention = CallingConvention.Cdecl)]
        private static NativeResolveHandleDelegate NativeResolveHandle;
        private delegate System.IntPtr NativeResolveHandleDelegate(System.IntPtr handle, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetHandleCount", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetHandleCountDelegate NativeGetHandleCount;
        private delegate int NativeGetHandleCountDelegate(System.IntPtr handle, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_SetFlag", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSetFlagDelegate NativeSetFlag;
        /// <summary>
        /// A bool is marshalled by default as a 4-byte Win32 BOOL, so the native parameter must
        /// expect that width, not a 1-byte value.
        /// </summary>
        private delegate void NativeSetFlagDelegate(System.IntPtr handle, bool value, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_SetFreeUpMode", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSetFreeUpModeDelegate NativeSetFreeUpMode;
        private delegate void NativeSetFreeUpModeDelegate(System.IntPtr mapper, Zennetia.SyraLor.Internal.MapperFreeUpMode freeUpMode, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_AttachHandle", CallingConvention = CallingConvention.Cdecl)]
        private static NativeAttachHandleDelegate NativeAttachHandle;
        private delegate void NativeAttachHandleDelegate(System.IntPtr target, System.IntPtr source, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_CreateFromBytes", CallingConvention = CallingConvention.Cdecl)]
        private static NativeCreateFromBytesDelegate NativeCreateFromBytes;
        /// <summary>
        /// The array is marshalled as a pointer to its first element and carries no length of its
        /// own. The length argument is all the native side knows, so it must never exceed
        /// data.Length.
        /// </summary>
        private delegate System.IntPtr NativeCreateFromBytesDelegate(byte[] data, int length, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_ReleaseHandle", CallingConvention = CallingConvention.Cdecl)]
        private static NativeReleaseHandleDelegate NativeReleaseHandle;
        private delegate void NativeReleaseHandleDelegate(System.IntPtr handle, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_DuplicateHandle", CallingConvention = CallingConvention.Cdecl)]
        private static NativeDuplicateHandleDelegate NativeDuplicateHandle;
        private delegate System.IntPtr NativeDuplicateHandleDelegate(System.IntPtr handle, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetHandleSize", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetHandleSizeDelegate NativeGetHandleSize;
        private delegate int NativeGetHandleSizeDelegate(System.IntPtr handle, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetNameList", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetNameListDelegate NativeGetNameList;
        /// <summary>
        /// A C# char is a 2-byte UTF-16 unit, so the returned strings are read as 16-bit
        /// characters. The native list must use that width.
        /// </summary>
        private unsafe delegate char** NativeGetNameListDelegate(System.IntPtr handle, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_OpenFile", CallingConvention = CallingConvention.Cdecl)]
        private static NativeOpenFileDelegate NativeOpenFile;
        /// <summary>
        /// The pointer is valid only while the caller keeps the bytes fixed or on the stack for the
        /// whole call. No length travels with it, so the bytes must end the way the native side
        /// expects to find their end.
        /// </summary>
        private unsafe delegate System.IntPtr NativeOpenFileDelegate(byte* pathBytes, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_CloseFile", CallingConvention = CallingConvention.Cdecl)]
        private static NativeCloseFileDelegate NativeCloseFile;
        private delegate void NativeCloseFileDelegate(System.IntPtr file, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_ReadValue", CallingConvention = CallingConvention.Cdecl)]
        private static NativeReadValueDelegate NativeReadValue;
        /// <summary>
        /// The offset is a uint, so a negative int offset cast to it wraps to a large value. For
        /// example, -4 becomes 4,294,967,292.
        /// </summary>
        private delegate uint NativeReadValueDelegate(System.IntPtr file, System.IntPtr buffer, uint offset, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_WriteValue", CallingConvention = CallingConvention.Cdecl)]
        private static NativeWriteValueDelegate NativeWriteValue;
        /// <summary>
        /// The offset here has the same uint wraparound as in ReadValue.
        /// </summary>
        private delegate void NativeWriteValueDelegate(System.IntPtr file, uint offset, int value, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetValueLength", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetValueLengthDelegate NativeGetValueLength;
        private delegate uint NativeGetValueLengthDelegate(System.IntPtr file, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_MeasureText", CallingConvention = CallingConvention.Cdecl)]
        private static NativeMeasureTextDelegate NativeMeasureText;
        /// <summary>
        /// The same pinning rule as the path bytes applies: the text bytes must stay fixed until
        /// the call returns, and no length is passed.
        /// </summary>
        private unsafe delegate uint NativeMeasureTextDelegate(byte* textBytes, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_CreateFeature", CallingConvention = CallingConvention.Cdecl)]
        private static NativeCreateFeatureDelegate NativeCreateFeature;
        private delegate System.IntPtr NativeCreateFeatureDelegate(Zennetia.SyraLor.FeatureInfo info, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_DestroyFeature", CallingConvention = CallingConvention.Cdecl)]
        private static NativeDestroyFeatureDelegate NativeDestroyFeature;
        private delegate void NativeDestroyFeatureDelegate(System.IntPtr feature, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_ConvertTime", CallingConvention = CallingConvention.Cdecl)]
        private static NativeConvertTimeDelegate NativeConvertTime;
        /// <summary>
        /// The value millisecondsSince1970 counts from the Unix epoch. For example, 86,400,000 is
        /// 24 × 3600 × 1000, which is exactly one day after it. The zone is passed by reference, so
        /// the native side reads the caller's struct in place and can change it.
        /// </summary>
        private delegate void NativeConvertTimeDelegate(ref Zennetia.SyraLor.TimeZone zone, long millisecondsSince1970, out long dateTime, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetTimeZone", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetTimeZoneDelegate NativeGetTimeZone;
        /// <summary>
        /// The zone comes back through an out parameter. Its value is meaningful only when error
        /// reports success.
        /// </summary>
        private delegate void NativeGetTimeZoneDelegate(int posix, int localTime, out Zennetia.SyraLor.TimeZone zone, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_BuildArrowPath", CallingConvention = CallingConvention.Cdecl)]
        private static NativeBuildArrowPathDelegate NativeBuildArrowPath;
        /// <summary>
        /// The polyline array is passed as a pointer with no length beside it. The arrowData struct
        /// is passed by reference, so the native call can update the caller's copy.
        /// </summary>
        private delegate System.IntPtr NativeBuildArrowPathDelegate(Zennetia.SyraLor.LatLon[] polyline, int numArrowPoints, int totalNumArrows, float markerSize, ref Zennetia.SyraLor.NativeArrowProperties arrowData, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_FreeArrowPath", CallingConvention = CallingConvention.Cdecl)]
        private static NativeFreeArrowPathDelegate NativeFreeArrowPath;
        private delegate void NativeFreeArrowPathDelegate(System.IntPtr arrowPath, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_ResetState", CallingConvention = CallingConvention.Cdecl)]
        private static NativeResetStateDelegate NativeResetState;
        private delegate void NativeResetStateDelegate(out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_OpenLayer", CallingConvention = CallingConvention.Cdecl)]
        private static NativeOpenLayerDelegate NativeOpenLayer;
        /// <summary>
        /// The name is given as a raw pointer plus a length. The memory it points to must stay
        /// valid and hold at least length units until the call returns.
        /// </summary>
        private delegate System.IntPtr NativeOpenLayerDelegate(System.IntPtr name, int length, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_LinkHandles", CallingConvention = CallingConvention.Cdecl)]
        private static NativeLinkHandlesDelegate NativeLinkHandles;
        private delegate void NativeLinkHandlesDelegate(System.IntPtr mapper, System.IntPtr fileOffset, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_UnlinkHandle", CallingConvention = CallingConvention.Cdecl)]
        private static NativeUnlinkHandleDelegate NativeUnlinkHandle;
        private delegate void NativeUnlinkHandleDelegate(System.IntPtr mapper, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetLinkedHandle", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetLinkedHandleDelegate NativeGetLinkedHandle;
        private delegate System.IntPtr NativeGetLinkedHandleDelegate(System.IntPtr mapper, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetLinkedCount", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetLinkedCountDelegate NativeGetLinkedCount;
        private delegate int NativeGetLinkedCountDelegate(System.IntPtr iterator, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_QueryHandleInfo", CallingConvention = CallingConvention.Cdecl)]
        private static NativeQueryHandleInfoDelegate NativeQueryHandleInfo;
        private delegate void NativeQueryHandleInfoDelegate(System.IntPtr iterator, out System.IntPtr fileOffset, out uint pathwayId, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_SetBuffer", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSetBufferDelegate NativeSetBuffer;
        /// <summary>
        /// The buffer pointer is handed to native code as-is. If the native side keeps it past this
        /// call, the memory must stay allocated and unmoved for as long as it may be used.
        /// </summary>
        private unsafe delegate void NativeSetBufferDelegate(System.IntPtr iterator, void* bufferPointer, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_ClearHandle", CallingConvention = CallingConvention.Cdecl)]
        private static NativeClearHandleDelegate NativeClearHandle;
        private delegate void NativeClearHandleDelegate(System.IntPtr iterator, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_CreateContext", CallingConvention = CallingConvention.Cdecl)]
        private static NativeCreateContextDelegate NativeCreateContext;
        private delegate System.IntPtr NativeCreateContextDelegate(out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_MergeHandles", CallingConvention = CallingConvention.Cdecl)]
        private static NativeMergeHandlesDelegate NativeMergeHandles;
        private delegate void NativeMergeHandlesDelegate(System.IntPtr target, System.IntPtr source, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetVersionCode", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetVersionCodeDelegate NativeGetVersionCode;
        private delegate int NativeGetVersionCodeDelegate(out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_SetSearchPath", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSetSearchPathDelegate NativeSetSearchPath;
        private unsafe delegate void NativeSetSearchPathDelegate(byte* pathBytes, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetStatusCode", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetStatusCodeDelegate NativeGetStatusCode;
        private delegate int NativeGetStatusCodeDelegate(System.IntPtr handle, out GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_SetRange", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSetRangeDelegate NativeSetRange;
        /// <summary>
        /// The source and target are separate handles, and start and end go across as plain ints
        /// with no managed range check.
        /// </summary>
        private delegate void NativeSetRangeDelegate(System.IntPtr target, System.IntPtr source, int start, int end, out GBError error, out System.IntPtr errorDetail);


        [DelegateImport("syralor", EntryPoint = "_interop_SetLibraryPath", CallingConvention = CallingConvention.Cdecl)]
        private static SetLibraryPathNativeDelegate setLibraryPathNative;
        /// <summary>
        /// The index is passed by reference, so the native call can replace the caller's IntPtr.
        /// Read it back after the call rather than reusing the old value.
        /// </summary>
        private unsafe delegate void SetLibraryPathNativeDelegate(ref IntPtr index, byte* _filename, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_GetNativeVersion", CallingConvention = CallingConvention.Cdecl)]
        private static GetNativeVersionNativeDelegate getNativeVersionNative;
        private delegate int GetNativeVersionNativeDelegate(out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_SetAllocInfoHook", CallingConvention = CallingConvention.Cdecl)]
        private static SetAllocInfoHookNativeDelegate setAllocInfoHookNative;
        /// <summary>
        /// A managed delegate handed to native code becomes a function pointer, and that pointer
        /// does not keep the delegate alive. If the native side stores this hook and calls it after
        /// the call returns, the caller must hold its own reference to the delegate for as long as
        /// the hook stays installed. Otherwise the garbage collector may reclaim the delegate and a
        /// later callback lands on freed code.
        /// </summary>
        private delegate void SetAllocInfoHookNativeDelegate(GetAllocInfoDelegate callback, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_SetTrackedAllocHook", CallingConvention = CallingConvention.Cdecl)]
        private static SetTrackedAllocHookNativeDelegate setTrackedAllocHookNative;
        /// <summary>
        /// The same lifetime rule as the allocation-info hook above applies here. Keep a reference
        /// to the callback for as long as the native side may call it.
        /// </summary>
        private delegate void SetTrackedAllocHookNativeDelegate(GetTrackedAllocDelegate callback, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_LookupIndex", CallingConvention = CallingConvention.Cdecl)]
        private static LookupIndexNativeDelegate lookupIndexNative;
        private unsafe delegate int LookupIndexNativeDelegate(int reposNo, byte* _name, int key, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_LookupOffset", CallingConvention = CallingConvention.Cdecl)]
        private static LookupOffsetNativeDelegate lookupOffsetNative;
        private unsafe delegate uint LookupOffsetNativeDelegate(int reposNo, byte* _table, int regionId, uint innerTreeOffset, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_BeginStringSearch", CallingConvention = CallingConvention.Cdecl)]
        private static BeginStringSearchNativeDelegate beginStringSearchNative;
        /// <summary>
        /// The meta struct is passed by reference, so whatever this call writes into it stays in
        /// the caller's copy. ContinueStringSearch takes the same struct by reference, so one meta
        /// value has to be carried from the begin call through every continue call.
        /// </summary>
        private unsafe delegate void BeginStringSearchNativeDelegate(int reposNo, byte* _filename, byte* _prefixStart, byte* _prefixEnd, int regionId, uint innerTreeOffset, ref StringBTreeSearchMeta meta, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_ContinueStringSearch", CallingConvention = CallingConvention.Cdecl)]
        private static ContinueStringSearchNativeDelegate continueStringSearchNative;
        /// <summary>
        /// The response pointer and limit are passed without any managed bounds check. The memory
        /// behind response must be large enough for what the native side writes under that limit.
        /// </summary>
        private unsafe delegate int ContinueStringSearchNativeDelegate(int reposNo, byte* _filename, ref StringBTreeSearchMeta meta, IntPtr response, int limit, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_CountRecords", CallingConvention = CallingConvention.Cdecl)]
        private static CountRecordsNativeDelegate countRecordsNative;
        private unsafe delegate int CountRecordsNativeDelegate(int reposNo, byte* _filename, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_GetRange", CallingConvention = CallingConvention.Cdecl)]
        private static GetRangeNativeDelegate getRangeNative;
        /// <summary>
        /// The start and end values come back through out parameters. They are meaningful only when
        /// error reports success.
        /// </summary>
        private delegate void GetRangeNativeDelegate(IntPtr handle, out int start, out int end, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_GetRangeWithHandle", CallingConvention = CallingConvention.Cdecl)]
        private static GetRangeWithHandleNativeDelegate getRangeWithHandleNative;
        private delegate void GetRangeWithHandleNativeDelegate(IntPtr handle, out int start, out int end, out IntPtr data, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_GetRangeWithData", CallingConvention = CallingConvention.Cdecl)]
        private static GetRangeWithDataNativeDelegate getRangeWithDataNative;
        private delegate void GetRangeWithDataNativeDelegate(IntPtr handle, out int start, out int end, out IntPtr data, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_OpenHandle", CallingConvention = CallingConvention.Cdecl)]
        private static OpenHandleNativeDelegate openHandleNative;
        private delegate IntPtr OpenHandleNativeDelegate(int fileNo, uint offset, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_CloseHandle", CallingConvention = CallingConvention.Cdecl)]
        private static CloseHandleNativeDelegate closeHandleNative;
        private delegate void CloseHandleNativeDelegate(IntPtr handle, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_GetNameInfo", CallingConvention = CallingConvention.Cdecl)]
        private static GetNameInfoNativeDelegate getNameInfoNative;
        /// <summary>
        /// The info struct is filled entirely by the native side through the out parameter.
        /// </summary>
        private delegate void GetNameInfoNativeDelegate(IntPtr handle, out GBMarshalHelper.gb_name_info info, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_SetRecordData", CallingConvention = CallingConvention.Cdecl)]
        private static SetRecordDataNativeDelegate setRecordDataNative;
        /// <summary>
        /// The key and value are raw pointers with one uint length. A negative int cast to it wraps
        /// around, so -1 becomes 4,294,967,295. Check the length before converting.
        /// </summary>
        private delegate void SetRecordDataNativeDelegate(int fileNo, IntPtr key, IntPtr value, uint length, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_UpdateRecordData", CallingConvention = CallingConvention.Cdecl)]
        private static UpdateRecordDataNativeDelegate updateRecordDataNative;
        /// <summary>
        /// The same rules as SetRecordData apply: the pointers must stay valid for the call, and
        /// the uint length must not come from a negative int.
        /// </summary>
        private delegate void UpdateRecordDataNativeDelegate(int fileNo, IntPtr key, IntPtr value, uint length, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_CreateCursor", CallingConvention = CallingConvention.Cdecl)]
        private static CreateCursorNativeDelegate createCursorNative;
        private delegate IntPtr CreateCursorNativeDelegate(IntPtr source, int first, int second, int third, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_CompareHandles2", CallingConvention = CallingConvention.Cdecl)]
        private static CompareHandles2NativeDelegate compareHandles2Native;
        private delegate int CompareHandles2NativeDelegate(IntPtr left, IntPtr right, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_ReleaseCursor", CallingConvention = CallingConvention.Cdecl)]
        private static ReleaseCursorNativeDelegate releaseCursorNative;
        private delegate void ReleaseCursorNativeDelegate(IntPtr cursor, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_ApplyWeights", CallingConvention = CallingConvention.Cdecl)]
        private static ApplyWeightsNativeDelegate applyWeightsNative;
        /// <summary>
        /// The blend delegate becomes a function pointer. If native code may call it after this
        /// call returns, the caller must keep the delegate referenced. The weights array goes as a
        /// pointer to its first element with no count beside it.
        /// </summary>
        private delegate void ApplyWeightsNativeDelegate(IntPtr handle, int[] weights, BlendHandler blend, float factor, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_SetFlag", CallingConvention = CallingConvention.Cdecl)]
        private static SetFlagNativeDelegate setFlagNative;
        /// <summary>
        /// The bool goes across as a 4-byte BOOL, the same as the other flag setters here.
        /// </summary>
        private delegate void SetFlagNativeDelegate(bool enabled, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_SetTimeout", CallingConvention = CallingConvention.Cdecl)]
        private static SetTimeoutNativeDelegate setTimeoutNative;
        private delegate void SetTimeoutNativeDelegate(uint timeout, out GBError delegateError, out IntPtr delegateErrorMessage);

        [DelegateImport("syralor", EntryPoint = "_interop_SetKeyPair", CallingConvention = CallingConvention.Cdecl)]
        private static SetKeyPairNativeDelegate setKeyPairNative;
        /// <summary>
        /// Both arrays go as pointers to their first element with no lengths. Each one must hold as
        /// many bytes as the native side reads from it.
        /// </summary>
        private delegate void SetKeyPairNativeDelegate(byte[] firstKey, byte[] secondKey, out GBError delegateError, out IntPtr delegateErrorMessage);

    
        [DelegateImport("syralor", EntryPoint = "_interop_SearchNamedArea", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSearchNamedAreaDelegate NativeSearchNamedArea;
        /// <summary>
        /// The results and resultSize values come back as a pair. Use results only together with
        /// resultSize, and only after error shows success.
        /// </summary>
        private unsafe delegate void NativeSearchNamedAreaDelegate(out System.IntPtr results, out System.IntPtr resultSize, byte* nameBytes, double tolerance, ref Zennetia.SyraLor.Rectangle area, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_SearchNamedAreaIndexed", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSearchNamedAreaIndexedDelegate NativeSearchNamedAreaIndexed;
        private unsafe delegate void NativeSearchNamedAreaIndexedDelegate(out System.IntPtr results, out System.IntPtr resultSize, byte* nameBytes, uint index, ref Zennetia.SyraLor.Rectangle area, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetAreaBounds", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetAreaBoundsDelegate NativeGetAreaBounds;
        private delegate void NativeGetAreaBoundsDelegate(out System.IntPtr results, out System.IntPtr resultSize, ref Zennetia.SyraLor.Rectangle area, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetAreaExtent", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetAreaExtentDelegate NativeGetAreaExtent;
        private delegate void NativeGetAreaExtentDelegate(out System.IntPtr results, out System.IntPtr resultSize, ref Zennetia.SyraLor.Rectangle area, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_SearchNamedPoint", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSearchNamedPointDelegate NativeSearchNamedPoint;
        /// <summary>
        /// The location is passed by value, so the native side cannot change the caller's LatLon.
        /// </summary>
        private unsafe delegate void NativeSearchNamedPointDelegate(out System.IntPtr results, out System.IntPtr resultSize, byte* nameBytes, double tolerance, Zennetia.SyraLor.LatLon location, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_SearchNamedPointNear", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSearchNamedPointNearDelegate NativeSearchNamedPointNear;
        private unsafe delegate void NativeSearchNamedPointNearDelegate(out System.IntPtr results, out System.IntPtr resultSize, byte* nameBytes, double tolerance, Zennetia.SyraLor.LatLon location, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_SearchNamedPointIndexed", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSearchNamedPointIndexedDelegate NativeSearchNamedPointIndexed;
        private unsafe delegate void NativeSearchNamedPointIndexedDelegate(out System.IntPtr results, out System.IntPtr resultSize, byte* nameBytes, uint index, Zennetia.SyraLor.LatLon location, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_SearchPolygon", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSearchPolygonDelegate NativeSearchPolygon;
        /// <summary>
        /// The ids array is marshalled as a pointer, and idCount is the only length the native side
        /// sees. It must not exceed ids.Length.
        /// </summary>
        private unsafe delegate void NativeSearchPolygonDelegate(out System.IntPtr results, out System.IntPtr resultSize, byte* nameBytes, double tolerance, uint typeMask, uint[] ids, int idCount, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_SearchPolygonWithin", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSearchPolygonWithinDelegate NativeSearchPolygonWithin;
        /// <summary>
        /// The idCount value must not exceed ids.Length, the same as in SearchPolygon.
        /// </summary>
        private unsafe delegate void NativeSearchPolygonWithinDelegate(out System.IntPtr results, out System.IntPtr resultSize, byte* nameBytes, double tolerance, uint typeMask, uint[] ids, int idCount, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_SearchPolygonIndexed", CallingConvention = CallingConvention.Cdecl)]
        private static NativeSearchPolygonIndexedDelegate NativeSearchPolygonIndexed;
        /// <summary>
        /// The idCount value bounds ids here as well. This variant takes no tolerance argument.
        /// </summary>
        private unsafe delegate void NativeSearchPolygonIndexedDelegate(out System.IntPtr results, out System.IntPtr resultSize, byte* nameBytes, uint typeMask, uint[] ids, int idCount, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetAreaCenter", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetAreaCenterDelegate NativeGetAreaCenter;
        private delegate void NativeGetAreaCenterDelegate(out System.IntPtr results, out System.IntPtr resultSize, ref Zennetia.SyraLor.Rectangle area, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetNameCode", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetNameCodeDelegate NativeGetNameCode;
        private unsafe delegate ushort NativeGetNameCodeDelegate(byte* nameBytes, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetNameHash", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetNameHashDelegate NativeGetNameHash;
        private unsafe delegate void NativeGetNameHashDelegate(byte* nameBytes, out ulong hash, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_ReleaseHandleByKey", CallingConvention = CallingConvention.Cdecl)]
        private static NativeReleaseHandleByKeyDelegate NativeReleaseHandleByKey;
        /// <summary>
        /// The key and handle are passed together. The handle value is passed through as-is.
        /// </summary>
        private delegate void NativeReleaseHandleByKeyDelegate(ulong key, System.IntPtr handle, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_CompareHandles", CallingConvention = CallingConvention.Cdecl)]
        private static NativeCompareHandlesDelegate NativeCompareHandles;
        private delegate int NativeCompareHandlesDelegate(System.IntPtr first, System.IntPtr second, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_GetNameLength", CallingConvention = CallingConvention.Cdecl)]
        private static NativeGetNameLengthDelegate NativeGetNameLength;
        private unsafe delegate uint NativeGetNameLengthDelegate(byte* nameBytes, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_CompareNames", CallingConvention = CallingConvention.Cdecl)]
        private static NativeCompareNamesDelegate NativeCompareNames;
        private unsafe delegate int NativeCompareNamesDelegate(byte* firstBytes, byte* secondBytes, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_CompressImage", CallingConvention = CallingConvention.Cdecl)]
        private static NativeCompressImageDelegate NativeCompressImage;
        /// <summary>
        /// The context is passed by reference, so the native call can write back into the caller's
        /// copy. The width and height values describe the memory behind source and destination,
        /// which must stay valid until the call returns.
        /// </summary>
        private delegate void NativeCompressImageDelegate(int width, int height, System.IntPtr source, System.IntPtr destination, int quality, ref Zennetia.SyraLor.ImageUtils.ImageCompressor.CompressionContext context, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_DisposeImageCompressor", CallingConvention = CallingConvention.Cdecl)]
        private static NativeDisposeImageCompressorDelegate NativeDisposeImageCompressor;
        private delegate void NativeDisposeImageCompressorDelegate(Zennetia.SyraLor.ImageUtils.ImageCompressor.CompressionContext context, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_RunMapQuery", CallingConvention = CallingConvention.Cdecl)]
        private static NativeRunMapQueryDelegate NativeRunMapQuery;
        /// <summary>
        /// The option argument is marshalled as a 4-byte BOOL. The query struct is passed by
        /// reference, so the native call can write back into the caller's copy.
        /// </summary>
        private delegate void NativeRunMapQueryDelegate(out IntPoint point, uint first, uint second, bool option, ref Zennetia.SyraLor.MapQuery query, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_QueryGridCell", CallingConvention = CallingConvention.Cdecl)]
        private static NativeQueryGridCellDelegate NativeQueryGridCell;
        /// <summary>
        /// The grid handle, sizes and value all travel with each call, and the result comes back as
        /// the int return value.
        /// </summary>
        private delegate int NativeQueryGridCellDelegate(System.IntPtr grid, int columns, int rows, int width, int height, int value, double factor, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_UpdateGridCell", CallingConvention = CallingConvention.Cdecl)]
        private static NativeUpdateGridCellDelegate NativeUpdateGridCell;
        private delegate void NativeUpdateGridCellDelegate(System.IntPtr grid, int columns, int rows, int width, int height, int value, double factor, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_CreateGridHandle", CallingConvention = CallingConvention.Cdecl)]
        private static NativeCreateGridHandleDelegate NativeCreateGridHandle;
        private delegate System.IntPtr NativeCreateGridHandleDelegate(int columns, int rows, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_DestroyHandle", CallingConvention = CallingConvention.Cdecl)]
        private static NativeDestroyHandleDelegate NativeDestroyHandle;
        private delegate void NativeDestroyHandleDelegate(System.IntPtr handle, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);

        [DelegateImport("syralor", EntryPoint = "_interop_FreeHandle", CallingConvention = CallingConvention.Cdecl)]
        private static NativeFreeHandleDelegate NativeFreeHandle;
        private delegate void NativeFreeHandleDelegate(System.IntPtr handle, out Zennetia.SyraLor.Internal.GBError error, out System.IntPtr errorDetail);
    }
}
