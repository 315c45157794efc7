/*
 * Wraps native camera and path objects in managed classes that each hold one raw pointer and
 * forward most calls to static functions on Module1. Each wrapper deletes its pointer through
 * DeleteCamera or DeletePath when the pointer is replaced or the wrapper is disposed, except that
 * a TVCamera marked borrowed leaves its pointer alone. Shorter overloads fill in fixed defaults
 * and call the same native function as the full overload. The two classes meet in TVCamera.SetPath
 * and TVPath.CameraSpline, where a null wrapper becomes a null native pointer. Strings reach
 * native code as temporary char buffers that are deleted as soon as the call returns.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RALVEVEX
{

/// <summary>
/// Until SetCorePointer runs, and again after Dispose, pCamera is null, and members pass that null
/// pointer on to Module1 or dereference it.
/// </summary>
public class TVCamera : IDisposable
{
	/// <summary>
	/// The native camera; DeleteCamera is called on it only while bBorrowed is false.
	/// </summary>
	private unsafe CTVCamera* pCamera;

	/// <summary>
	/// Set by the getters that wrap a camera the engine keeps; such a wrapper never deletes it.
	/// </summary>
	internal bool bBorrowed;

	/// <summary>
	/// Takes ownership of pCore; any owned pointer held before is deleted first, so handing in the
	/// same pointer twice deletes the object this wrapper then keeps.
	/// </summary>
	public unsafe void SetCorePointer(CTVCamera* pCore)
	{
		// Only an owned pointer is deleted here; a borrowed one is just dropped.
		if (this.pCamera != null && !this.bBorrowed)
		{
			Module1.DeleteCamera(this.pCamera, 1U);
		}
		// The new pointer always starts as owned, so a borrowed wrapper must have bBorrowed set
		// again after this call.
		this.bBorrowed = false;
		this.pCamera = pCore;
	}

	/// <summary>
	/// Returns the raw pointer without transferring ownership; the wrapper still deletes an owned
	/// one on Dispose or the next SetCorePointer.
	/// </summary>
	public unsafe CTVCamera* GetCorePointer()
	{
		return this.pCamera;
	}

	/// <summary>
	/// Reads the int at the very start of the native camera object directly, without a Module1
	/// call; SetIndex writes that same slot, while GetCameraIndex and SetCameraIndex go through
	/// Module1.
	/// </summary>
	public unsafe int GetIndex()
	{
		return *(int*)this.pCamera;
	}

	public unsafe void SetIndex(int iIndex)
	{
		*(int*)this.pCamera = iIndex;
	}

	/// <summary>
	/// Orients the camera along the path by default; a null TVPath sends a null path pointer to
	/// SetCameraPath.
	/// </summary>
	public unsafe void SetPath(TVPath pPath)
	{
		bool bOrientCamera = true;
		CTVPath* ptr = null;
		if (pPath != null)
		{
			ptr = pPath.GetCorePointer();
		}
		Module1.SetCameraPath(this.pCamera, ptr, bOrientCamera);
	}

	public unsafe void SetPath(TVPath pPath, [MarshalAs(UnmanagedType.U1)] bool bOrientCamera)
	{
		CTVPath* ptr = null;
		if (pPath != null)
		{
			ptr = pPath.GetCorePointer();
		}
		Module1.SetCameraPath(this.pCamera, ptr, bOrientCamera);
	}

	/// <summary>
	/// Defaults to bConstantSpeed false; the three-argument overload picks the mode explicitly.
	/// </summary>
	public unsafe void SetPathSpeed(float fSpeed, float fDelta)
	{
		bool bConstantSpeed = false;
		Module1.SetCameraPathSpeed(this.pCamera, fSpeed, fDelta, bConstantSpeed);
	}

	public unsafe void SetPathSpeed(float fSpeed, float fDelta, [MarshalAs(UnmanagedType.U1)] bool bConstantSpeed)
	{
		Module1.SetCameraPathSpeed(this.pCamera, fSpeed, fDelta, bConstantSpeed);
	}

	public unsafe int GetCameraIndex()
	{
		return Module1.GetCameraIndex(this.pCamera);
	}

	public unsafe void SetCameraIndex(int index)
	{
		Module1.SetCameraIndex(this.pCamera, index);
	}

	public unsafe void SetPosition(float fPosX, float fPosY, float fPosZ)
	{
		Module1.SetCameraPosition(this.pCamera, fPosX, fPosY, fPosZ);
	}

	public unsafe void SetLookAt(float fLookAtX, float fLookAtY, float fLookatZ)
	{
		Module1.SetCameraLookAt(this.pCamera, fLookAtX, fLookAtY, fLookatZ);
	}

	public unsafe void SetRotation(float fRotationAngleX, float fRotationAngleY, float fRotationAngleZ)
	{
		Module1.SetCameraRotation(this.pCamera, fRotationAngleX, fRotationAngleY, fRotationAngleZ);
	}

	/// <summary>
	/// Defaults the near plane to 1; Module1 takes the far plane before the near plane, as the
	/// parameters here do.
	/// </summary>
	public unsafe void SetViewFrustum(float fDegreesFOV, float fFarPlane)
	{
		float fNearPlane = 1f;
		Module1.SetCameraViewFrustum(this.pCamera, fDegreesFOV, fFarPlane, fNearPlane);
	}

	public unsafe void SetViewFrustum(float fDegreesFOV, float fFarPlane, float fNearPlane)
	{
		Module1.SetCameraViewFrustum(this.pCamera, fDegreesFOV, fFarPlane, fNearPlane);
	}

	/// <summary>
	/// Same near-plane default of 1 as SetViewFrustum, for the isometric view.
	/// </summary>
	public unsafe void SetViewIsometric(float fZoom, float fFarPlane)
	{
		float fNearPlane = 1f;
		Module1.SetCameraViewIsometric(this.pCamera, fZoom, fFarPlane, fNearPlane);
	}

	public unsafe void SetViewIsometric(float fZoom, float fFarPlane, float fNearPlane)
	{
		Module1.SetCameraViewIsometric(this.pCamera, fZoom, fFarPlane, fNearPlane);
	}

	/// <summary>
	/// A null mesh sends a null mesh pointer to LookAtMesh.
	/// </summary>
	public unsafe void LookAtMesh(TVMesh mesh)
	{
		CTVMesh* ptr = null;
		if (mesh != null)
		{
			ptr = mesh.GetCorePointer();
		}
		Module1.LookAtMesh(this.pCamera, ptr);
	}

	/// <summary>
	/// The one-argument rotations default to bRelative true; RotateY and RotateX follow the same
	/// pattern.
	/// </summary>
	public unsafe void RotateZ(float fAngleZ)
	{
		bool bRelative = true;
		Module1.RotateCameraZ(this.pCamera, fAngleZ, bRelative);
	}

	public unsafe void RotateZ(float fAngleZ, [MarshalAs(UnmanagedType.U1)] bool bRelative)
	{
		Module1.RotateCameraZ(this.pCamera, fAngleZ, bRelative);
	}

	public unsafe void RotateY(float fAngleY)
	{
		bool bRelative = true;
		Module1.RotateCameraY(this.pCamera, fAngleY, bRelative);
	}

	public unsafe void RotateY(float fAngleY, [MarshalAs(UnmanagedType.U1)] bool bRelative)
	{
		Module1.RotateCameraY(this.pCamera, fAngleY, bRelative);
	}

	public unsafe void RotateX(float fAngleX)
	{
		bool bRelative = true;
		Module1.RotateCameraX(this.pCamera, fAngleX, bRelative);
	}

	public unsafe void RotateX(float fAngleX, [MarshalAs(UnmanagedType.U1)] bool bRelative)
	{
		Module1.RotateCameraX(this.pCamera, fAngleX, bRelative);
	}

	public unsafe void SetCamera(float fX, float fY, float fZ, float fLookAtX, float fLookAtY, float fLookAtZ)
	{
		Module1.SetCamera(this.pCamera, fX, fY, fZ, fLookAtX, fLookAtY, fLookAtZ);
	}

	/// <summary>
	/// Defaults to bMoveLookAt true.
	/// </summary>
	public unsafe void MoveRelative(float fFrontBack, float fUpDown, float fRightLeft)
	{
		bool bMoveLookAt = true;
		Module1.MoveCameraRelative(this.pCamera, fFrontBack, fUpDown, fRightLeft, bMoveLookAt);
	}

	public unsafe void MoveRelative(float fFrontBack, float fUpDown, float fRightLeft, [MarshalAs(UnmanagedType.U1)] bool bMoveLookAt)
	{
		Module1.MoveCameraRelative(this.pCamera, fFrontBack, fUpDown, fRightLeft, bMoveLookAt);
	}

	/// <summary>
	/// The managed node type is cast by value to cCONST_TV_NODETYPE, so both enums must keep
	/// matching numbers; bKeepMatrix defaults to true.
	/// </summary>
	public unsafe void AttachTo(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
	{
		bool bKeepMatrix = true;
		Module1.AttachCameraTo(this.pCamera, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, bKeepMatrix);
	}

	public unsafe void AttachTo(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, [MarshalAs(UnmanagedType.U1)] bool bKeepMatrix)
	{
		Module1.AttachCameraTo(this.pCamera, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, bKeepMatrix);
	}

	public unsafe void SetParent(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
	{
		Module1.SetCameraParent(this.pCamera, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex);
	}

	/// <summary>
	/// Defaults the node key to 0.
	/// </summary>
	public unsafe void ResetPath()
	{
		float nodeKey = 0f;
		Module1.ResetPath(this.pCamera, nodeKey);
	}

	public unsafe void ResetPath(float fNodeKey)
	{
		Module1.ResetPath(this.pCamera, fNodeKey);
	}

	/// <summary>
	/// The native char string is turned into a managed string by ConvertCharToString; this wrapper
	/// does not delete it.
	/// </summary>
	public unsafe string GetName()
	{
		sbyte* pChar = Module1.GetName(this.pCamera);
		return Module1.ConvertCharToString(pChar);
	}

	/// <summary>
	/// The temporary buffer is deleted right after SetName returns, so the native side cannot use
	/// that pointer afterwards.
	/// </summary>
	public unsafe void SetName(string sName)
	{
		sbyte* ptr = Module1.ConvertStringToChar(sName);
		Module1.SetName(this.pCamera, ptr);
		if (ptr != null)
		{
			Module1.delete(ptr);
			ptr = null;
		}
	}

	/// <summary>
	/// Distance and relative altitude default to 0 in this overload; the four-argument one defaults
	/// only the altitude.
	/// </summary>
	public unsafe void RotateAroundMesh(TVMesh pMesh, [MarshalAs(UnmanagedType.U1)] bool bAddRotation, float fAngle)
	{
		float fDistance = 0f;
		float fCameraRelativeAltitude = 0f;
		CTVMesh* ptr = null;
		if (pMesh != null)
		{
			ptr = pMesh.GetCorePointer();
		}
		Module1.RotateAroundMesh(this.pCamera, ptr, bAddRotation, fAngle, fDistance, fCameraRelativeAltitude);
	}

	public unsafe void RotateAroundMesh(TVMesh pMesh, [MarshalAs(UnmanagedType.U1)] bool bAddRotation, float fAngle, float fDistance)
	{
		float fCameraRelativeAltitude = 0f;
		CTVMesh* ptr = null;
		if (pMesh != null)
		{
			ptr = pMesh.GetCorePointer();
		}
		Module1.RotateAroundMesh(this.pCamera, ptr, bAddRotation, fAngle, fDistance, fCameraRelativeAltitude);
	}

	public unsafe void RotateAroundMesh(TVMesh pMesh, [MarshalAs(UnmanagedType.U1)] bool bAddRotation, float fAngle, float fDistance, float fCameraRelativeAltitude)
	{
		CTVMesh* ptr = null;
		if (pMesh != null)
		{
			ptr = pMesh.GetCorePointer();
		}
		Module1.RotateAroundMesh(this.pCamera, ptr, bAddRotation, fAngle, fDistance, fCameraRelativeAltitude);
	}

	public unsafe void SetCustomAspectRatio(float fCustomAspectRatio)
	{
		Module1.SetCameraCustomAspectRatio(this.pCamera, fCustomAspectRatio);
	}

	public unsafe void OccQuery_Init(int iNumMaxQueries)
	{
		Module1.CameraOccQuery_Init(this.pCamera, iNumMaxQueries);
	}

	/// <summary>
	/// Passes -1 as the query ID and returns whatever CameraOccQuery_Begin returns.
	/// </summary>
	public unsafe int OccQuery_Begin()
	{
		int iQueryID = -1;
		return Module1.CameraOccQuery_Begin(this.pCamera, iQueryID);
	}

	public unsafe int OccQuery_Begin(int iQueryID)
	{
		return Module1.CameraOccQuery_Begin(this.pCamera, iQueryID);
	}

	public unsafe void OccQuery_End()
	{
		Module1.CameraOccQuery_End(this.pCamera);
	}

	/// <summary>
	/// Defaults to query ID -1 and bWaitResult true.
	/// </summary>
	public unsafe int OccQuery_GetData()
	{
		int iQueryID = -1;
		bool bWaitResult = true;
		return Module1.CameraOccQuery_GetData(this.pCamera, iQueryID, bWaitResult);
	}

	public unsafe int OccQuery_GetData(int iQueryID)
	{
		bool bWaitResult = true;
		return Module1.CameraOccQuery_GetData(this.pCamera, iQueryID, bWaitResult);
	}

	public unsafe int OccQuery_GetData(int iQueryID, [MarshalAs(UnmanagedType.U1)] bool bWaitResult)
	{
		return Module1.CameraOccQuery_GetData(this.pCamera, iQueryID, bWaitResult);
	}

	/// <summary>
	/// Leaves pCamera and bBorrowed as they are, so a later Dispose still passes an owned pointer
	/// to DeleteCamera.
	/// </summary>
	public unsafe void Destroy()
	{
		Module1.DestroyCamera(this.pCamera);
	}

	public unsafe float GetPathCurrentNode()
	{
		return Module1.GetPathCurrentNode(this.pCamera);
	}

	/// <summary>
	/// Same temporary-buffer handling as SetName: the converted tag is deleted after SetCameraTag
	/// returns.
	/// </summary>
	public unsafe void SetTag(string sTag)
	{
		sbyte* ptr = Module1.ConvertStringToChar(sTag);
		Module1.SetCameraTag(this.pCamera, ptr);
		if (ptr != null)
		{
			Module1.delete(ptr);
			ptr = null;
		}
	}

	public unsafe void SetUserData(int i32bitsUserData)
	{
		Module1.SetCameraUserData(this.pCamera, i32bitsUserData);
	}

	public unsafe int GetUserData()
	{
		return Module1.GetCameraUserData(this.pCamera);
	}

	public unsafe string GetTag()
	{
		sbyte* pChar = Module1.GetCameraTag(this.pCamera);
		return Module1.ConvertCharToString(pChar);
	}

	public unsafe int OccQuery_GetMaxQueries()
	{
		return Module1.CameraOccQuery_GetMaxQueries(this.pCamera);
	}

	/// <summary>
	/// The pointer is cleared even when borrowed, so a second Dispose or ReleaseCamera call has
	/// nothing left to delete.
	/// </summary>
	private unsafe void ReleaseCamera()
	{
		if (this.pCamera != null && !this.bBorrowed)
		{
			Module1.DeleteCamera(this.pCamera, 1U);
		}
		this.pCamera = null;
	}

	/// <summary>
	/// With disposing false nothing is released and the pointer stays set.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.ReleaseCamera();
		}
	}

	/// <summary>
	/// Releases the native camera, then tells the GC that finalization is no longer needed for this
	/// object.
	/// </summary>
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}

/// <summary>
/// Has no borrowed flag, so every non-null pointer it holds is deleted when replaced or disposed.
/// </summary>
public class TVPath : IDisposable
{
	private unsafe CTVPath* pPath;

	/// <summary>
	/// Any pointer held before is deleted first, so handing in the same pointer twice deletes the
	/// object this wrapper then keeps.
	/// </summary>
	public unsafe void SetCorePointer(CTVPath* pCore)
	{
		if (this.pPath != null)
		{
			RALVEVEX.Module1.DeletePath(this.pPath, 1U);
		}
		this.pPath = pCore;
	}

	public unsafe CTVPath* GetCorePointer()
	{
		return this.pPath;
	}

	/// <summary>
	/// Reads and writes the int at the start of the native path object directly, like
	/// TVCamera.GetIndex.
	/// </summary>
	public unsafe int GetIndex()
	{
		return *(int*)this.pPath;
	}

	public unsafe void SetIndex(int iIndex)
	{
		*(int*)this.pPath = iIndex;
	}

	public unsafe int GetNodeCount()
	{
		return RALVEVEX.Module1.GetPathNodeCount(this.pPath);
	}

	/// <summary>
	/// Maps the path parameter fT to a node index through GetPathNodeIndex.
	/// </summary>
	public unsafe int GetNodeID(float fT)
	{
		return RALVEVEX.Module1.GetPathNodeIndex(this.pPath, fT);
	}

	public unsafe void ResetPath()
	{
		RALVEVEX.Module1.ResetPath(this.pPath);
	}

	public unsafe void SetPathType(CONST_TV_PATHTYPE ePathType)
	{
		RALVEVEX.Module1.SetPathType(this.pPath, (cCONST_TV_PATHTYPE)ePathType);
	}

	public unsafe CONST_TV_PATHTYPE GetPathType()
	{
		return (CONST_TV_PATHTYPE)RALVEVEX.Module1.GetPathType(this.pPath);
	}

	public unsafe void EnableLooping([MarshalAs(UnmanagedType.U1)] bool bLooping)
	{
		RALVEVEX.Module1.EnablePathLooping(this.pPath, bLooping);
	}

	/// <summary>
	/// Leaves pPath set, so Dispose afterwards still passes it to DeletePath.
	/// </summary>
	public unsafe void Destroy()
	{
		RALVEVEX.Module1.DestroyPath(this.pPath);
	}

	/// <summary>
	/// The converted data-source buffer is deleted once SavePath returns.
	/// </summary>
	public unsafe void Save(string sDataSource)
	{
		sbyte* ptr = RALVEVEX.Module1.ConvertStringToChar(sDataSource);
		RALVEVEX.Module1.SavePath(this.pPath, ptr);
		if (ptr != null)
		{
			RALVEVEX.Module1.delete(ptr);
			ptr = null;
		}
	}

	/// <summary>
	/// The native result is stored first so the buffer can be deleted before returning it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool Load(string sDataSource)
	{
		sbyte* ptr = RALVEVEX.Module1.ConvertStringToChar(sDataSource);
		bool result = RALVEVEX.Module1.LoadPath(this.pPath, ptr);
		if (ptr != null)
		{
			RALVEVEX.Module1.delete(ptr);
			ptr = null;
		}
		return result;
	}

	/// <summary>
	/// A null camera wrapper sends a null camera pointer to the native CameraSpline.
	/// </summary>
	public unsafe void CameraSpline(TVCamera pCameraObject, float fPathNode, float fDelta)
	{
		CTVCamera* ptr = null;
		if (pCameraObject != null)
		{
			ptr = pCameraObject.GetCorePointer();
		}
		RALVEVEX.Module1.CameraSpline(this.pPath, ptr, fPathNode, fDelta);
	}

	/// <summary>
	/// Returns the native step for the given node, nominal speed and delta, without moving any
	/// camera.
	/// </summary>
	public unsafe float GetConstantSpeedAdvance(float fCurrentNode, float fNominalSpeed, float fDelta)
	{
		return RALVEVEX.Module1.GetPathConstantSpeedAdvance(this.pPath, fCurrentNode, fNominalSpeed, fDelta);
	}

	/// <summary>
	/// Clears pPath after deleting it, so repeated Dispose calls delete nothing more.
	/// </summary>
	private unsafe void ReleasePath()
	{
		if (this.pPath != null)
		{
			RALVEVEX.Module1.DeletePath(this.pPath, 1U);
		}
		this.pPath = null;
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.ReleasePath();
		}
	}

	/// <summary>
	/// Releases the native path, then suppresses finalization for this object.
	/// </summary>
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
}
