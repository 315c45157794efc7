/*
 * Wraps native index, record, handle and configuration entry points as static methods on the
 * partial NativeBindings class. Every wrapper follows one pattern. It rethrows Settings.LoadError
 * when that is set, and converts any string arguments to pinned NUL-terminated UTF-8 buffers. It
 * then invokes the matching delegate field and passes the returned error code and message pointer
 * to NativeErrorChecker.ThrowIfError, so native failures surface as managed exceptions. Results
 * come back through return values, out parameters, or ref parameters that the native side updates
 * in place, such as the search metadata that BeginStringSearch and ContinueStringSearch share. The
 * private delegate types at the end describe native signatures in the same shape, and each one
 * ends with the out error pair.
 */
namespace Support
{
    using System;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Indexes;
    using Zennetia.SyraLor.Internal;

    partial class NativeBindings
    {
        /// <summary>
        /// Sends a file name to native code together with index by reference, so any new pointer
        /// value the native call writes into index is visible to the caller once this returns.
        /// </summary>
        internal unsafe static void SetLibraryPath(
            ref IntPtr index,
            string fileName)
        {
            // A non-null LoadError is thrown before any delegate is touched, so no native call
            // runs once loading has recorded an error. Throwing the stored instance again resets
            // its stack trace to this point.
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            // Appending '\0' before encoding makes the buffer NUL-terminated for native string
            // reading. For example, "ab" becomes the three bytes 0x61 0x62 0x00, and a character
            // such as é adds two bytes. The terminator also keeps the array at least one byte
            // long, so the pinned pointer is never null. A null fileName concatenates to a lone
            // terminator.
            fixed (byte* _filename = Encoding.UTF8.GetBytes(fileName + '\0'))
            {
                // The native function reports failure through these two out values rather than by
                // throwing, and both are meaningful only after Invoke has returned.
                GBError delegateError;
                IntPtr delegateErrorMessage;
                setLibraryPathNative.Invoke(
                    ref index,
                    _filename,
                    out delegateError,
                    out delegateErrorMessage);
                // Must come after Invoke, because only the call fills the error code and message.
                // A nonzero error here becomes an exception before the method returns.
                NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

            }
        }

        /// <summary>
        /// Returns the integer produced by the native version call. If the error check throws, that
        /// value is discarded and the caller sees only the exception.
        /// </summary>
        internal static int GetNativeVersion()
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = 0;
            GBError delegateError;
            IntPtr delegateErrorMessage;
            // The result is stored before the error check, so a failing call still assigns retVal,
            // but that value never leaves the method.
            retVal = getNativeVersionNative.Invoke(
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);



            return retVal;
        }

