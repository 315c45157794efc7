using System;
using System.Runtime.InteropServices;

namespace RALVEVEX
{

	public class TVDeviceInfo : IDisposable
	{
		/// <summary>
		/// Raw pointer to the native device info; it starts as null and is deleted when it is
		/// replaced or disposed.
		/// </summary>
		private unsafe CTVDeviceInfo* pDeviceInfo;
		/// <summary>
		/// Any pointer already held is deleted before the new one is stored. A caller must not pass
		/// the pointer already held, since it would be deleted and then kept.
		/// </summary>
		public unsafe void SetCorePointer(CTVDeviceInfo* pCore)
		{
			if (pDeviceInfo != null) {
				Module1.DeleteDeviceInfo(pDeviceInfo, 1u);
			}
			pDeviceInfo = pCore;
		}
		public unsafe CTVDeviceInfo* GetCorePointer()
		{
			CTVDeviceInfo* functionReturnValue = pDeviceInfo;
			return functionReturnValue;
		}
		public unsafe int GetIndex()
		{
			int functionReturnValue = 0;
			// The index is the first int of the native object, so this reads native memory at
			// offset zero directly.
			functionReturnValue = (int) *(int*)pDeviceInfo;
			return functionReturnValue;
		}
		public unsafe void SetIndex(int iIndex)
		{
			*(int*)pDeviceInfo = iIndex;
		}
		public unsafe int GetAdapterCount()
		{
			int functionReturnValue = 0;
			int lCount = Module1.GetAdapterCount_XCGetAdapterCountCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = lCount;
			return functionReturnValue;
		}
		/// <summary>
		/// Later adapter queries may depend on the adapter chosen here, so select the adapter
		/// before reading its capabilities.
		/// </summary>
		public unsafe void SetCurrentAdapter(int iAdapter)
		{
			Module1.SetCurrentAdapter_XCSetCurrentAdapterCTVDeviceInfoPointerLong(pDeviceInfo, iAdapter);
		}
		public unsafe int GetDisplayModeCount()
		{
			int functionReturnValue = 0;
			int lCount = Module1.GetDisplayModeCount_XCGetDisplayModeCountCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = lCount;
			return functionReturnValue;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsPixelShaderSupported()
		{
			bool functionReturnValue = false;
			bool bValue = Module1.IsPixelShaderSupported_XCIsPixelShaderSupportedCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = bValue;
			return functionReturnValue;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsVertexShaderSupported()
		{
			bool functionReturnValue = false;
			bool bValue = Module1.IsVertexShaderSupported_XCIsVertexShaderSupportedCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = bValue;
			return functionReturnValue;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsStencilShadowsSupported()
		{
			bool functionReturnValue = false;
			bool bValue = Module1.IsStencilShadowsSupported_XCIsStencilShadowsSupportedCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = bValue;
			return functionReturnValue;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsBumpmappingSupported()
		{
			bool functionReturnValue = false;
			bool bValue = Module1.IsBumpmappingSupported_XCIsBumpmappingSupportedCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = bValue;
			return functionReturnValue;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsReflectionSupported()
		{
			bool functionReturnValue = false;
			bool bValue = Module1.IsReflectionSupported_XCIsReflectionSupportedCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = bValue;
			return functionReturnValue;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsDoubleSidedStencilSupported()
		{
			bool functionReturnValue = false;
			bool bValue = Module1.IsDoubleSidedStencilSupported_XCIsDoubleSidedStencilSupportedCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = bValue;
			return functionReturnValue;
		}
		public unsafe float GetMaxPixelShaderVersion()
		{
			float functionReturnValue = 0;
			float fValue = Module1.GetMaxPixelShaderVersion_XCGetMaxPixelShaderVersionCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = fValue;
			return functionReturnValue;
		}
		public unsafe float GetMaxVertexShaderVersion()
		{
			float functionReturnValue = 0;
			float fValue = Module1.GetMaxVertexShaderVersion_XCGetMaxVertexShaderVersionCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = fValue;
			return functionReturnValue;
		}
		public unsafe string GetAdapterName()
		{
			string functionReturnValue = null;
			// The native string is copied into a managed string, so the result stays valid after
			// the device info is released.
			functionReturnValue = Module1.ConvertCharToString(Module1.GetAdapterName_XCGetAdapterNameCTVDeviceInfoPointer(pDeviceInfo));
			return functionReturnValue;
		}
		public unsafe string GetDriverName()
		{
			string functionReturnValue = null;
			functionReturnValue = Module1.ConvertCharToString(Module1.GetDriverName_XCGetDriverNameCTVDeviceInfoPointer(pDeviceInfo));
			return functionReturnValue;
		}
		public unsafe int GetAdapterID()
		{
			int functionReturnValue = 0;
			int lValue = Module1.GetAdapterID_XCGetAdapterIDCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = lValue;
			return functionReturnValue;
		}
		public unsafe int GetMaxAnisotropy()
		{
			int functionReturnValue = 0;
			int lValue = Module1.GetMaxAnisotropy_XCGetMaxAnisotropyCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = lValue;
			return functionReturnValue;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsAntialiasingSupported(CONST_TV_MULTISAMPLE_TYPE eMultiSampleNumber)
		{
			bool functionReturnValue = false;
			bool bValue = Module1.IsAntialiasingSupported_XCIsAntialiasingSupportedCTVDeviceInfoPointerCONST_TV_MULTISAMPLE_TYPELongBoolean(pDeviceInfo, (cCONST_TV_MULTISAMPLE_TYPE) eMultiSampleNumber, false);
			functionReturnValue = bValue;
			return functionReturnValue;
		}
		/// <summary>
		/// The same native check as the overload above, with the caller choosing windowed or
		/// full-screen.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsAntialiasingSupported(CONST_TV_MULTISAMPLE_TYPE eMultiSampleNumber, [MarshalAs(UnmanagedType.U1)] bool bWindowed)
		{
			bool functionReturnValue = false;
			bool bValue = Module1.IsAntialiasingSupported_XCIsAntialiasingSupportedCTVDeviceInfoPointerCONST_TV_MULTISAMPLE_TYPELongBoolean(pDeviceInfo, (cCONST_TV_MULTISAMPLE_TYPE) eMultiSampleNumber, bWindowed);
			functionReturnValue = bValue;
			return functionReturnValue;
		}
		public unsafe int GetMaxMRTCount()
		{
			int functionReturnValue = 0;
			int lValue = Module1.GetMaxMRTCount_XCGetMaxMRTCountCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = lValue;
			return functionReturnValue;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsRenderSurfaceFormatSupported(int iRenderSurfaceFormat)
		{
			bool functionReturnValue = false;
			bool bValue = Module1.IsRenderSurfaceFormatSupported_XCIsRenderSurfaceFormatSupportedCTVDeviceInfoPointerLong(pDeviceInfo, iRenderSurfaceFormat);
			functionReturnValue = bValue;
			return functionReturnValue;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsDepthTextureSupported()
		{
			bool functionReturnValue = false;
			bool bValue = Module1.IsDepthTextureSupported_XCIsDepthTextureSupportedCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = bValue;
			return functionReturnValue;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsRawDepthTextureSupported()
		{
			bool functionReturnValue = false;
			bool bValue = Module1.IsRawDepthTextureSupported_XCIsRawDepthTextureSupportedCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = bValue;
			return functionReturnValue;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsHardwareShadowmapSupported()
		{
			bool functionReturnValue = false;
			bool bValue = Module1.IsHardwareShadowmapSupported_XCIsHardwareShadowmapSupportedCTVDeviceInfoPointer(pDeviceInfo);
			functionReturnValue = bValue;
			return functionReturnValue;
		}
		/// <summary>
		/// The pointer is cleared after it is deleted, so calling this twice, or calling Dispose
		/// more than once, does not delete it again.
		/// </summary>
		private unsafe void DestroyDeviceInfo()
		{
			if (pDeviceInfo != null) {
				Module1.DeleteDeviceInfo(pDeviceInfo, 1u);
			}
			pDeviceInfo = null;
		}
		/// <summary>
		/// Deletion happens only when disposing is true; there is no finalizer, so forgetting
		/// Dispose leaves the native object alive.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing) {
				DestroyDeviceInfo();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
