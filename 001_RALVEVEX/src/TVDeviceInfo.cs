/*
 * Wraps a native device-capabilities object and forwards each query to Module1, converting enums,
 * booleans and native strings to managed types on the way. The wrapper owns the native pointer:
 * SetCorePointer deletes any pointer already held before storing the new one, and
 * DestroyDeviceInfo deletes it and clears the field. GetIndex and SetIndex touch the native memory
 * directly instead of calling Module1. Dispose(true) is the path that releases the native object.
 */
using System;
using System.Runtime.InteropServices;

namespace RALVEVEX
{

	public class TVDeviceInfo : IDisposable
	{
		private unsafe CTVDeviceInfo* pDeviceInfo;
		public unsafe void SetCorePointer(CTVDeviceInfo* pCore)
		{
			// The caller must not pass the pointer already held, since it is deleted here before
			// being stored again; passing null just releases the current object.
			if (pDeviceInfo != null) {
				Module1.DeleteDeviceInfo(pDeviceInfo, 1u);
			}
			pDeviceInfo = pCore;
		}
		public unsafe CTVDeviceInfo* GetCorePointer()
		{
			return pDeviceInfo;
		}
		public unsafe int GetIndex()
		{
			// Reads the first 32-bit int of the native object; SetIndex writes the same slot, and
			// both dereference without a null check.
			return *(int*)pDeviceInfo;
		}
		public unsafe void SetIndex(int iIndex)
		{
			*(int*)pDeviceInfo = iIndex;
		}
		public unsafe int GetAdapterCount()
		{
			return Module1.TVDeviceInfo_GetAdapterCount(pDeviceInfo);
		}
		public unsafe void SetCurrentAdapter(int iAdapter)
		{
			Module1.TVDeviceInfo_SetCurrentAdapter(pDeviceInfo, iAdapter);
		}
		public unsafe int GetDisplayModeCount()
		{
			return Module1.TVDeviceInfo_GetDisplayModeCount(pDeviceInfo);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsPixelShaderSupported()
		{
			return Module1.TVDeviceInfo_IsPixelShaderSupported(pDeviceInfo);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsVertexShaderSupported()
		{
			return Module1.TVDeviceInfo_IsVertexShaderSupported(pDeviceInfo);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsStencilShadowsSupported()
		{
			return Module1.TVDeviceInfo_IsStencilShadowsSupported(pDeviceInfo);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsBumpmappingSupported()
		{
			return Module1.TVDeviceInfo_IsBumpmappingSupported(pDeviceInfo);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsReflectionSupported()
		{
			return Module1.TVDeviceInfo_IsReflectionSupported(pDeviceInfo);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsDoubleSidedStencilSupported()
		{
			return Module1.TVDeviceInfo_IsDoubleSidedStencilSupported(pDeviceInfo);
		}
		public unsafe float GetMaxPixelShaderVersion()
		{
			return Module1.TVDeviceInfo_GetMaxPixelShaderVersion(pDeviceInfo);
		}
		public unsafe float GetMaxVertexShaderVersion()
		{
			return Module1.TVDeviceInfo_GetMaxVertexShaderVersion(pDeviceInfo);
		}
		public unsafe string GetAdapterName()
		{
			// The native char pointer returned is turned into a managed string by
			// ConvertCharToString; GetDriverName does the same.
			return Module1.ConvertCharToString(Module1.TVDeviceInfo_GetAdapterName(pDeviceInfo));
		}
		public unsafe string GetDriverName()
		{
			return Module1.ConvertCharToString(Module1.TVDeviceInfo_GetDriverName(pDeviceInfo));
		}
		public unsafe int GetAdapterID()
		{
			return Module1.TVDeviceInfo_GetAdapterID(pDeviceInfo);
		}
		public unsafe int GetMaxAnisotropy()
		{
			return Module1.TVDeviceInfo_GetMaxAnisotropy(pDeviceInfo);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsAntialiasingSupported(CONST_TV_MULTISAMPLE_TYPE eMultiSampleNumber)
		{
			// This shorter overload passes false for the windowed flag; the overload below lets
			// the caller choose it.
			return Module1.TVDeviceInfo_IsAntialiasingSupported(pDeviceInfo, (cCONST_TV_MULTISAMPLE_TYPE) eMultiSampleNumber, false);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsAntialiasingSupported(CONST_TV_MULTISAMPLE_TYPE eMultiSampleNumber, [MarshalAs(UnmanagedType.U1)] bool bWindowed)
		{
			return Module1.TVDeviceInfo_IsAntialiasingSupported(pDeviceInfo, (cCONST_TV_MULTISAMPLE_TYPE) eMultiSampleNumber, bWindowed);
		}
		public unsafe int GetMaxMRTCount()
		{
			return Module1.TVDeviceInfo_GetMaxMRTCount(pDeviceInfo);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsRenderSurfaceFormatSupported(int iRenderSurfaceFormat)
		{
			return Module1.TVDeviceInfo_IsRenderSurfaceFormatSupported(pDeviceInfo, iRenderSurfaceFormat);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsDepthTextureSupported()
		{
			return Module1.TVDeviceInfo_IsDepthTextureSupported(pDeviceInfo);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsRawDepthTextureSupported()
		{
			return Module1.TVDeviceInfo_IsRawDepthTextureSupported(pDeviceInfo);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsHardwareShadowmapSupported()
		{
			return Module1.TVDeviceInfo_IsHardwareShadowmapSupported(pDeviceInfo);
		}
		private unsafe void DestroyDeviceInfo()
		{
			// The null check plus clearing the field afterwards make repeated calls, such as a
			// second Dispose, do nothing.
			if (pDeviceInfo != null) {
				Module1.DeleteDeviceInfo(pDeviceInfo, 1u);
			}
			pDeviceInfo = null;
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// With disposing false nothing is released.
			if (disposing) {
				DestroyDeviceInfo();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			// Part of the standard dispose pattern: once Dispose(true) has released the native
			// object, the runtime is told this instance needs no finalization.
			GC.SuppressFinalize(this);
		}
	}
}