        /// <summary>
        /// Registers callback through the native hook setter. If native code stores the marshalled
        /// function pointer, that pointer does not keep the managed delegate alive, so the caller
        /// keeps callback referenced for as long as native code may call it.
        /// </summary>
        internal static void SetAllocInfoHook(
            GetAllocInfoDelegate callback)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            setAllocInfoHookNative.Invoke(
                callback,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Follows the same registration pattern as SetAllocInfoHook for a GetTrackedAllocDelegate,
        /// and the same delegate lifetime rule applies.
        /// </summary>
        internal static void SetTrackedAllocHook(
            GetTrackedAllocDelegate callback)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            setTrackedAllocHookNative.Invoke(
                callback,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Receives result from native code for the link given by linkId and linkNo. Because result
        /// is an out parameter, the native call is what assigns it. An error still throws after
        /// that write.
        /// </summary>
        internal static void GetLinkExtraData(
            FeatureInfo linkId,
            uint linkNo,
            out LinkExtraData result)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            getLinkExtraDataNative.Invoke(
                linkId,
                linkNo,
                out result,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Passes the repository number, a NUL-terminated name and key to the native lookup, and
        /// returns the integer result unchanged. The value is not interpreted here.
        /// </summary>
        internal unsafe static int LookupIndex(
            int reposNo,
            string fileName,
            int key)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = 0;
            // Uses the same terminator and pinning rule as SetLibraryPath. fixed keeps the array
            // from moving during the call, and the pointer is valid only inside this block.
            fixed (byte* _name = Encoding.UTF8.GetBytes(fileName + '\0'))
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                retVal = lookupIndexNative.Invoke(
                    reposNo,
                    _name,
                    key,
                    out delegateError,
                    out delegateErrorMessage);
                NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

            }
            return retVal;
        }

        /// <summary>
        /// Sends a repository number, a name, a region id and an offset, and returns the native
        /// uint result as it is.
        /// </summary>
        internal unsafe static uint LookupOffset(
            int reposNo,
            string fileName,
            int regionId,
            uint innerTreeOffset)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            // The cast gives retVal the type uint to match the native return type. With var, a
            // plain 0 literal would make it an int.
            var retVal = (uint)0;
            fixed (byte* _table = Encoding.UTF8.GetBytes(fileName + '\0'))
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                retVal = lookupOffsetNative.Invoke(
                    reposNo,
                    _table,
                    regionId,
                    innerTreeOffset,
                    out delegateError,
                    out delegateErrorMessage);
                NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

            }
            return retVal;
        }

        /// <summary>
        /// Pins three NUL-terminated UTF-8 strings at once and passes them with a region id, an
        /// offset and meta by reference. ContinueStringSearch later receives the same kind of meta
        /// by reference, so whatever the native side writes into it here can be read and advanced
        /// by later calls.
        /// </summary>
        internal unsafe static void BeginStringSearch(
            int reposNo,
            string fileName,
            string prefixStart,
            string prefixEnd,
            int regionId,
            uint innerTreeOffset,
            ref StringBTreeSearchMeta meta)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            // Stacked fixed statements pin all three arrays for one shared scope. Each string gets
            // its own terminator, so prefixStart "a" and prefixEnd "b" arrive as two separate
            // two-byte buffers.
            fixed (byte* _filename = Encoding.UTF8.GetBytes(fileName + '\0'))
            fixed (byte* _prefixStart = Encoding.UTF8.GetBytes(prefixStart + '\0'))
            fixed (byte* _prefixEnd = Encoding.UTF8.GetBytes(prefixEnd + '\0'))
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                beginStringSearchNative.Invoke(
                    reposNo,
                    _filename,
                    _prefixStart,
                    _prefixEnd,
                    regionId,
                    innerTreeOffset,
                    ref meta,
                    out delegateError,
                    out delegateErrorMessage);
                // The error check runs while all three buffers are still pinned. An exception
                // leaves the fixed block and unpins them normally.
                NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

            }
        }

        /// <summary>
        /// Sends meta by reference together with a raw response pointer and limit, and returns the
        /// native integer result. The response pointer is passed through untouched, so the memory
        /// behind it is whatever the caller supplies.
        /// </summary>
        internal unsafe static int ContinueStringSearch(
            int reposNo,
            string fileName,
            ref StringBTreeSearchMeta meta,
            IntPtr response,
            int limit)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            int retVal = 0;
            // Re-encodes and re-pins the name on each call, because every call needs a fresh
            // pointer. A pointer from an earlier fixed block is no longer valid.
            fixed (byte* _filename = Encoding.UTF8.GetBytes(fileName + '\0'))
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;
                retVal = continueStringSearchNative.Invoke(
                    reposNo,
                    _filename,
                    ref meta,
                    response,
                    limit,
                    out delegateError,
                    out delegateErrorMessage);
                NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

            }
            return retVal;
        }

        /// <summary>
        /// Returns the native integer for the given repository and name, converting the name the
        /// same way as the other string wrappers.
        /// </summary>
        internal unsafe static int CountRecords(
            int reposNo,
            string fileName)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            int retVal = 0;
            fixed (byte* _filename = Encoding.UTF8.GetBytes(fileName + '\0'))
            {
                GBError delegateError;
                IntPtr delegateErrorMessage;

                retVal = countRecordsNative.Invoke(
                    reposNo,
                    _filename,
                    out delegateError,
                    out delegateErrorMessage);
                NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

            }
            return retVal;
        }

        /// <summary>
        /// Receives two integers for handle through out parameters. If the error check throws, the
        /// caller never sees start and end, even though the native call assigned them.
        /// </summary>
        internal static void GetRange(
            IntPtr handle,
            out int start,
            out int end)
        {
            if (Settings.LoadError != null)
    
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            getRangeNative.Invoke(
                handle,
                out start,
                out end,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);
        }

        /// <summary>
        /// Works like GetRange and also returns a pointer in data. Nothing here frees or takes
        /// ownership of that pointer.
        /// </summary>
        internal static void GetRangeWithHandle(
            IntPtr handle,
            out int start,
            out int end,
            out IntPtr data)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            getRangeWithHandleNative.Invoke(
                handle,
                out start,
                out end,
                out data,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Has the same parameters as GetRangeWithHandle but invokes a separate delegate field,
        /// getRangeWithDataNative.
        /// </summary>
        internal static void GetRangeWithData(
            IntPtr handle,
            out int start,
            out int end,
            out IntPtr data)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            getRangeWithDataNative.Invoke(
                handle,
                out start,
                out end,
                out data,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Takes no arguments and returns the pointer produced by the
        /// SyraLorUtilSanityCheckStructUnpacking delegate, after the usual load and error checks.
        /// </summary>
        internal static IntPtr CreateHandle()
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            // default initialises retVal to IntPtr.Zero, and the Invoke result then overwrites it.
            IntPtr retVal = default; GBError delegateError;
            IntPtr delegateErrorMessage;
            retVal = SyraLorUtilSanityCheckStructUnpacking.Invoke(
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);



            return retVal;
        }

        /// <summary>
        /// Returns the native pointer for fileNo and offset. Managed code treats it as an opaque
        /// IntPtr and passes it back to other wrappers here.
        /// </summary>
        internal static IntPtr OpenHandle(
            int fileNo,
            uint offset)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            IntPtr retVal = default; GBError delegateError;
            IntPtr delegateErrorMessage;
            retVal = openHandleNative.Invoke(
                fileNo,
                offset,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);



            return retVal;
        }

        /// <summary>
        /// Passes handle to the native close entry point. The IntPtr is passed by value, so the
        /// caller's variable still holds the same address after this returns.
        /// </summary>
        internal static void CloseHandle(IntPtr handle)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            closeHandleNative.Invoke(
                handle,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Receives a GBMarshalHelper.gb_name_info for handle through an out parameter, after the
        /// native call and before the error check.
        /// </summary>
        internal static void GetNameInfo(
            IntPtr handle,
            out GBMarshalHelper.gb_name_info info)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            getNameInfoNative.Invoke(
                handle,
                out info,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Hands raw key and value pointers plus a length to native code for fileNo. Neither
        /// pointer is read or checked here, and the memory they reference must stay valid until the
        /// call returns.
        /// </summary>
        internal static void SetRecordData(
            int fileNo,
            IntPtr key,
            IntPtr value,
            uint length)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            setRecordDataNative.Invoke(
                fileNo,
                key,
                value,
                length,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Has the same argument shape as SetRecordData but invokes a separate native entry point,
        /// updateRecordDataNative.
        /// </summary>
        internal static void UpdateRecordData(
            int fileNo,
            IntPtr key,
            IntPtr value,
            uint length)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            updateRecordDataNative.Invoke(
                fileNo,
                key,
                value,
                length,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Passes source and three integers to native code and returns the resulting pointer as an
        /// opaque IntPtr.
        /// </summary>
        internal static IntPtr CreateCursor(
            IntPtr source,
            int first,
            int second,
            int third)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            IntPtr retVal = default; GBError delegateError;
            IntPtr delegateErrorMessage;
            retVal = createCursorNative.Invoke(
                source,
                first,
                second,
                third,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);



            return retVal;
        }

        /// <summary>
        /// Returns the native int for left and right exactly as produced, with no mapping to other
        /// values.
        /// </summary>
        internal static int CompareHandles2(
            IntPtr left,
            IntPtr right)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            var retVal = 0;
            GBError delegateError;
            IntPtr delegateErrorMessage;
            retVal = compareHandles2Native.Invoke(
                left,
                right,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);



            return retVal;
        }

        /// <summary>
        /// Passes cursor back to native code. As with CloseHandle, the caller's copy of the pointer
        /// is left unchanged.
        /// </summary>
        internal static void ReleaseCursor(IntPtr cursor)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            releaseCursorNative.Invoke(
                cursor,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Forwards handle, a managed int array, a BlendHandler delegate and factor in one call. If
        /// native code keeps blend beyond the call, the delegate lifetime rule from the hook
        /// setters applies.
        /// </summary>
        internal static void ApplyWeights(
            IntPtr handle,
            int[] weights,
            BlendHandler blend,
            float factor)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            applyWeightsNative.Invoke(
                handle,
                weights,
                blend,
                factor,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Forwards a single bool to native code through the usual load and error checks.
        /// </summary>
        internal static void SetFlag(bool enabled)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            setFlagNative.Invoke(
                enabled,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Forwards timeout to native code as a uint, with no range check in this wrapper.
        /// </summary>
        internal static void SetTimeout(
            uint timeout)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            setTimeoutNative.Invoke(
                timeout,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Takes no arguments and invokes the NativeResetState delegate field, then checks the
        /// error pair.
        /// </summary>
        internal static void ResetState()
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            NativeResetState.Invoke(
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Passes both byte arrays as they are. No separate length values are sent with them in
        /// this call.
        /// </summary>
        internal static void SetKeyPair(
            byte[] firstKey,
            byte[] secondKey)
        {
            if (Settings.LoadError != null)
                throw Settings.LoadError;

            GBError delegateError;
            IntPtr delegateErrorMessage;
            setKeyPairNative.Invoke(
                firstKey,
                secondKey,
                out delegateError,
                out delegateErrorMessage);
            NativeErrorChecker.ThrowIfError(delegateError, delegateErrorMessage);

        }

        /// <summary>
        /// Has the same argument shape as SetLibraryPath's call: index by reference and a pinned
        /// NUL-terminated name pointer. NativeType attributes on these private delegate types
        /// record the native parameter types.
        /// </summary>
        private unsafe delegate void OpenIndexCallback(
            [NativeType("RSTREE")] ref IntPtr index,
            byte* _name,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// Returns a uint, whereas GetNativeVersion receives an int from its delegate field.
        /// </summary>
        private delegate uint GetVersionCallback(
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// Has the same inputs as OpenHandle, a file number and a uint offset, and returns a raw
        /// pointer.
        /// </summary>
        private delegate System.IntPtr GetFileOffsetCallback(
            int fileNo,
            uint rawOffset,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        private delegate void AllocateCallback(
            uint size,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        private delegate int GetLastErrorCallback(
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        private delegate int GetBitmapCallback(
            [NativeType("HBITMAP")] IntPtr bitmap,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        private delegate uint GetFileHandleCallback(
            [NativeType("GBFSFileHandle*")] IntPtr file,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// _buffer is an untyped pointer paired with buffersize by reference, so native code can
        /// report a size back through the same variable.
        /// </summary>
        private unsafe delegate void GetRectangleCallback(
            ref Rectangle rect,
            void* _buffer,
            ref Int32 buffersize,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// Times cross the boundary as Int64 values tagged OS_TIME_T. The timezone goes in by
        /// reference, and the converted time comes back in result.
        /// </summary>
        private delegate void ConvertTimeCallback(
            ref Zennetia.SyraLor.TimeZone timezone,
	        [NativeType("OS_TIME_T")] Int64 atTime,
	        [NativeType("OS_TIME_T")] out Int64 result,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// Returns two native pointers through out parameters, tagged as a query handle and a
        /// linked list of native features, for a table name pointer, a simpMeters value and a
        /// rectangle.
        /// </summary>
        private unsafe delegate void QueryRectCallback(
            [NativeType("QueryHandle*")] out IntPtr handle,
            [NativeType("LinkedList<NativeFeature*>*")] out IntPtr results,
            byte* _table,
            double simpMeters,
            ref Rectangle rect,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// Has the same outputs as QueryRectCallback but takes a LatLon value instead of a
        /// rectangle by reference.
        /// </summary>
        private unsafe delegate void QueryLocationCallback(
            [NativeType("QueryHandle*")] out IntPtr handle,
            [NativeType("LinkedList<NativeFeature*>*")] out IntPtr results,
            byte* _table,
            double simpMeters,
            LatLon loc,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// _input is tagged const char*, so it expects a NUL-terminated buffer like the ones built
        /// by the string wrappers above. The parsed value comes back as a UInt64.
        /// </summary>
        private unsafe delegate void ParseInputCallback(
            [NativeType("const char*")] byte* _input,
            out UInt64 output,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// offsets is an array with a separate count argument, so the native side receives the
        /// element count explicitly rather than from the array itself.
        /// </summary>
        private unsafe delegate void QueryResultsCallback(
            [NativeType("QueryHandle*")] out IntPtr handle,
            [NativeType("LinkedList<NativeFeature*>*")] out IntPtr results,
            byte* _table,
            double simpMeters,
            uint fileNum,
            uint[] offsets,
            int count,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        private delegate int FileStatusCallback(
            uint file_no,
            uint fakeZip,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        private delegate IntPtr GetBKTreeCallback(
            [NativeType("BKTreeAndFile*")] IntPtr bktree,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// Both strings travel as raw pointers. outputLength accompanies the writable output
        /// pointer tagged char*.
        /// </summary>
        private delegate void TransformCallback(
            int fileNo,
            [NativeType("const char*")] IntPtr input,
            [NativeType("char*")] IntPtr output,
            uint outputLength,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// Its parameter order matches the arguments BeginStringSearch passes: three byte pointers,
        /// region id, offset, then meta by reference.
        /// </summary>
        private unsafe delegate void SearchBTreeCallback(
            int reposNo, 
            byte* _filename, 
            byte* _prefixStart, 
            byte* _prefixEnd, 
            int regionId, 
            uint innerTreeOffset, 
            ref StringBTreeSearchMeta meta, 
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// MarshalHint marks logCb as a function pointer. The delegate lifetime rule from the hook
        /// setters applies if native code keeps it.
        /// </summary>
        private delegate void SetLogCallback(
            [MarshalHint(UnmanagedType.FunctionPtr)] 
            DebugLogTypes.DebugLogCallback logCb,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        private delegate void InitializeCallback(
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// Has the same shape as the call inside CreateHandle: no inputs, and an IntPtr result.
        /// </summary>
        private delegate IntPtr CreateHandleCallback(
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// Takes a UInt64 and a writable char* pointer. No buffer length is part of this signature.
        /// </summary>
        private unsafe delegate void FormatOutputCallback(
            UInt64 input,
            [NativeType("char*")] IntPtr output,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        private delegate void GetStreetLinkCallback(
            FeatureInfo linkid,
            uint linkno,
            ref UnmanagedStreetLink result,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// Passes a map pointer tagged gbmap_t* together with a disposing flag.
        /// </summary>
        private delegate void DisposeMapCallback(
            [NativeType("gbmap_t*")] IntPtr map,
            bool disposing,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        private delegate IntPtr GetMapperCallback(
            [NativeType("gbmap_t*")] IntPtr mapper_data,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

        /// <summary>
        /// Takes two integers, a file number and a country value, and returns a raw pointer.
        /// </summary>
        private delegate IntPtr OpenFileCallback(
            int fileNo,
            int country,
            out GBError delegateError,
            out IntPtr delegateErrorMessage);

    }
}
