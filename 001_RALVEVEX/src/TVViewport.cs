using System;
using System.Runtime.InteropServices;

namespace RALVEVEX
{

	public class TVViewport : IDisposable
	{
		/// <summary>
		/// Raw pointer to the native viewport, owned by this wrapper unless borrowed, and then
		/// deleted when it is replaced or disposed.
		/// </summary>
		private unsafe CTVViewport* pViewport;
		/// <summary>
		/// Set by the getters that wrap a viewport the engine keeps; such a wrapper never deletes it.
		/// </summary>
		internal bool bBorrowed;
		/// <summary>
		/// Any owned viewport already held is deleted before the new pointer is stored. Passing the
		/// pointer already held would leave a deleted pointer stored.
		/// </summary>
		public unsafe void SetCorePointer(CTVViewport* pCore)
		{
			if (pViewport != null && !bBorrowed) {
				Module1.DeleteViewport(pViewport, 1u);
			}
			bBorrowed = false;
			pViewport = pCore;
		}
		public unsafe CTVViewport* GetCorePointer()
		{
			return pViewport;
		}
		public unsafe int GetIndex()
		{
			// The index is the first int of the native viewport, read straight from native memory;
			// it is separate from GetViewportIndex, which goes through a native call.
			return *(int*)pViewport;
		}
		public unsafe void SetIndex(int iIndex)
		{
			*(int*)pViewport = iIndex;
		}
		public unsafe void SetBackgroundColor(int iBackGroundColor)
		{
			Module1.TVViewport_SetBackgroundColor(pViewport, iBackGroundColor);
		}
		public unsafe void SetAutoResize([MarshalAs(UnmanagedType.U1)] bool bAutoResize)
		{
			Module1.TVViewport_SetAutoResize(pViewport, bAutoResize);
		}
		public unsafe IntPtr GetHWND()
		{
			return Module1.TVViewport_GetHWND(pViewport);
		}
		/// <summary>
		/// The managed handle is handed to the engine as a raw HWND, so the window must outlive
		/// this viewport's use of it.
		/// </summary>
		public unsafe void SetHWND(IntPtr hWnd)
		{
			Module1.TVViewport_SetHWND(pViewport, (HWND__*)hWnd.ToPointer());
		}
		/// <summary>
		/// Gives null when no camera is set; otherwise a new wrapper around the native camera each
		/// call.
		/// </summary>
		public unsafe TVCamera GetCamera()
		{
			TVCamera functionReturnValue = null;
			CTVCamera* lObject = Module1.TVViewport_GetCamera(pViewport);
			if (lObject == null)
			{
				functionReturnValue = null;
			}
			else
			{
				functionReturnValue = new RALVEVEX.TVCamera();
				functionReturnValue.SetCorePointer(lObject);
				functionReturnValue.bBorrowed = true;
			}
			return functionReturnValue;
		}
		public unsafe void SetTargetArea(int x, int y, int lWidth, int lHeight)
		{
			Module1.TVViewport_SetTargetArea(pViewport, x, y, lWidth, lHeight);
		}
		public unsafe void Resize()
		{
			Module1.TVViewport_Resize(pViewport);
		}
		/// <summary>
		/// Passing null sends a null camera pointer to the native side rather than being rejected
		/// here.
		/// </summary>
		public unsafe void SetCamera(TVCamera cCameraObject)
		{
			CTVCamera* lCameraObject = null;
			if (cCameraObject != null)
			{
				lCameraObject = cCameraObject.GetCorePointer();
			}
			Module1.TVViewport_SetCamera(pViewport, lCameraObject);
		}
		public unsafe int GetViewportIndex()
		{
			return Module1.TVViewport_GetViewportIndex(pViewport);
		}
		public unsafe void SetViewportIndex(int index)
		{
			Module1.TVViewport_SetViewportIndex(pViewport, index);
		}
		public unsafe int GetWidth()
		{
			return Module1.TVViewport_GetWidth(pViewport);
		}
		public unsafe int GetHeight()
		{
			return Module1.TVViewport_GetHeight(pViewport);
		}
		public unsafe string GetName()
		{
			return Module1.ConvertCharToString(Module1.TVViewport_GetName(pViewport));
		}
		/// <summary>
		/// The pointer is nulled after it is deleted, so repeated Dispose calls do nothing further.
		/// </summary>
		private unsafe void DestroyViewport()
		{
			if (pViewport != null && !bBorrowed) {
				Module1.DeleteViewport(pViewport, 1u);
			}
			pViewport = null;
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing) {
				DestroyViewport();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
