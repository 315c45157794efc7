/*
 * Forwards calls to native entry points held in delegate fields, passing arguments through
 * unchanged and returning the native result or out values as they come back. Every wrapper first
 * reads the shared static Settings.LoadError: when it holds an exception, that exception is thrown
 * and no native call is made. Otherwise the delegate runs with two trailing out parameters, a
 * GBError code and an IntPtr detail, which NativeErrorChecker.CheckErrors receives before anything
 * is returned. String arguments become null-terminated UTF-8 bytes pinned only for the call, and
 * handles travel as raw IntPtr values with no call order checked.
 */
namespace Support
{
	using Zennetia.SyraLor;
	using Zennetia.SyraLor.Internal;
	using System.Text;
	using System.Runtime.InteropServices;
	using Marshal = System.Runtime.InteropServices.Marshal;
	using System;

    
	internal partial class NativeBindings {
		/// <summary>
		/// The IntPtr from NativeResolveHandle is returned as is; nothing here compares it with
		/// IntPtr.Zero or wraps it, so deciding what it means and when it is released stays with
		/// the caller.
		/// </summary>
		internal static System.IntPtr ResolveHandle(System.IntPtr handle) {
			// Because every wrapper repeats this null test, a recorded setup exception surfaces at
			// whichever wrapper happens to run first.
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				System.IntPtr result;
				result = new System.IntPtr();
				GBError error;
				System.IntPtr errorDetail;
				result = NativeResolveHandle.Invoke(handle, out error, out errorDetail);
				// CheckErrors runs before the return, so the caller only gets result after the
				// error code and detail have been handed over; returning first would pass back the
				// value of a failed call without that step.
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				// Throwing the stored exception object again replaces its stack trace with this
				// throw site, and every later call throws that same instance.
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// The count is returned exactly as reported; no range check is made, so a negative value
		/// would reach the caller unchanged.
		/// </summary>
		internal static int GetHandleCount(System.IntPtr handle) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				int result = 0;
				GBError error;
				System.IntPtr errorDetail;
				result = NativeGetHandleCount.Invoke(handle, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// How the bool crosses to native code depends on the NativeSetFlag delegate declaration,
		/// not on this wrapper.
		/// </summary>
		internal static void SetFlag(System.IntPtr handle, bool value) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeSetFlag.Invoke(handle, value, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// The enum is passed without validation, so a value cast from an undefined integer reaches
		/// the native side unchanged.
		/// </summary>
		internal static void SetFreeUpMode(System.IntPtr mapper, Zennetia.SyraLor.Internal.MapperFreeUpMode freeUpMode) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeSetFreeUpMode.Invoke(mapper, freeUpMode, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// Arguments keep the target-then-source order in the native call; a call site that swaps
		/// them is not detected here.
		/// </summary>
		internal static void AttachHandle(System.IntPtr target, System.IntPtr source) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeAttachHandle.Invoke(target, source, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// length travels separately from data and is never compared with data.Length, so callers
		/// must keep it within the array; for example, a 16-byte array with length 8 tells the
		/// native side 8.
		/// </summary>
		internal static System.IntPtr CreateFromBytes(byte[] data, int length) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				System.IntPtr result;
				result = new System.IntPtr();
				GBError error;
				System.IntPtr errorDetail;
				result = NativeCreateFromBytes.Invoke(data, length, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// No state is kept here, so releasing the same handle twice is not stopped by this
		/// wrapper.
		/// </summary>
		internal static void ReleaseHandle(System.IntPtr handle) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeReleaseHandle.Invoke(handle, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// Like ResolveHandle, the returned pointer comes back unwrapped and unchecked.
		/// </summary>
		internal static System.IntPtr DuplicateHandle(System.IntPtr handle) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				System.IntPtr result;
				result = new System.IntPtr();
				GBError error;
				System.IntPtr errorDetail;
				result = NativeDuplicateHandle.Invoke(handle, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		internal static int GetHandleSize(System.IntPtr handle) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				int result = 0;
				GBError error;
				System.IntPtr errorDetail;
				result = NativeGetHandleSize.Invoke(handle, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// The char** is returned exactly as received; nothing here copies the strings, counts the
		/// entries or frees the list. C# char is a 16-bit unit, so the pointer is typed as arrays
		/// of UTF-16 units.
		/// </summary>
		internal static unsafe char** GetNameList(System.IntPtr handle) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				char** result = null;
				GBError error;
				System.IntPtr errorDetail;
				result = NativeGetNameList.Invoke(handle, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// The callback goes to SetGetPostcodeSplitterFunction. Marshalling turns it into a
		/// function pointer that does not keep the delegate alive, so if the native side holds on
		/// to it, the caller must keep a reference for as long as it may be called.
		/// </summary>
		internal static void ApplyOptions(PostcodeLookup.NativeLookupDelegate callback) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				SetGetPostcodeSplitterFunction.Invoke(callback, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// path is encoded as UTF-8 with '\0' appended: "a/b" yields the 4 bytes 61 2F 62 00, and
		/// "é" yields 3 bytes. string.Concat treats a null path as empty, so null becomes the
		/// terminator alone.
		/// </summary>
		internal static unsafe System.IntPtr OpenFile(string path) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				System.IntPtr result;
				result = new System.IntPtr();
				// fixed pins the array only until the closing brace, so the pointer is valid for
				// this native call alone and must not be kept by the native side afterwards.
				fixed (byte* pathBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(path, '\0')))
				{
					GBError error;
					System.IntPtr errorDetail;
					result = NativeOpenFile.Invoke(pathBytes, out error, out errorDetail);
					NativeErrorChecker.CheckErrors(error, errorDetail);
				}
				// Leaving the block unpins the bytes but does not affect result, which holds only
				// the native return value.
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		internal static void CloseFile(System.IntPtr file) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeCloseFile.Invoke(file, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// buffer is an untyped pointer with no length, so how much room it needs is set by the
		/// native side and not checked here; the unsigned offset rules out negative values.
		/// </summary>
		internal static uint ReadValue(System.IntPtr file, System.IntPtr buffer, uint offset) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				uint result = 0;
				GBError error;
				System.IntPtr errorDetail;
				result = NativeReadValue.Invoke(file, buffer, offset, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// The native call receives file, offset and value in the same order as this method's
		/// parameters.
		/// </summary>
		internal static void WriteValue(System.IntPtr file, uint offset, int value) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeWriteValue.Invoke(file, offset, value, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		internal static uint GetValueLength(System.IntPtr file) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				uint result = 0;
				GBError error;
				System.IntPtr errorDetail;
				result = NativeGetValueLength.Invoke(file, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// Same null-terminated UTF-8 conversion as OpenFile; "héllo" becomes 7 bytes, since é
		/// takes 2 and the terminator adds 1. The uint result is returned unchanged.
		/// </summary>
		internal static unsafe uint MeasureText(string text) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				uint result = 0;
				fixed (byte* textBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(text, '\0')))
				{
					GBError error;
					System.IntPtr errorDetail;
					result = NativeMeasureText.Invoke(textBytes, out error, out errorDetail);
					NativeErrorChecker.CheckErrors(error, errorDetail);
				}
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// The value returned is whatever SyraLorGetVersion yields, the only native call this
		/// method makes; it takes no handle.
		/// </summary>
		internal static uint GetLastStatus() {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				uint result = 0;
				GBError error;
				System.IntPtr errorDetail;
				result = SyraLorGetVersion.Invoke(out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// Same lifetime rule as ApplyOptions: the caller must keep the delegate referenced while
		/// the native side may still call it.
		/// </summary>
		internal static void SetDebugLogCallback(DebugLogTypes.DebugLogCallback callback) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				InitLogFunction.Invoke(callback, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// Same lifetime rule as ApplyOptions applies to stackTraceDelegate.
		/// </summary>
		internal static void SetStackExtractor(Zennetia.SyraLor.GBMarshalHelper.ExtractStackDelegate stackTraceDelegate) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				RegisterStackExtractor.Invoke(stackTraceDelegate, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// info is marshalled according to the delegate's declaration of FeatureInfo; the new
		/// pointer is returned unwrapped.
		/// </summary>
		internal static System.IntPtr CreateFeature(Zennetia.SyraLor.FeatureInfo info) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				System.IntPtr result;
				result = new System.IntPtr();
				GBError error;
				System.IntPtr errorDetail;
				result = NativeCreateFeature.Invoke(info, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		internal static void DestroyFeature(System.IntPtr feature) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeDestroyFeature.Invoke(feature, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// zone goes by ref, so the native call may change the caller's copy. dateTime is assigned
		/// only by the delegate's out parameter; the throw branch never has to assign it.
		/// </summary>
		internal static void ConvertTime(ref Zennetia.SyraLor.TimeZone zone, long millisecondsSince1970, out long dateTime) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeConvertTime.Invoke(ref zone, millisecondsSince1970, out dateTime, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// Both ints pass through unchanged, and zone is filled solely through the delegate's out
		/// parameter.
		/// </summary>
		internal static void GetTimeZone(int posix, int localTime, out Zennetia.SyraLor.TimeZone zone) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeGetTimeZone.Invoke(posix, localTime, out zone, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// numArrowPoints and totalNumArrows are not compared with polyline.Length here, and
		/// arrowData goes by ref, so the native call may change the caller's struct.
		/// </summary>
		internal static System.IntPtr BuildArrowPath(Zennetia.SyraLor.LatLon[] polyline, int numArrowPoints, int totalNumArrows, float markerSize, ref Zennetia.SyraLor.NativeArrowProperties arrowData) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				System.IntPtr result;
				result = new System.IntPtr();
				GBError error;
				System.IntPtr errorDetail;
				result = NativeBuildArrowPath.Invoke(polyline, numArrowPoints, totalNumArrows, markerSize, ref arrowData, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		internal static void FreeArrowPath(System.IntPtr arrowPath) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeFreeArrowPath.Invoke(arrowPath, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// The names struct is passed by ref to GetStreetBasenames, so any filling happens in the
		/// caller's own variable.
		/// </summary>
		internal static void GetFeatureNames(Zennetia.SyraLor.FeatureInfo info, ref Zennetia.SyraLor.GBMarshalHelper.Names names) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				GetStreetBasenames.Invoke(info, ref names, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// Takes no arguments and calls NativeResetState; only the error pair comes back.
		/// </summary>
		internal static void ResetState2() {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeResetState.Invoke(out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// name is already a native pointer with an explicit length; unlike OpenFile, no encoding
		/// or terminator is added here.
		/// </summary>
		internal static System.IntPtr OpenLayer(System.IntPtr name, int length) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				System.IntPtr result;
				result = new System.IntPtr();
				GBError error;
				System.IntPtr errorDetail;
				result = NativeOpenLayer.Invoke(name, length, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// Both pointers pass through unchecked in mapper-then-fileOffset order.
		/// </summary>
		internal static void LinkHandles(System.IntPtr mapper, System.IntPtr fileOffset) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeLinkHandles.Invoke(mapper, fileOffset, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		internal static void UnlinkHandle(System.IntPtr mapper) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeUnlinkHandle.Invoke(mapper, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// The linked pointer is returned unwrapped, the same way as the other IntPtr results.
		/// </summary>
		internal static System.IntPtr GetLinkedHandle(System.IntPtr mapper) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				System.IntPtr result;
				result = new System.IntPtr();
				GBError error;
				System.IntPtr errorDetail;
				result = NativeGetLinkedHandle.Invoke(mapper, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		internal static int GetLinkedCount(System.IntPtr iterator) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				int result = 0;
				GBError error;
				System.IntPtr errorDetail;
				result = NativeGetLinkedCount.Invoke(iterator, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// Both out values come from the single native call; on the LoadError path neither is set,
		/// because the method throws.
		/// </summary>
		internal static void QueryHandleInfo(System.IntPtr iterator, out System.IntPtr fileOffset, out uint pathwayId) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeQueryHandleInfo.Invoke(iterator, out fileOffset, out pathwayId, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// Nothing is pinned here, so buffer must already point at fixed or unmanaged memory for
		/// the call.
		/// </summary>
		internal static unsafe void SetBuffer(System.IntPtr iterator, uint* buffer) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				// The cast changes only the pointer type; the address is the same.
				void* bufferPointer = (void*)buffer;
				GBError error;
				System.IntPtr errorDetail;
				NativeSetBuffer.Invoke(iterator, bufferPointer, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		internal static void ClearHandle(System.IntPtr iterator) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeClearHandle.Invoke(iterator, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		internal static System.IntPtr CreateContext() {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				System.IntPtr result;
				result = new System.IntPtr();
				GBError error;
				System.IntPtr errorDetail;
				result = NativeCreateContext.Invoke(out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		internal static void MergeHandles(System.IntPtr target, System.IntPtr source) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeMergeHandles.Invoke(target, source, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		internal static int GetVersionCode() {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				int result = 0;
				GBError error;
				System.IntPtr errorDetail;
				result = NativeGetVersionCode.Invoke(out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// Pinned and terminated as in OpenFile; nothing is returned apart from what CheckErrors
		/// does with the error pair.
		/// </summary>
		internal static unsafe void SetSearchPath(string path) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				fixed (byte* pathBytes = System.Text.Encoding.UTF8.GetBytes(string.Concat(path, '\0')))
				{
					GBError error;
					System.IntPtr errorDetail;
					NativeSetSearchPath.Invoke(pathBytes, out error, out errorDetail);
					NativeErrorChecker.CheckErrors(error, errorDetail);
				}
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		internal static int GetStatusCode(System.IntPtr handle) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				int result = 0;
				GBError error;
				System.IntPtr errorDetail;
				result = NativeGetStatusCode.Invoke(handle, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
				return result;
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
		
		/// <summary>
		/// start and end are not validated or ordered here; for example, start 5 and end 2 reach
		/// the native call as given.
		/// </summary>
		internal static void SetRange(System.IntPtr target, System.IntPtr source, int start, int end) {
			if (Zennetia.SyraLor.Settings.LoadError == null) {
				GBError error;
				System.IntPtr errorDetail;
				NativeSetRange.Invoke(target, source, start, end, out error, out errorDetail);
				NativeErrorChecker.CheckErrors(error, errorDetail);
			} else {
				throw Zennetia.SyraLor.Settings.LoadError;
			}
		}
	}
}
