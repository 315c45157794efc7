/*
 * Wraps one native globals object and forwards name and ID lookups, window-handle creation and
 * user clip-plane setup to Module1 functions, alongside purely managed helpers that build vector,
 * plane, quaternion and colour values. Name-based calls convert the managed string to a native
 * char buffer, make the native call, then free the buffer with Module1.@delete before looking at
 * the result. Object lookups return null when the native call returns null; otherwise they wrap
 * the pointer in a new managed wrapper through its SetCorePointer. The pointer in pGlobals is the
 * only state, and the forwarding methods pass it on without checking it.
 */
using System;
using System.Runtime.InteropServices;


namespace RALVEVEX
{
    public class TVGlobals : IDisposable
    {
        /// <summary>
        /// Native object behind this wrapper. It is null until SetCorePointer is called and null
        /// again after Dispose.
        /// </summary>
        private unsafe CTVGlobals* pGlobals;

        /// <summary>
        /// Any object already held is deleted through DeleteGlobals before pCore is stored, so the
        /// wrapper holds at most one native object and takes over ownership of the one it is given.
        /// </summary>
        unsafe public void SetCorePointer(CTVGlobals* pCore)
        {
            if (pGlobals != null)
            {
                CTVGlobals* pDel = pGlobals;
                if (pDel != null)
                    Module1.DeleteGlobals(pDel, 1u);
            }
            pGlobals = pCore;
        }
        unsafe public CTVGlobals* GetCorePointer()
        {
            return pGlobals;
        }

