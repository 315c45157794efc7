/*
 * Wraps a native camera factory pointer and turns the native camera pointers it returns into
 * TVCamera objects. CreateCamera hands back a plain wrapper, while the lookups by index, by name
 * and for the default camera set bBorrowed on the wrapper; a zero pointer from the native side
 * gives null. Names pass through Module1.ConvertStringToChar and the buffer goes to Module1.delete
 * after the native call. The factory pointer is owned like the atmosphere one: SetCorePointer
 * deletes any previous object, Dispose deletes and zeroes it.
 */
using System;
using System.Runtime.InteropServices;

namespace RALVEVEX
{
public class TVCameraFactory:IDisposable
    {
	private unsafe CTVCameraFactory* pCameraFactory;

    public unsafe void SetCorePointer(CTVCameraFactory* pCore)
    {
		// The field is not zeroed between delete and assignment; the assignment right after
		// overwrites it.
		if (this.pCameraFactory!=(CTVCameraFactory*)(0))
		{
			Module1.delete(this.pCameraFactory);
		}
			
		this.pCameraFactory = pCore;
    }

	public unsafe CTVCameraFactory* GetCorePointer()
	{
		return this.pCameraFactory;
	}
	
	public unsafe int GetIndex()
	{
		return *(int*)this.pCameraFactory;
	}
	
	public unsafe void SetIndex(int iIndex)
	{
		*(int*)this.pCameraFactory = iIndex;
	}

	public unsafe TVCamera CreateCamera()
	{
		TVCamera camera = null;
		{
			CTVCamera* Cam = null;
			// A zero name pointer is passed, so this overload sends no name to the native side.
			if ((Cam = Module1.Main_TVCameraFactory_CreateCamera(this.pCameraFactory,(sbyte*)(0))) != (CTVCamera*)(0))
			{
				camera = new TVCamera();
				camera.SetCorePointer(Cam);
			}
			return camera;
		}
	}

	public unsafe TVCamera CreateCamera(string sName)
	{
		sbyte* szName;
		TVCamera camera = null;
		szName = Module1.ConvertStringToChar(sName);
		{
			CTVCamera* Cam = null;
			if ((Cam = Module1.Main_TVCameraFactory_CreateCamera(this.pCameraFactory,szName)) != (CTVCamera*)(0))
			{
				camera = new TVCamera();
				camera.SetCorePointer(Cam);
			}
			// The converted name is freed after the native call whether or not a camera came back.
			if (szName != (sbyte*)(0))
			{
				Module1.delete(szName);
				szName = (sbyte*)(0);
			}
			return camera;
		}
	}

	public unsafe TVCamera GetCamera(int iCamIndex)
	{
		TVCamera camera = null;
		{
			CTVCamera* Cam = null;
			if ((Cam = Module1.Main_TVCameraFactory_GetCamera(this.pCameraFactory,iCamIndex)) != (CTVCamera*)(0))
			{
				camera = new TVCamera();
				camera.SetCorePointer(Cam);
				// Marked borrowed, unlike cameras returned by CreateCamera.
				camera.bBorrowed = true;
			}
			return camera;
		}
	}

	public unsafe TVCamera GetCameraByName(string sName)
	{
		sbyte* szName;
		TVCamera camera = null;
		szName = Module1.ConvertStringToChar(sName);
		{
			CTVCamera* Cam = null;
			if ((Cam = Module1.Main_TVCameraFactory_GetCameraByName(this.pCameraFactory,szName)) != (CTVCamera*)(0))
			{
				camera = new TVCamera();
				camera.SetCorePointer(Cam);
				camera.bBorrowed = true;
			}
			if (szName != (sbyte*)(0))
			{
				Module1.delete(szName);
				szName = (sbyte*)(0);
			}
			return camera;
		}
	}

	public unsafe TVCamera GetDefaultCamera()
	{
		TVCamera camera = null;
		{
			CTVCamera* Cam = null;
			if ((Cam = Module1.Main_TVCameraFactory_GetDefaultCamera(this.pCameraFactory)) != (CTVCamera*)(0))
			{
				camera = new TVCamera();
				camera.SetCorePointer(Cam);
				camera.bBorrowed = true;
			}
			return camera;
		}
	}

	public unsafe void RemoveCamera(TVCamera pCamera)
	{
		CTVCamera* pCameraCore = (CTVCamera*)(0);
		// A null camera is not rejected; a zero pointer is forwarded to the native remove call.
		if (pCamera!=null)
		{
			pCameraCore = pCamera.GetCorePointer();
		}
		Module1.Main_TVCameraFactory_RemoveCamera(this.pCameraFactory,pCameraCore);
	}

	public unsafe int GetCount() 
	{
		return Module1.Main_TVCameraFactory_GetCount(this.pCameraFactory);
	}

	public unsafe int GetActiveCount() 
	{
		return Module1.Main_TVCameraFactory_GetActiveCount(this.pCameraFactory);
	}

		
		#region IDisposable Members
		private unsafe void Dispose_GC()
		{
			if (this.pCameraFactory!=(CTVCameraFactory*)(0))
			{
				Module1.delete(this.pCameraFactory);
			}
			this.pCameraFactory = (CTVCameraFactory*)(0);
		}
		/// <summary>
		/// As in the atmosphere wrapper, only the manual path frees the native factory.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bManual)
		{
			if (bManual)
			{
				Dispose_GC();
				return;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