        /// <summary>
        /// Reads the first four bytes of the native object as an Int32, and SetIndex writes the
        /// same slot. Both dereference pGlobals directly, so a pointer must already be set.
        /// </summary>
        unsafe public Int32 GetIndex()
        {
            return *((int*)pGlobals);
        }
        unsafe public void SetIndex(Int32 iIndex)
        {
            *((int*)pGlobals) = iIndex;
        }

/// <summary>
/// The managed enum is cast to the native enum by its underlying value, so the two enums must keep
/// matching numeric values.
/// </summary>
unsafe public Int32 Colorkey(CONST_TV_COLORKEY colorkey)
{
	return Module1.CTVGlobals_Colorkey( pGlobals, (cCONST_TV_COLORKEY) colorkey ) ;
}



/// <summary>
/// GetTex and GetLight follow the same steps. The name is converted to a native char buffer and
/// passed to the native lookup. The buffer is freed before the Int32 result is returned, so it
/// never outlives the call.
/// </summary>
unsafe public Int32 GetMat(String cMaterialName)
{
	sbyte* tmp_cMaterialName = Module1.ConvertStringToChar(cMaterialName);
	
	Int32 iReturnValue;
	 iReturnValue = Module1.CTVGlobals_GetMat( pGlobals, tmp_cMaterialName ) ;
	if (tmp_cMaterialName != null) {Module1.@delete(tmp_cMaterialName); tmp_cMaterialName = null;}
	return iReturnValue;
}


unsafe public Int32 GetTex(String sTextureName)
{
	sbyte* tmp_sTextureName = Module1.ConvertStringToChar(sTextureName);
	
	Int32 iReturnValue;
	 iReturnValue = Module1.CTVGlobals_GetTex( pGlobals, tmp_sTextureName ) ;
	if (tmp_sTextureName != null) {Module1.@delete(tmp_sTextureName); tmp_sTextureName = null;}
	return iReturnValue;
}


unsafe public Int32 GetLight(String sLightName)
{
	sbyte* tmp_sLightName = Module1.ConvertStringToChar(sLightName);
	
	Int32 iReturnValue;
	 iReturnValue = Module1.CTVGlobals_GetLight( pGlobals, tmp_sLightName ) ;
	if (tmp_sLightName != null) {Module1.@delete(tmp_sLightName); tmp_sLightName = null;}
	return iReturnValue;
}


/// <summary>
/// Returns null when the engine finds no shader. Otherwise a new wrapper borrows the returned
/// pointer, and disposing that wrapper leaves the native shader to the engine. The shader and
/// camera lookups below do the same; the other Get...FromID and Get... lookups below take the
/// returned pointer, and disposing their wrapper deletes the native object.
/// </summary>
unsafe public TVShader GetShader(String sShaderName)
{
	sbyte* tmp_sShaderName = Module1.ConvertStringToChar(sShaderName);
	TVShader tmp;
	tmp = null;
	CTVShader* retptr = Module1.CTVGlobals_GetShader( pGlobals, tmp_sShaderName ) ;
	// The name buffer is freed before the null check, so it is released whether or not a shader
	// was found.
	if (tmp_sShaderName != null) {Module1.@delete(tmp_sShaderName); tmp_sShaderName = null;}
	if (retptr == null) return null;
	tmp = new TVShader();
	tmp.SetCorePointer( retptr );
	tmp.bBorrowed = true;
	return tmp;
}

/// <summary>
/// Returns the native window handle boxed in an IntPtr. DestroyWindowHandle takes the same IntPtr
/// back and converts it to an HWND__ pointer.
/// </summary>
unsafe public IntPtr CreateWindowHandle()
{
	HWND__* tmp_result = Module1.CTVGlobals_CreateWindowHandle( pGlobals ) ;
	return new IntPtr(tmp_result);
}


unsafe public void DestroyWindowHandle(IntPtr handle)
{
	Module1.CTVGlobals_DestroyWindowHandle( pGlobals , ((HWND__*)handle.ToPointer()) );
}


unsafe public TVMesh GetMesh(String sMeshName)
{
	sbyte* tmp_sMeshName = Module1.ConvertStringToChar(sMeshName);
	TVMesh tmp;
	tmp = null;
	CTVMesh* retptr = Module1.CTVGlobals_GetMesh( pGlobals, tmp_sMeshName ) ;
	if (tmp_sMeshName != null) {Module1.@delete(tmp_sMeshName); tmp_sMeshName = null;}
	// The null case returns early. A non-null result is therefore always a fresh wrapper already
	// holding retptr.
	if (retptr == null) return null;
	tmp = new TVMesh();
	tmp.SetCorePointer( retptr );
	return tmp;
}


/// <summary>
/// ID lookups skip string conversion and go straight to the native call. A null native result
/// becomes a null TVMesh.
/// </summary>
unsafe public TVMesh GetMeshFromID(Int32 iMeshID)
{
	TVMesh tmp;
	tmp = null;
	CTVMesh* retptr = Module1.CTVGlobals_GetMeshFromID( pGlobals, iMeshID ) ;
	if (retptr == null) return null;
	tmp = new TVMesh();
	tmp.SetCorePointer( retptr );
	return tmp;
}


unsafe public TVActor GetActor(String sActorName)
{
	sbyte* tmp_sActorName = Module1.ConvertStringToChar(sActorName);
	TVActor tmp;
	tmp = null;
	CTVActor* retptr = Module1.CTVGlobals_GetActor( pGlobals, tmp_sActorName ) ;
	if (tmp_sActorName != null) {Module1.@delete(tmp_sActorName); tmp_sActorName = null;}
	if (retptr == null) return null;
	tmp = new TVActor();
	tmp.SetCorePointer( retptr );
	return tmp;
}


unsafe public TVActor GetActorFromID(Int32 iActorID)
{
	TVActor tmp;
	tmp = null;
	CTVActor* retptr = Module1.CTVGlobals_GetActorFromID( pGlobals, iActorID ) ;
	if (retptr == null) return null;
	tmp = new TVActor();
	tmp.SetCorePointer( retptr );
	return tmp;
}


/// <summary>
/// The data address travels as a plain Int32, so it has to fit in 32 bits. The returned char
/// pointer is turned into a managed string by ConvertCharToString.
/// </summary>
unsafe public String GetDataSourceFromMemory(Int32 i32BitsDataPointer, Int32 iDataSize)
{
	sbyte* tmp_result = Module1.CTVGlobals_GetDataSourceFromMemory( pGlobals, i32BitsDataPointer, iDataSize ) ;
	return Module1.ConvertCharToString(tmp_result);
}


/// <summary>
/// iByteOffset and iDataSize are passed through unchanged. The filename buffer is freed before the
/// returned text is converted.
/// </summary>
unsafe public String GetDataSourceFromFilePart(String sFilename, Int32 iByteOffset, Int32 iDataSize)
{
	sbyte* tmp_sFilename = Module1.ConvertStringToChar(sFilename);
	
	sbyte* tmp_result = Module1.CTVGlobals_GetDataSourceFromFilePart( pGlobals, tmp_sFilename, iByteOffset, iDataSize ) ;
	if (tmp_sFilename != null) {Module1.@delete(tmp_sFilename); tmp_sFilename = null;}
	return Module1.ConvertCharToString(tmp_result);
}

/// <summary>
/// Entity-ID lookups follow the same wrap-or-null pattern as the name and ID forms; only the native
/// function that resolves the pointer differs.
/// </summary>
unsafe public TVActor GetActorFromEntityID(Int32 iEntityID)
{
	TVActor tmp;
	tmp = null;
	CTVActor* retptr = Module1.CTVGlobals_GetActorFromEntityID( pGlobals, iEntityID ) ;
	if (retptr == null) return null;
	tmp = new TVActor();
	tmp.SetCorePointer( retptr );
	return tmp;
}


unsafe public TVMesh GetMeshFromEntityID(Int32 iEntityID)
{
	TVMesh tmp;
	tmp = null;
	CTVMesh* retptr = Module1.CTVGlobals_GetMeshFromEntityID( pGlobals, iEntityID ) ;
	if (retptr == null) return null;
	tmp = new TVMesh();
	tmp.SetCorePointer( retptr );
	return tmp;
}


unsafe public TVLandscape GetLandscape(String sLandName)
{
	sbyte* tmp_sLandName = Module1.ConvertStringToChar(sLandName);
	TVLandscape tmp;
	tmp = null;
	CTVLandscape* retptr = Module1.CTVGlobals_GetLandscape( pGlobals, tmp_sLandName ) ;
	if (tmp_sLandName != null) {Module1.@delete(tmp_sLandName); tmp_sLandName = null;}
	if (retptr == null) return null;
	tmp = new TVLandscape();
	tmp.SetCorePointer( retptr );
	return tmp;
}


unsafe public TVLandscape GetLandscapeFromID(Int32 iLandIndex)
{
	TVLandscape tmp;
	tmp = null;
	CTVLandscape* retptr = Module1.CTVGlobals_GetLandscapeFromID( pGlobals, iLandIndex ) ;
	if (retptr == null) return null;
	tmp = new TVLandscape();
	tmp.SetCorePointer( retptr );
	return tmp;
}


unsafe public TVMiniMesh GetMiniMesh(String sMiniMeshName)
{
	sbyte* tmp_sMiniMeshName = Module1.ConvertStringToChar(sMiniMeshName);
	TVMiniMesh tmp;
	tmp = null;
	CTVMiniMesh* retptr = Module1.CTVGlobals_GetMiniMesh( pGlobals, tmp_sMiniMeshName ) ;
	if (tmp_sMiniMeshName != null) {Module1.@delete(tmp_sMiniMeshName); tmp_sMiniMeshName = null;}
	if (retptr == null) return null;
	tmp = new TVMiniMesh();
	tmp.SetCorePointer( retptr );
	return tmp;
}



unsafe public TVMiniMesh GetMiniMeshFromID(Int32 iMiniMeshIndex)
{
	TVMiniMesh tmp;
	tmp = null;
	CTVMiniMesh* retptr = Module1.CTVGlobals_GetMiniMeshFromID( pGlobals, iMiniMeshIndex ) ;
	if (retptr == null) return null;
	tmp = new TVMiniMesh();
	tmp.SetCorePointer( retptr );
	return tmp;
}


/// <summary>
/// The plane goes to the native call as a normal (fNormalX, fNormalY, fNormalZ) plus fDist. The
/// wrapper neither normalises the normal nor checks iPlaneID.
/// </summary>
unsafe public void SetUserClipPlane([MarshalAs(UnmanagedType.U1)] Boolean bEnable, Int32 iPlaneID, Single fNormalX, Single fNormalY, Single fNormalZ, Single fDist)
{
	Module1.CTVGlobals_SetUserClipPlane( pGlobals , bEnable, iPlaneID, fNormalX, fNormalY, fNormalZ, fDist );
}


unsafe public TVViewport GetViewport(String sViewportName)
{
	sbyte* tmp_sViewportName = Module1.ConvertStringToChar(sViewportName);
	TVViewport tmp;
	tmp = null;
	CTVViewport* retptr = Module1.CTVGlobals_GetViewport( pGlobals, tmp_sViewportName ) ;
	if (tmp_sViewportName != null) {Module1.@delete(tmp_sViewportName); tmp_sViewportName = null;}
	if (retptr == null) return null;
	tmp = new TVViewport();
	tmp.SetCorePointer( retptr );
	return tmp;
}


unsafe public TVViewport GetViewportFromID(Int32 iViewportID)
{
	TVViewport tmp;
	tmp = null;
	CTVViewport* retptr = Module1.CTVGlobals_GetViewportFromID( pGlobals, iViewportID ) ;
	if (retptr == null) return null;
	tmp = new TVViewport();
	tmp.SetCorePointer( retptr );
	return tmp;
}


unsafe public TVCamera GetCameraFromID(Int32 iCameraID)
{
	TVCamera tmp;
	tmp = null;
	CTVCamera* retptr = Module1.CTVGlobals_GetCameraFromID( pGlobals, iCameraID ) ;
	if (retptr == null) return null;
	tmp = new TVCamera();
	tmp.SetCorePointer( retptr );
	tmp.bBorrowed = true;
	return tmp;
}


unsafe public TVCamera GetCamera(String sCameraName)
{
	sbyte* tmp_sCameraName = Module1.ConvertStringToChar(sCameraName);
	TVCamera tmp;
	tmp = null;
	CTVCamera* retptr = Module1.CTVGlobals_GetCamera( pGlobals, tmp_sCameraName ) ;
	if (tmp_sCameraName != null) {Module1.@delete(tmp_sCameraName); tmp_sCameraName = null;}
	if (retptr == null) return null;
	tmp = new TVCamera();
	tmp.SetCorePointer( retptr );
	tmp.bBorrowed = true;
	return tmp;
}


unsafe public TVParticleSystem GetParticleSystemFromID(Int32 iParticleSystemID)
{
	TVParticleSystem tmp;
	tmp = null;
	CTVParticleSystem* retptr = Module1.CTVGlobals_GetParticleSystemFromID( pGlobals, iParticleSystemID ) ;
	if (retptr == null) return null;
	tmp = new TVParticleSystem();
	tmp.SetCorePointer( retptr );
	return tmp;
}


unsafe public TVNode GetNodeFromID(Int32 iNodeID)
{
	TVNode tmp;
	tmp = null;
	CTVNode* retptr = Module1.CTVGlobals_GetNodeFromID( pGlobals, iNodeID ) ;
	if (retptr == null) return null;
	tmp = new TVNode();
	tmp.SetCorePointer( retptr );
	return tmp;
}


unsafe public TVNode GetNode(String sNodeName)
{
	sbyte* tmp_sNodeName = Module1.ConvertStringToChar(sNodeName);
	TVNode tmp;
	tmp = null;
	CTVNode* retptr = Module1.CTVGlobals_GetNode( pGlobals, tmp_sNodeName ) ;
	if (tmp_sNodeName != null) {Module1.@delete(tmp_sNodeName); tmp_sNodeName = null;}
	if (retptr == null) return null;
	tmp = new TVNode();
	tmp.SetCorePointer( retptr );
	return tmp;
}


unsafe public TVParticleSystem GetParticleSystem(String sParticleSystemName)
{
	sbyte* tmp_sParticleSystemName = Module1.ConvertStringToChar(sParticleSystemName);
	TVParticleSystem tmp;
	tmp = null;
	CTVParticleSystem* retptr = Module1.CTVGlobals_GetParticleSystem( pGlobals, tmp_sParticleSystemName ) ;
	if (tmp_sParticleSystemName != null) {Module1.@delete(tmp_sParticleSystemName); tmp_sParticleSystemName = null;}
	if (retptr == null) return null;
	tmp = new TVParticleSystem();
	tmp.SetCorePointer( retptr );
	return tmp;
}


unsafe public TVRenderSurface GetRenderSurfaceFromID(Int32 iRenderSurfaceID)
{
	TVRenderSurface tmp;
	tmp = null;
	CTVRenderSurface* retptr = Module1.CTVGlobals_GetRenderSurfaceFromID( pGlobals, iRenderSurfaceID ) ;
	if (retptr == null) return null;
	tmp = new TVRenderSurface();
	tmp.SetCorePointer( retptr );
	return tmp;
}

unsafe public TVShader GetShaderFromID(Int32 iShaderID)
{
	TVShader tmp;
	tmp = null;
	CTVShader* retptr = Module1.CTVGlobals_GetShaderFromID( pGlobals, iShaderID ) ;
	if (retptr == null) return null;
	tmp = new TVShader();
	tmp.SetCorePointer( retptr );
	tmp.bBorrowed = true;
	return tmp;
}

unsafe public TVRenderSurface GetRenderSurface(String sName)
{
	sbyte* tmp_sName = Module1.ConvertStringToChar(sName);
	TVRenderSurface tmp;
	tmp = null;
	CTVRenderSurface* retptr = Module1.CTVGlobals_GetRenderSurface( pGlobals, tmp_sName ) ;
	if (tmp_sName != null) {Module1.@delete(tmp_sName); tmp_sName = null;}
	if (retptr == null) return null;
	tmp = new TVRenderSurface();
	tmp.SetCorePointer( retptr );
	return tmp;
}

/// <summary>
/// Vector3 and Vector build identical TV_3DVECTOR values from the same three components.
/// </summary>
public TV_3DVECTOR Vector3(float x, float y, float z)
{
	TV_3DVECTOR result;
	result = new TV_3DVECTOR();
	result.x = x;
	result.y = y;
	result.z = z;
	return  result;
}
public TV_3DVECTOR Vector(float x, float y, float z)
{
	TV_3DVECTOR result;
	result = new TV_3DVECTOR();
	result.x = x;
	result.y = y;
	result.z = z;
	return  result;
}

public TV_2DVECTOR Vector2(float x, float y)
{
	TV_2DVECTOR result;
	result = new TV_2DVECTOR();
	result.x = x;
	result.y = y;
	return  result;
}

public TV_4DVECTOR Vector4(float x, float y, float z, float w)
{
	TV_4DVECTOR result;
	result = new TV_4DVECTOR();
	result.x = x;
	result.y = y;
	result.z = z;
	result.w = w;
	return  result;
}

/// <summary>
/// a, b and c become the plane normal and d becomes Dist, with no normalising. For example,
/// TVPlane(0, 1, 0, -5) gives Normal (0, 1, 0) and Dist -5.
/// </summary>
public TV_PLANE TVPlane(float a, float b, float c, float d)
{
	TV_PLANE result;
	result = new TV_PLANE();
	result.Dist = d;
	result.Normal.x = a;
	result.Normal.y = b;
	result.Normal.z = c;
	return  result;
}
	
public TV_3DQUATERNION Quaternion(float x, float y, float z, float w)
{
	TV_3DQUATERNION result;
	result = new TV_3DQUATERNION();
	result.x = x;
	result.y = y;
	result.z = z;
	result.w = w;
	return result;
}

/// <summary>
/// Packs the colour as ARGB: alpha in bits 24-31, red in 16-23, green in 8-15 and blue in 0-7. Each
/// channel is scaled by 255, truncated to an integer and masked to 8 bits. For example, RGBA(1,
/// 0.5f, 0, 1) gives alpha 255, red 255, green 127 (127.5 truncated) and blue 0. That is
/// 0xFFFF7F00, or -33024 as an Int32. Inputs above 1.0 wrap rather than clamp: 2.0 scales to 510
/// and masks to 254.
/// </summary>
public Int32 RGBA(float r, float g, float b, float a)
{
	Int32 result;
	result = ((Int32)((UInt32)((a * 255.0)) & 0xff) << 24) |
		((Int32)((UInt32)(( (r * 255.0))) & 0xff) << 16)   |
		((Int32)((UInt32)(( (g * 255.0))) & 0xff) << 8)    |
		((Int32)((UInt32)((b * 255.0)) & 0xff));
	return result;
}
/// <summary>
/// Uses the same ARGB layout as RGBA but takes channels already on a 0-255 scale. Each channel is
/// masked to its low 8 bits, so 300 becomes 44. For example, RGBA256(255, 0, 0, 128) gives
/// 0x80FF0000, which is negative as an Int32 because alpha sets the top bit.
/// </summary>
public Int32 RGBA256(Int32 r, Int32 g, Int32 b, Int32 a)
{
	Int32 result;
	result = ((Int32)((UInt32)a & 0xff) << 24) |
		((Int32)((UInt32)r & 0xff) << 16)   |
		((Int32)((UInt32)g & 0xff) << 8)    |
		((Int32)((UInt32)b & 0xff));
	return result;
}

/// <summary>
/// Unlike RGBA, this keeps the four floats exactly as given, with no scaling, clamping or packing.
/// </summary>
public  TV_COLOR TVColor(float r, float g, float b, float a)
{
	TV_COLOR result;
	result = new TV_COLOR();
	result.r = r;
	result.g = g;
	result.b = b;
	result.a = a;
	return result;
}


/// <summary>
/// Clearing pGlobals after the delete makes a repeated Dispose, or a later SetCorePointer, skip the
/// delete instead of freeing the same object twice.
/// </summary>
unsafe void cleanup()
{
	if (pGlobals != null)
	{
		CTVGlobals* pDel = pGlobals;
		if (pDel != null)
			Module1.DeleteGlobals(pDel, 1u);
	}
	pGlobals = null;
}

/// <summary>
/// Only the iDisposing == true path frees the native object; a false call leaves it in place.
/// </summary>
protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean iDisposing)
{
    if (iDisposing)
    {
        cleanup();
	}
}

public void Dispose()
{
	Dispose(true);
    GC.SuppressFinalize(this);
}

    }
}
