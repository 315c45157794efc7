/*
 * Wraps a native mesh object held as a raw pointer and exposes its operations to managed code.
 * Nearly every method forwards to a matching Module1 function with that pointer as the first
 * argument, and shorter overloads fill the omitted trailing arguments with fixed defaults, so each
 * overload family ends in one native call. String arguments are converted to native buffers,
 * passed in, and released with Module1.delete once the call returns. Other wrapper arguments are
 * unwrapped to their core pointers, with null passed through as a null pointer. Native pointers
 * that come back are wrapped in new TVMesh or TVShader objects, and Dispose hands cleanup to
 * ReleaseCore.
 */
using System;

namespace RALVEVEX
{
	public partial class TVMesh : IDisposable
	{
		/// <summary>
		/// Every forwarding method passes this native pointer on. No method here checks it for
		/// null, so it has to be set before any other call; Duplicate sets it on new instances
		/// through SetCorePointer.
		/// </summary>
		unsafe CTVMesh *pMesh;

		/// <summary>
		/// Exposes the raw native pointer so other wrappers can hand this mesh to native calls.
		/// GenerateNormalMap does this with its high-poly argument, calling GetCorePointer on that
		/// second mesh.
		/// </summary>
		public unsafe CTVMesh *GetCorePointer()
		{
			return pMesh;
		}

		/// <summary>
		/// Reads the 32-bit integer stored 4 bytes past the start of the native object straight
		/// from memory, without going through Module1. The method therefore depends on the native
		/// object keeping that field at byte offset 4.
		/// </summary>
		public unsafe int GetIndex()
		{
			return *(int*)((byte*)pMesh + 4);
		}

		/// <summary>
		/// Writes the same offset-4 integer that GetIndex reads, so a value stored here is what
		/// GetIndex returns next unless something native overwrites it in between.
		/// </summary>
		public unsafe void SetIndex(int iIndex)
		{
			*(int*)((byte*)pMesh + 4) = iIndex;
		}

		/// <summary>
		/// A null path is handed to native code as a null pointer rather than raising an exception.
		/// This overload always passes true for orientation, while the two-argument form lets the
		/// caller choose.
		/// </summary>
		public unsafe void SetPath(TVPath pPath)
		{
			CTVPath *pCorePath = null;
			if(pPath != null)
				pCorePath = pPath.GetCorePointer();

			Module1.TVMesh_SetPath(pMesh, pCorePath, true);
		}

		public unsafe void SetPath(TVPath pPath, bool bOrientMesh)
		{
			CTVPath *pCorePath = null;
			if(pPath != null)
				pCorePath = pPath.GetCorePointer();

			Module1.TVMesh_SetPath(pMesh, pCorePath, bOrientMesh);
		}

		/// <summary>
		/// The constant-speed flag defaults to false when only a speed is given.
		/// </summary>
		public unsafe void SetPathSpeed(float fSpeed)
		{
			Module1.TVMesh_SetPathSpeed(pMesh, fSpeed, false);
		}

		public unsafe void SetPathSpeed(float fSpeed, bool bConstantSpeed)
		{
			Module1.TVMesh_SetPathSpeed(pMesh, fSpeed, bConstantSpeed);
		}

		/// <summary>
		/// With only a radius, both slice and stack counts default to 12, and the two-argument form
		/// still keeps 12 stacks. The int from the native call is returned unchanged.
		/// </summary>
		public unsafe int CreateSphere(float fRadius)
		{
			return Module1.TVMesh_CreateSphere(pMesh, fRadius, 12, 12);
		}

		public unsafe int CreateSphere(float fRadius, int iNumSlices)
		{
			return Module1.TVMesh_CreateSphere(pMesh, fRadius, iNumSlices, 12);
		}

		public unsafe int CreateSphere(float fRadius, int iNumSlices, int iNumStacks)
		{
			return Module1.TVMesh_CreateSphere(pMesh, fRadius, iNumSlices, iNumStacks);
		}

		/// <summary>
		/// The capped flag defaults to true in the three-argument form.
		/// </summary>
		public unsafe int CreateCylinder(float fRadius, float fHeight, int iPrecision)
		{
			return Module1.TVMesh_CreateCylinder(pMesh, fRadius, fHeight, iPrecision, true);
		}

		public unsafe int CreateCylinder(float fRadius, float fHeight, int iPrecision, bool bCapped)
		{
			return Module1.TVMesh_CreateCylinder(pMesh, fRadius, fHeight, iPrecision, bCapped);
		}

		/// <summary>
		/// The six-groups flag defaults to false when only the three dimensions are given.
		/// </summary>
		public unsafe int CreateBox(float fWidth, float fHeight, float fDepth)
		{
			return Module1.TVMesh_CreateBox(pMesh, fWidth, fHeight, fDepth, false);
		}

		public unsafe int CreateBox(float fWidth, float fHeight, float fDepth, bool bSixGroups)
		{
			return Module1.TVMesh_CreateBox(pMesh, fWidth, fHeight, fDepth, bSixGroups);
		}

		public unsafe int GetEntityIndex()
		{
			return Module1.TVMesh_GetEntityIndex(pMesh);
		}

		/// <summary>
		/// The name is converted into a native buffer that lives only for the duration of the
		/// native call. Afterwards it is deleted, and the null check means a null conversion result
		/// is passed through as is and never deleted.
		/// </summary>
		public unsafe void SetMeshName(string sMeshName)
		{
			sbyte *psMeshName = Module1.ConvertStringToChar(sMeshName);
			Module1.TVMesh_SetMeshName(pMesh, psMeshName);
			if(psMeshName != null)
			{
				// The buffer is freed only after TVMesh_SetMeshName has returned, so the native
				// call has to copy the name if it needs it later. Setting the local to null
				// afterwards keeps the stale pointer from being reused.
				Module1.delete(psMeshName);
				psMeshName = null;
			}
		}

		/// <summary>
		/// The pointer returned by the native getter goes straight into ConvertCharToString. Unlike
		/// the buffers this class builds itself, it is never passed to Module1.delete here.
		/// </summary>
		public unsafe string GetMeshName()
		{		
			return Module1.ConvertCharToString(Module1.TVMesh_GetMeshName(pMesh));
		}

		/// <summary>
		/// Loads with both textures and materials enabled. The result is captured in bRetVal before
		/// the filename buffer is freed, so it can still be returned after cleanup.
		/// </summary>
		public unsafe bool LoadXFile(string sFilename)
		{
			sbyte *psFilename = Module1.ConvertStringToChar(sFilename);
			bool bRetVal = Module1.TVMesh_LoadXFile(pMesh, psFilename, true, true);
			if(psFilename != null)
			{
				Module1.delete(psFilename);
				psFilename = null;
			}
			return bRetVal;
		}

		/// <summary>
		/// Only the materials flag is defaulted, to true; the textures flag comes from the caller.
		/// </summary>
		public unsafe bool LoadXFile(string sFilename, bool bLoadTextures)
		{
			sbyte *psFilename = Module1.ConvertStringToChar(sFilename);
			bool bRetVal = Module1.TVMesh_LoadXFile(pMesh, psFilename, bLoadTextures, true);
			if(psFilename != null)
			{
				Module1.delete(psFilename);
				psFilename = null;
			}
			return bRetVal;
		}

		/// <summary>
		/// Both flags come from the caller. The same convert, call, free, return sequence applies
		/// as in the shorter overloads.
		/// </summary>
		public unsafe bool LoadXFile(string sFilename, bool bLoadTextures, bool bLoadMaterials)
		{
			sbyte *psFilename = Module1.ConvertStringToChar(sFilename);
			bool bRetVal = Module1.TVMesh_LoadXFile(pMesh, psFilename, bLoadTextures, bLoadMaterials);
			if(psFilename != null)
			{
				Module1.delete(psFilename);
				psFilename = null;
			}
			return bRetVal;
		}

		/// <summary>
		/// Uses the same defaults as LoadXFile: textures and materials both true.
		/// </summary>
		public unsafe bool LoadTVM(string sFilename)
		{
			sbyte *psFilename = Module1.ConvertStringToChar(sFilename);
			bool bRetVal = Module1.TVMesh_LoadTVM(pMesh, psFilename, true, true);
			if(psFilename != null)
			{
				Module1.delete(psFilename);
				psFilename = null;
			}
			return bRetVal;
		}

		/// <summary>
		/// Materials default to true and textures follow the caller, as in the matching LoadXFile
		/// overload.
		/// </summary>
		public unsafe bool LoadTVM(string sFilename, bool bLoadTextures)
		{
			sbyte *psFilename = Module1.ConvertStringToChar(sFilename);
			bool bRetVal = Module1.TVMesh_LoadTVM(pMesh, psFilename, bLoadTextures, true);
			if(psFilename != null)
			{
				Module1.delete(psFilename);
				psFilename = null;
			}
			return bRetVal;
		}

		public unsafe bool LoadTVM(string sFilename, bool bLoadTextures, bool bLoadMaterials)
		{
			sbyte *psFilename = Module1.ConvertStringToChar(sFilename);
			bool bRetVal = Module1.TVMesh_LoadTVM(pMesh, psFilename, bLoadTextures, bLoadMaterials);
			if(psFilename != null)
			{
				Module1.delete(psFilename);
				psFilename = null;
			}
			return bRetVal;
		}

		/// <summary>
		/// Returns the native success flag. The filename buffer is freed whatever that flag is,
		/// because the cleanup does not depend on bRetVal.
		/// </summary>
		public unsafe bool SaveTVM(string sFilename)
		{
			sbyte *psFilename = Module1.ConvertStringToChar(sFilename);
			bool bRetVal = Module1.TVMesh_SaveTVM(pMesh, psFilename);
			if(psFilename != null)
			{
				Module1.delete(psFilename);
				psFilename = null;
			}
			return bRetVal;
		}

		public unsafe void Render()
		{
			Module1.TVMesh_Render(pMesh);
		}

		/// <summary>
		/// A null shader becomes a null core pointer, which is handed to native code unchanged. The
		/// native boolean is returned as is.
		/// </summary>
		public unsafe bool SetShader(TVShader sShader)
		{
			CTVShader *pCoreShader = null;
			if(sShader != null)
				pCoreShader = sShader.GetCorePointer();
			
			bool bRetVal = Module1.TVMesh_SetShader(pMesh, pCoreShader);
			
			return bRetVal;
		}

		/// <summary>
		/// Defaults to matching the mesh format (true) and group -1. Most overloads in this class
		/// pass -1 as the group when the caller names none.
		/// </summary>
		public unsafe bool SetShaderEx(TVShader sShader)
		{
			CTVShader *pCoreShader = null;
			if(sShader != null)
				pCoreShader = sShader.GetCorePointer();
			
			bool bRetVal = Module1.TVMesh_SetShaderEx(pMesh, pCoreShader, true, -1);
			
			return bRetVal;
		}

		/// <summary>
		/// Only the group is defaulted here, to -1; the format-matching flag comes from the caller.
		/// </summary>
		public unsafe bool SetShaderEx(TVShader sShader, bool bMatchMeshFormat)
		{
			CTVShader *pCoreShader = null;
			if(sShader != null)
				pCoreShader = sShader.GetCorePointer();
			
			bool bRetVal = Module1.TVMesh_SetShaderEx(pMesh, pCoreShader, bMatchMeshFormat, -1);
			
			return bRetVal;
		}

		public unsafe bool SetShaderEx(TVShader sShader, bool bMatchMeshFormat, int iGroupIndex)
		{
			CTVShader *pCoreShader = null;
			if(sShader != null)
				pCoreShader = sShader.GetCorePointer();
			
			bool bRetVal = Module1.TVMesh_SetShaderEx(pMesh, pCoreShader, bMatchMeshFormat, iGroupIndex);
			
			return bRetVal;
		}

		/// <summary>
		/// The group defaults to -1 in the one-argument form.
		/// </summary>
		public unsafe void SetTexture(int iTexture)
		{
			Module1.TVMesh_SetTexture(pMesh, iTexture, -1);
		}

		public unsafe void SetTexture(int iTexture, int iGroup)
		{
			Module1.TVMesh_SetTexture(pMesh, iTexture, iGroup);
		}

		/// <summary>
		/// The layer comes first and the group last, matching the order of the native call. The
		/// group defaults to -1.
		/// </summary>
		public unsafe void SetTextureEx(int iLayer, int iTexture)
		{
			Module1.TVMesh_SetTextureEx(pMesh, iLayer, iTexture, -1);
		}

		public unsafe void SetTextureEx(int iLayer, int iTexture, int iGroup)
		{
			Module1.TVMesh_SetTextureEx(pMesh, iLayer, iTexture, iGroup);
		}

		/// <summary>
		/// Reads with the same -1 group value that SetTexture(int) writes with.
		/// </summary>
		public unsafe int GetTexture()		
		{
			return Module1.TVMesh_GetTexture(pMesh, -1);
		}

		public unsafe int GetTexture(int iGroup)		
		{
			return Module1.TVMesh_GetTexture(pMesh, iGroup);
		}

		/// <summary>
		/// The layer is required and the group defaults to -1, mirroring SetTextureEx.
		/// </summary>
		public unsafe int GetTextureEx(int iLayer)		
		{
			return Module1.TVMesh_GetTextureEx(pMesh, iLayer, -1);
		}

		public unsafe int GetTextureEx(int iLayer, int iGroup)		
		{
			return Module1.TVMesh_GetTextureEx(pMesh, iLayer, iGroup);
		}

		/// <summary>
		/// iTextureMode is passed on as a plain int with no enum cast. The group defaults to -1.
		/// </summary>
		public unsafe void SetTextureLayer(int iLayer, int iTextureMode)
		{
			Module1.TVMesh_SetTextureLayer(pMesh, iLayer, iTextureMode, -1);
		}

		public unsafe void SetTextureLayer(int iLayer, int iTextureMode, int iGroup)
		{
			Module1.TVMesh_SetTextureLayer(pMesh, iLayer, iTextureMode, iGroup);
		}

		public unsafe void SetPosition(float x, float y, float z)
		{
			Module1.TVMesh_SetPosition(pMesh, x, y, z);
		}

		public unsafe void SetRotation(float angleX, float angleY, float angleZ)
		{
			Module1.TVMesh_SetRotation(pMesh, angleX, angleY, angleZ);
		}

		public unsafe void SetScale(float scaleX, float scaleY, float scaleZ)
		{
			Module1.TVMesh_SetScale(pMesh, scaleX, scaleY, scaleZ);
		}

		/// <summary>
		/// bRelative defaults to true in the one-argument overloads of RotateX, RotateY and
		/// RotateZ. The two-argument forms let the caller pass false.
		/// </summary>
		public unsafe void RotateX(float angleX)
		{
			Module1.TVMesh_RotateX(pMesh, angleX, true);
		}

		public unsafe void RotateX(float angleX, bool bRelative)
		{
			Module1.TVMesh_RotateX(pMesh, angleX, bRelative);
		}

		public unsafe void RotateY(float angleY)
		{
			Module1.TVMesh_RotateY(pMesh, angleY, true);
		}

		public unsafe void RotateY(float angleY, bool bRelative)
		{
			Module1.TVMesh_RotateY(pMesh, angleY, bRelative);
		}

		public unsafe void RotateZ(float angleZ)
		{
			Module1.TVMesh_RotateZ(pMesh, angleZ, true);
		}

		public unsafe void RotateZ(float angleZ, bool bRelative)
		{
			Module1.TVMesh_RotateZ(pMesh, angleZ, bRelative);
		}

		/// <summary>
		/// The combined format is passed as a raw int, and the native boolean is returned
		/// unchanged.
		/// </summary>
		public unsafe bool SetMeshFormat(int eCombinedFormat)
		{
			return Module1.TVMesh_SetMeshFormat(pMesh, eCombinedFormat);
		}

		/// <summary>
		/// The group defaults to -1 and the test type is passed as the literal 0. C# converts a
		/// literal 0 implicitly to any enum type, here cCONST_TV_TESTTYPE.
		/// </summary>
		public unsafe void SetCollisionEnable(bool bEnableCollision)
		{
			Module1.TVMesh_SetCollisionEnable(pMesh, bEnableCollision, -1, 0);
		}

		public unsafe void SetCollisionEnable(bool bEnableCollision, int iMeshGroup)
		{
			Module1.TVMesh_SetCollisionEnable(pMesh, bEnableCollision, iMeshGroup, 0);
		}

		/// <summary>
		/// The managed CONST_TV_TESTTYPE is cast by value to the native cCONST_TV_TESTTYPE, so the
		/// two enums have to keep the same numeric members for the meaning to survive. Every other
		/// enum cast in this class relies on the same rule.
		/// </summary>
		public unsafe void SetCollisionEnable(bool bEnableCollision, int iMeshGroup, CONST_TV_TESTTYPE eDefaultTestType)
		{
			Module1.TVMesh_SetCollisionEnable(pMesh, bEnableCollision, iMeshGroup, (cCONST_TV_TESTTYPE)eDefaultTestType);
		}

		/// <summary>
		/// The omitted second UV pair defaults to 0, 0 and the color to -1. The int from native is
		/// returned unchanged, so any meaning it has comes from the native side.
		/// </summary>
		public unsafe int AddVertex(float x, float y, float z, float nx, float ny, float nz, float tu1, float tv1)
		{
			return Module1.TVMesh_AddVertex(pMesh, x, y, z, nx, ny, nz, tu1, tv1, 0, 0, -1);
		}

		public unsafe int AddVertex(float x, float y, float z, float nx, float ny, float nz, float tu1, float tv1, float tu2)
		{
			return Module1.TVMesh_AddVertex(pMesh, x, y, z, nx, ny, nz, tu1, tv1, tu2, 0, -1);
		}

		public unsafe int AddVertex(float x, float y, float z, float nx, float ny, float nz, float tu1, float tv1, float tu2, float tv2)
		{
			return Module1.TVMesh_AddVertex(pMesh, x, y, z, nx, ny, nz, tu1, tv1, tu2, tv2, -1);
		}

		/// <summary>
		/// In the full form every component, including the color, comes from the caller.
		/// </summary>
		public unsafe int AddVertex(float x, float y, float z, float nx, float ny, float nz, float tu1, float tv1, float tu2, float tv2, int color)
		{
			return Module1.TVMesh_AddVertex(pMesh, x, y, z, nx, ny, nz, tu1, tv1, tu2, tv2, color);
		}

		/// <summary>
		/// Unlike AddVertex, SetVertex has no shorter overloads, so every component down to the
		/// color has to be supplied even when only the position changes.
		/// </summary>
		public unsafe int SetVertex(int iVertexId, float x, float y, float z, float nx, float ny, float nz, float tu1, float tv1, float tu2, float tv2, int color)
		{
			return Module1.TVMesh_SetVertex(pMesh, iVertexId, x, y, z, nx, ny, nz, tu1, tv1, tu2, tv2, color);
		}

		/// <summary>
		/// The group defaults to -1 when only a material is given.
		/// </summary>
		public unsafe void SetMaterial(int iMaterial)
		{
			Module1.TVMesh_SetMaterial(pMesh, iMaterial, -1);
		}

		public unsafe void SetMaterial(int iMaterial, int iGroup)
		{
			Module1.TVMesh_SetMaterial(pMesh, iMaterial, iGroup);
		}

		/// <summary>
		/// GetMaterial has no default group, unlike SetMaterial, which falls back to -1.
		/// </summary>
		public unsafe int GetMaterial(int Group)
		{
			return Module1.TVMesh_GetMaterial(pMesh, Group);
		}

		/// <summary>
		/// bForLighting defaults to false.
		/// </summary>
		public unsafe void SetColor(int cColor)
		{
			Module1.TVMesh_SetColor(pMesh, cColor, false);
		}

		public unsafe void SetColor(int cColor, bool bForLighting)
		{
			Module1.TVMesh_SetColor(pMesh, cColor, bForLighting);
		}

		public unsafe void InvertNormals()
		{
			Module1.TVMesh_InvertNormals(pMesh);
		}

		/// <summary>
		/// bCastShadow defaults to true in the three-argument form.
		/// </summary>
		public unsafe void GenerateLightMap(int iWidth, int iHeight, float scale)
		{
			Module1.TVMesh_GenerateLightMap(pMesh, iWidth, iHeight, scale, true);
		}

		public unsafe void GenerateLightMap(int iWidth, int iHeight, float scale, bool bCastShadow)
		{
			Module1.TVMesh_GenerateLightMap(pMesh, iWidth, iHeight, scale, bCastShadow);
		}

		/// <summary>
		/// Calls only the native destroy. It neither clears pMesh nor calls ReleaseCore, so the
		/// wrapper still holds the same pointer afterwards and Dispose remains a separate step.
		/// </summary>
		public unsafe void Destroy()
		{
			Module1.TVMesh_Destroy(pMesh);
		}

		/// <summary>
		/// Both light limits default to -1, and the two-argument form keeps -1 for the point-light
		/// limit.
		/// </summary>
		public unsafe void SetLightingMode(CONST_TV_LIGHTINGMODE eLightingMode)
		{
			Module1.TVMesh_SetLightingMode(pMesh, (cCONST_TV_LIGHTINGMODE)eLightingMode, -1, -1);
		}

		public unsafe void SetLightingMode(CONST_TV_LIGHTINGMODE eLightingMode, int iMaxDirLight)
		{
			Module1.TVMesh_SetLightingMode(pMesh, (cCONST_TV_LIGHTINGMODE)eLightingMode, iMaxDirLight, -1);
		}

		public unsafe void SetLightingMode(CONST_TV_LIGHTINGMODE eLightingMode, int iMaxDirLight, int iMaxPointLight)
		{
			Module1.TVMesh_SetLightingMode(pMesh, (cCONST_TV_LIGHTINGMODE)eLightingMode, iMaxDirLight, iMaxPointLight);
		}

		public unsafe void SetCullMode(CONST_TV_CULLING eCullingMode)
		{
			Module1.TVMesh_SetCullMode(pMesh, (cCONST_TV_CULLING)eCullingMode);
		}

		/// <summary>
		/// Casts the native culling value back to the managed enum, the reverse of SetCullMode.
		/// </summary>
		public unsafe CONST_TV_CULLING GetCullMode()
		{
			return (CONST_TV_CULLING)Module1.TVMesh_GetCullMode(pMesh);
		}

		/// <summary>
		/// The defaults are no collapse into one group and group settings 0. The group-settings
		/// value here defaults to 0, not -1.
		/// </summary>
		public unsafe int CompactMesh()
		{
			return Module1.TVMesh_CompactMesh(pMesh, false, 0);
		}

		public unsafe int CompactMesh(bool bCollapseToOneGroup)
		{
			return Module1.TVMesh_CompactMesh(pMesh, bCollapseToOneGroup, 0);
		}

		public unsafe int CompactMesh(bool bCollapseToOneGroup, int iGroupSettingsToUse)
		{
			return Module1.TVMesh_CompactMesh(pMesh, bCollapseToOneGroup, iGroupSettingsToUse);
		}

		/// <summary>
		/// The parameterless form enables alpha testing with reference value 128, depth writes on
		/// and group -1. Each longer overload replaces one more of these from the left.
		/// </summary>
		public unsafe void SetAlphaTest()
		{
			Module1.TVMesh_SetAlphaTest(pMesh, true, 128, true, -1);
		}

		public unsafe void SetAlphaTest(bool bEnable)
		{
			Module1.TVMesh_SetAlphaTest(pMesh, bEnable, 128, true, -1);
		}

		public unsafe void SetAlphaTest(bool bEnable, int cReferenceValue)
		{
			Module1.TVMesh_SetAlphaTest(pMesh, bEnable, cReferenceValue, true, -1);
		}

		public unsafe void SetAlphaTest(bool bEnable, int cReferenceValue, bool bDepthBufferWrite)
		{
			Module1.TVMesh_SetAlphaTest(pMesh, bEnable, cReferenceValue, bDepthBufferWrite, -1);
		}

		public unsafe void SetAlphaTest(bool bEnable, int cReferenceValue, bool bDepthBufferWrite, int iGroup)
		{
			Module1.TVMesh_SetAlphaTest(pMesh, bEnable, cReferenceValue, bDepthBufferWrite, iGroup);
		}

		/// <summary>
		/// The group defaults to -1.
		/// </summary>
		public unsafe void SetAlphaToCoverage(bool bEnable)
		{
			Module1.TVMesh_SetAlphaToCoverage(pMesh, bEnable, -1);
		}

		public unsafe void SetAlphaToCoverage(bool bEnable, int iGroup)
		{
			Module1.TVMesh_SetAlphaToCoverage(pMesh, bEnable, iGroup);
		}

		/// <summary>
		/// The managed blending mode is cast to the native enum, and the group defaults to -1.
		/// </summary>
		public unsafe void SetBlendingMode(CONST_TV_BLENDINGMODE eMode)
		{
			Module1.TVMesh_SetBlendingMode(pMesh, (cCONST_TV_BLENDINGMODE)eMode, -1);
		}

		public unsafe void SetBlendingMode(CONST_TV_BLENDINGMODE eMode, int iGroup)
		{
			Module1.TVMesh_SetBlendingMode(pMesh, (cCONST_TV_BLENDINGMODE)eMode, iGroup);
		}

		/// <summary>
		/// Source and destination factors are cast separately to cCONST_TV_BLENDEX, and the group
		/// defaults to -1.
		/// </summary>
		public unsafe void SetBlendingModeEx(CONST_TV_BLENDEX eSourceBlend, CONST_TV_BLENDEX eDestBlend)
		{
			Module1.TVMesh_SetBlendingModeEx(pMesh, (cCONST_TV_BLENDEX)eSourceBlend, (cCONST_TV_BLENDEX)eDestBlend, -1);
		}

		public unsafe void SetBlendingModeEx(CONST_TV_BLENDEX eSourceBlend, CONST_TV_BLENDEX eDestBlend, int iGroup)
		{
			Module1.TVMesh_SetBlendingModeEx(pMesh, (cCONST_TV_BLENDEX)eSourceBlend, (cCONST_TV_BLENDEX)eDestBlend, iGroup);
		}

		/// <summary>
		/// The local named pMesh shadows the field, which is why the source is written this.pMesh;
		/// inside this method the bare name means the new wrapper. A null name and shared memory
		/// (true) are passed as defaults.
		/// </summary>
		public unsafe TVMesh Duplicate()
		{
			TVMesh pMesh = null;
			CTVMesh *pCoreMesh = Module1.TVMesh_Duplicate(this.pMesh, null, true);
			// A null native result yields null rather than a wrapper around a null pointer.
			if(pCoreMesh == null)
				return null;
			else
			{
				// The new wrapper receives the duplicated core pointer through SetCorePointer.
				// Unlike GetShader, this path sets no bBorrowed flag on what it returns.
				pMesh = new TVMesh();
				pMesh.SetCorePointer(pCoreMesh);
				return pMesh;
			}
		}

		/// <summary>
		/// The name buffer is freed right after the native call and before the result is checked,
		/// so it is released on both the null and the success path.
		/// </summary>
		public unsafe TVMesh Duplicate(string newMeshName)
		{
			sbyte *psnewMeshName = Module1.ConvertStringToChar(newMeshName);
			TVMesh pMesh = null;
			CTVMesh *pCoreMesh = Module1.TVMesh_Duplicate(this.pMesh, psnewMeshName, true);
			if(psnewMeshName != null)
			{
				Module1.delete(psnewMeshName);
				psnewMeshName = null;
			}
			if(pCoreMesh == null)
				return null;
			else
			{
				pMesh = new TVMesh();
				pMesh.SetCorePointer(pCoreMesh);
				return pMesh;
			}
		}

		/// <summary>
		/// Differs from the one-argument form only in taking bShareMemory from the caller instead
		/// of passing true.
		/// </summary>
		public unsafe TVMesh Duplicate(string newMeshName, bool bShareMemory)
		{
			sbyte *psnewMeshName = Module1.ConvertStringToChar(newMeshName);
			TVMesh pMesh = null;
			CTVMesh *pCoreMesh = Module1.TVMesh_Duplicate(this.pMesh, psnewMeshName, bShareMemory);
			if(psnewMeshName != null)
			{
				Module1.delete(psnewMeshName);
				psnewMeshName = null;
			}
			if(pCoreMesh == null)
				return null;
			else
			{
				pMesh = new TVMesh();
				pMesh.SetCorePointer(pCoreMesh);
				return pMesh;
			}
		}

		/// <summary>
		/// The maximum number of faces per leaf defaults to 32.
		/// </summary>
		public unsafe void ComputeOctree()
		{
			Module1.TVMesh_ComputeOctree(pMesh, 32);
		}

		public unsafe void ComputeOctree(int iMaxFacePerLeaf)
		{
			Module1.TVMesh_ComputeOctree(pMesh, iMaxFacePerLeaf);
		}

		/// <summary>
		/// The group defaults to -1 and the layer to 0.
		/// </summary>
		public unsafe void SetTextureModEnable(bool bEnable)
		{
			Module1.TVMesh_SetTextureModEnable(pMesh, bEnable, -1, 0);
		}

		public unsafe void SetTextureModEnable(bool bEnable, int iGroup)
		{
			Module1.TVMesh_SetTextureModEnable(pMesh, bEnable, iGroup, 0);
		}

		public unsafe void SetTextureModEnable(bool bEnable, int iGroup, int iLayer)
		{
			Module1.TVMesh_SetTextureModEnable(pMesh, bEnable, iGroup, iLayer);
		}

		/// <summary>
		/// The defaults are zero translation, unit scale (1, 1), group -1 and layer 0. Each
		/// overload replaces one more of these in order, so setting a later argument means
		/// supplying every earlier one.
		/// </summary>
		public unsafe void SetTextureModTranslationScale()
		{
			Module1.TVMesh_SetTextureModTranslationScale(pMesh, 0, 0, 1, 1, -1, 0);
		}

		public unsafe void SetTextureModTranslationScale(float fTranslationU)
		{
			Module1.TVMesh_SetTextureModTranslationScale(pMesh, fTranslationU, 0, 1, 1, -1, 0);
		}

		public unsafe void SetTextureModTranslationScale(float fTranslationU, float fTranslationV)
		{
			Module1.TVMesh_SetTextureModTranslationScale(pMesh, fTranslationU, fTranslationV, 1, 1, -1, 0);
		}

		public unsafe void SetTextureModTranslationScale(float fTranslationU, float fTranslationV, float fScaleU)
		{
			Module1.TVMesh_SetTextureModTranslationScale(pMesh, fTranslationU, fTranslationV, fScaleU, 1, -1, 0);
		}

		public unsafe void SetTextureModTranslationScale(float fTranslationU, float fTranslationV, float fScaleU, float fScaleV)
		{
			Module1.TVMesh_SetTextureModTranslationScale(pMesh, fTranslationU, fTranslationV, fScaleU, fScaleV, -1, 0);
		}

		public unsafe void SetTextureModTranslationScale(float fTranslationU, float fTranslationV, float fScaleU, float fScaleV, int iGroup)
		{
			Module1.TVMesh_SetTextureModTranslationScale(pMesh, fTranslationU, fTranslationV, fScaleU, fScaleV, iGroup, 0);
		}

		public unsafe void SetTextureModTranslationScale(float fTranslationU, float fTranslationV, float fScaleU, float fScaleV, int iGroup, int iLayer)
		{
			Module1.TVMesh_SetTextureModTranslationScale(pMesh, fTranslationU, fTranslationV, fScaleU, fScaleV, iGroup, iLayer);
		}

		/// <summary>
		/// The group defaults to -1 and the layer to 0, the same pair used by SetTextureModEnable.
		/// </summary>
		public unsafe void SetTextureModRotation(float fAngleZ)
		{
			Module1.TVMesh_SetTextureModRotation(pMesh, fAngleZ, -1, 0);
		}

		public unsafe void SetTextureModRotation(float fAngleZ, int iGroup)
		{
			Module1.TVMesh_SetTextureModRotation(pMesh, fAngleZ, iGroup, 0);
		}

		public unsafe void SetTextureModRotation(float fAngleZ, int iGroup, int iLayer)
		{
			Module1.TVMesh_SetTextureModRotation(pMesh, fAngleZ, iGroup, iLayer);
		}

		/// <summary>
		/// GetGroupsNumber and GetGroupCount call different native functions, so nothing here
		/// guarantees their results agree.
		/// </summary>
		public unsafe int GetGroupsNumber()
		{
			return Module1.TVMesh_GetGroupsNumber(pMesh);
		}

		/// <summary>
		/// As with GetMeshName, the returned native string is converted and never deleted here.
		/// </summary>
		public unsafe string GetTag()
		{		
			return Module1.ConvertCharToString(Module1.TVMesh_GetTag(pMesh));
		}

		/// <summary>
		/// Follows the same convert, call, delete sequence as SetMeshName, with the same null
		/// guard.
		/// </summary>
		public unsafe void SetTag(string sTagString)
		{
			sbyte *psTagString = Module1.ConvertStringToChar(sTagString);
			Module1.TVMesh_SetTag(pMesh, psTagString);
			if(psTagString != null)
			{
				Module1.delete(psTagString);
				psTagString = null;
			}
		}

		public unsafe void SetPrimitiveType(CONST_TV_PRIMITIVETYPE ePrimitiveType)
		{
			Module1.TVMesh_SetPrimitiveType(pMesh, (cCONST_TV_PRIMITIVETYPE)ePrimitiveType);
		}

		/// <summary>
		/// AddWall defaults to altitude 0, tiling 1 by 1 and a new group (true). Each longer
		/// overload takes over one more of these values in that order.
		/// </summary>
		public unsafe int AddWall(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight)
		{
			return Module1.TVMesh_AddWall(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight, 0, 1, 1, true);
		}

		public unsafe int AddWall(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight, float fAltitude)
		{
			return Module1.TVMesh_AddWall(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight, fAltitude, 1, 1, true);
		}

		public unsafe int AddWall(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight, float fAltitude, float fTileW)
		{
			return Module1.TVMesh_AddWall(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight, fAltitude, fTileW, 1, true);
		}

		public unsafe int AddWall(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight, float fAltitude, float fTileW, float fTileH)
		{
			return Module1.TVMesh_AddWall(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight, fAltitude, fTileW, fTileH, true);
		}

		public unsafe int AddWall(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight, float fAltitude, float fTileW, float fTileH, bool bNewGroup)
		{
			return Module1.TVMesh_AddWall(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight, fAltitude, fTileW, fTileH, bNewGroup);
		}

		/// <summary>
		/// AddWall2 defaults both altitudes to 0, tiling to 1 by 1 and the new-group flag to true.
		/// </summary>
		public unsafe int AddWall2(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight1, float fHeight2)
		{
			return Module1.TVMesh_AddWall2(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight1, fHeight2, 0, 0, 1, 1, true);
		}

		public unsafe int AddWall2(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight1, float fHeight2, float fAltitude1)
		{
			return Module1.TVMesh_AddWall2(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight1, fHeight2, fAltitude1, 0, 1, 1, true);
		}

		public unsafe int AddWall2(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight1, float fHeight2, float fAltitude1, float fAltitude2)
		{
			return Module1.TVMesh_AddWall2(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight1, fHeight2, fAltitude1, fAltitude2, 1, 1, true);
		}

		public unsafe int AddWall2(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight1, float fHeight2, float fAltitude1, float fAltitude2, float fTileW)
		{
			return Module1.TVMesh_AddWall2(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight1, fHeight2, fAltitude1, fAltitude2, fTileW, 1, true);
		}

		public unsafe int AddWall2(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight1, float fHeight2, float fAltitude1, float fAltitude2, float fTileW, float fTileH)
		{
			return Module1.TVMesh_AddWall2(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight1, fHeight2, fAltitude1, fAltitude2, fTileW, fTileH, true);
		}

		public unsafe int AddWall2(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight1, float fHeight2, float fAltitude1, float fAltitude2, float fTileW, float fTileH, bool bNewGroup)
		{
			return Module1.TVMesh_AddWall2(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight1, fHeight2, fAltitude1, fAltitude2, fTileW, fTileH, bNewGroup);
		}

		/// <summary>
		/// AddTriangle defaults the new-group flag to false, unlike AddWall, AddWall2, AddFloor,
		/// AddFaceFromPoint, AddFloorGrid and AddWallGrid, whose short forms pass true.
		/// </summary>
		public unsafe int AddTriangle(int iTexture, float fX1, float fY1, float fZ1, float fX2, float fY2, float fZ2, float fX3, float fY3, float fZ3)
		{
			return Module1.TVMesh_AddTriangle(pMesh, iTexture, fX1, fY1, fZ1, fX2, fY2, fZ2, fX3, fY3, fZ3, 1, 1, false);
		}

		public unsafe int AddTriangle(int iTexture, float fX1, float fY1, float fZ1, float fX2, float fY2, float fZ2, float fX3, float fY3, float fZ3, float fTileW)
		{
			return Module1.TVMesh_AddTriangle(pMesh, iTexture, fX1, fY1, fZ1, fX2, fY2, fZ2, fX3, fY3, fZ3, fTileW, 1, false);
		}

		public unsafe int AddTriangle(int iTexture, float fX1, float fY1, float fZ1, float fX2, float fY2, float fZ2, float fX3, float fY3, float fZ3, float fTileW, float fTileH)
		{
			return Module1.TVMesh_AddTriangle(pMesh, iTexture, fX1, fY1, fZ1, fX2, fY2, fZ2, fX3, fY3, fZ3, fTileW, fTileH, false);
		}

		public unsafe int AddTriangle(int iTexture, float fX1, float fY1, float fZ1, float fX2, float fY2, float fZ2, float fX3, float fY3, float fZ3, float fTileW, float fTileH, bool bNewGroup)
		{
			return Module1.TVMesh_AddTriangle(pMesh, iTexture, fX1, fY1, fZ1, fX2, fY2, fZ2, fX3, fY3, fZ3, fTileW, fTileH, bNewGroup);
		}

		/// <summary>
		/// AddFloor defaults to altitude 0, tiling 1 by 1 and a new group.
		/// </summary>
		public unsafe int AddFloor(int iTexture, float fX1, float fZ1, float fX2, float fZ2)
		{
			return Module1.TVMesh_AddFloor(pMesh, iTexture, fX1, fZ1, fX2, fZ2, 0, 1, 1, true);
		}

		public unsafe int AddFloor(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fAltitude)
		{
			return Module1.TVMesh_AddFloor(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fAltitude, 1, 1, true);
		}

		public unsafe int AddFloor(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fAltitude, float fTileW)
		{
			return Module1.TVMesh_AddFloor(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fAltitude, fTileW, 1, true);
		}

		public unsafe int AddFloor(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fAltitude, float fTileW, float fTileH)
		{
			return Module1.TVMesh_AddFloor(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fAltitude, fTileW, fTileH, true);
		}

		public unsafe int AddFloor(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fAltitude, float fTileW, float fTileH, bool fNewGroup)
		{
			return Module1.TVMesh_AddFloor(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fAltitude, fTileW, fTileH, fNewGroup);
		}

		/// <summary>
		/// With no argument, the texture defaults to 0.
		/// </summary>
		public unsafe int AddFace()
		{
			return Module1.TVMesh_AddFace(pMesh, 0);
		}

		public unsafe int AddFace(int iTexture)
		{
			return Module1.TVMesh_AddFace(pMesh, iTexture);
		}

		/// <summary>
		/// Tiling defaults to 1 by 1 and the new-group flag to true.
		/// </summary>
		public unsafe int AddFaceFromPoint(int iTexture, float fX1, float fY1, float fZ1, float fX2, float fY2, float fZ2, float fX3, float fY3, float fZ3, float fX4, float fY4, float fZ4)
		{
			return Module1.TVMesh_AddFaceFromPoint(pMesh, iTexture, fX1, fY1, fZ1, fX2, fY2, fZ2, fX3, fY3, fZ3, fX4, fY4, fZ4, 1, 1, true);
		}

		public unsafe int AddFaceFromPoint(int iTexture, float fX1, float fY1, float fZ1, float fX2, float fY2, float fZ2, float fX3, float fY3, float fZ3, float fX4, float fY4, float fZ4, float fTileW)
		{
			return Module1.TVMesh_AddFaceFromPoint(pMesh, iTexture, fX1, fY1, fZ1, fX2, fY2, fZ2, fX3, fY3, fZ3, fX4, fY4, fZ4, fTileW, 1, true);
		}

		public unsafe int AddFaceFromPoint(int iTexture, float fX1, float fY1, float fZ1, float fX2, float fY2, float fZ2, float fX3, float fY3, float fZ3, float fX4, float fY4, float fZ4, float fTileW, float fTileH)
		{
			return Module1.TVMesh_AddFaceFromPoint(pMesh, iTexture, fX1, fY1, fZ1, fX2, fY2, fZ2, fX3, fY3, fZ3, fX4, fY4, fZ4, fTileW, fTileH, true);
		}

		public unsafe int AddFaceFromPoint(int iTexture, float fX1, float fY1, float fZ1, float fX2, float fY2, float fZ2, float fX3, float fY3, float fZ3, float fX4, float fY4, float fZ4, float fTileW, float fTileH, bool bNewGroup)
		{
			return Module1.TVMesh_AddFaceFromPoint(pMesh, iTexture, fX1, fY1, fZ1, fX2, fY2, fZ2, fX3, fY3, fZ3, fX4, fY4, fZ4, fTileW, fTileH, bNewGroup);
		}

		/// <summary>
		/// AddWall3D defaults to depth 10, top and bottom both left enabled, altitude 0 and tiling
		/// 1 by 1. None of its overloads exposes a new-group flag.
		/// </summary>
		public unsafe int AddWall3D(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight)
		{
			return Module1.TVMesh_AddWall3D(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight, 10, false, false, 0, 1, 1);
		}

		public unsafe int AddWall3D(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight, float fDepth)
		{
			return Module1.TVMesh_AddWall3D(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight, fDepth, false, false, 0, 1, 1);
		}

		public unsafe int AddWall3D(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight, float fDepth, bool bDisableTop)
		{
			return Module1.TVMesh_AddWall3D(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight, fDepth, bDisableTop, false, 0, 1, 1);
		}

		public unsafe int AddWall3D(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight, float fDepth, bool bDisableTop, bool bDisableBottom)
		{
			return Module1.TVMesh_AddWall3D(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight, fDepth, bDisableTop, bDisableBottom, 0, 1, 1);
		}

		public unsafe int AddWall3D(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight, float fDepth, bool bDisableTop, bool bDisableBottom, float fAltitude)
		{
			return Module1.TVMesh_AddWall3D(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight, fDepth, bDisableTop, bDisableBottom, fAltitude, 1, 1);
		}

		public unsafe int AddWall3D(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight, float fDepth, bool bDisableTop, bool bDisableBottom, float fAltitude, float fTilew)
		{
			return Module1.TVMesh_AddWall3D(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight, fDepth, bDisableTop, bDisableBottom, fAltitude, fTilew, 1);
		}

		public unsafe int AddWall3D(int iTexture, float fX1, float fZ1, float fX2, float fZ2, float fHeight, float fDepth, bool bDisableTop, bool bDisableBottom, float fAltitude, float fTilew, float fFileH)
		{
			return Module1.TVMesh_AddWall3D(pMesh, iTexture, fX1, fZ1, fX2, fZ2, fHeight, fDepth, bDisableTop, bDisableBottom, fAltitude, fTilew, fFileH);
		}

		public unsafe int GetTriangleCount()
		{
			return Module1.TVMesh_GetTriangleCount(pMesh);
		}

		public unsafe int GetVertexCount()
		{
			return Module1.TVMesh_GetVertexCount(pMesh);
		}

		public unsafe int GetGroupCount()
		{
			return Module1.TVMesh_GetGroupCount(pMesh);
		}

		public unsafe void SetBillboardType(CONST_TV_BILLBOARDTYPE eBillboardType)
		{
			Module1.TVMesh_SetBillboardType(pMesh, (cCONST_TV_BILLBOARDTYPE)eBillboardType);
		}

		/// <summary>
		/// ComputeNormals takes no options, while ComputeNormalsEx defaults to fixing seams (true)
		/// with angle threshold 0.
		/// </summary>
		public unsafe void ComputeNormals()
		{
			Module1.TVMesh_ComputeNormals(pMesh);
		}

		public unsafe void ComputeNormalsEx()
		{
			Module1.TVMesh_ComputeNormalsEx(pMesh, true, 0);
		}

		public unsafe void ComputeNormalsEx(bool bFixSeams)
		{
			Module1.TVMesh_ComputeNormalsEx(pMesh, bFixSeams, 0);
		}

		public unsafe void ComputeNormalsEx(bool bFixSeams, float fAngleThreshold)
		{
			Module1.TVMesh_ComputeNormalsEx(pMesh, bFixSeams, fAngleThreshold);
		}

		public unsafe void ComputeBoundings()
		{
			Module1.TVMesh_ComputeBoundings(pMesh);
		}

		public unsafe void ComputeTangents()
		{
			Module1.TVMesh_ComputeTangents(pMesh);
		}

		public unsafe void Enable(bool bEnable)
		{
			Module1.TVMesh_Enable(pMesh, bEnable);
		}

		public unsafe bool IsEnabled()
		{
			return Module1.TVMesh_IsEnabled(pMesh);
		}

		public unsafe bool IsVisible()
		{
			return Module1.TVMesh_IsVisible(pMesh);
		}

		/// <summary>
		/// Both flags are required; there is no shorter overload.
		/// </summary>
		public unsafe void SetShadowCast(bool bEnable, bool bUseAdditiveShadows)
		{
			Module1.TVMesh_SetShadowCast(pMesh, bEnable, bUseAdditiveShadows);
		}

		/// <summary>
		/// A null high-poly mesh is passed to native code as a null pointer. The height layer
		/// defaults to false and the scale hint to 1, and the native int result is returned
		/// unchanged.
		/// </summary>
		public unsafe int GenerateNormalMap(TVMesh pHighPolyMesh, bool bUseTangent, int iWidth, int iHeight, bool bAntialias)
		{
			CTVMesh *pCoreMesh = null;
			if(pHighPolyMesh != null)
				pCoreMesh = pHighPolyMesh.GetCorePointer();
			
			int iRetVal = Module1.TVMesh_GenerateNormalMap(pMesh, pCoreMesh, bUseTangent, iWidth, iHeight, bAntialias, false, 1);
			
			return iRetVal;
		}

		public unsafe int GenerateNormalMap(TVMesh pHighPolyMesh, bool bUseTangent, int iWidth, int iHeight, bool bAntialias, bool bUseHeightLayer)
		{
			CTVMesh *pCoreMesh = null;
			if(pHighPolyMesh != null)
				pCoreMesh = pHighPolyMesh.GetCorePointer();
			
			int iRetVal = Module1.TVMesh_GenerateNormalMap(pMesh, pCoreMesh, bUseTangent, iWidth, iHeight, bAntialias, bUseHeightLayer, 1);
			
			return iRetVal;
		}

		/// <summary>
		/// The full form takes the scale hint from the caller and otherwise does the same
		/// unwrapping as the shorter overloads.
		/// </summary>
		public unsafe int GenerateNormalMap(TVMesh pHighPolyMesh, bool bUseTangent, int iWidth, int iHeight, bool bAntialias, bool bUseHeightLayer, float fScaleHint)
		{
			CTVMesh *pCoreMesh = null;
			if(pHighPolyMesh != null)
				pCoreMesh = pHighPolyMesh.GetCorePointer();
			
			int iRetVal = Module1.TVMesh_GenerateNormalMap(pMesh, pCoreMesh, bUseTangent, iWidth, iHeight, bAntialias, bUseHeightLayer, fScaleHint);
			
			return iRetVal;
		}

		public unsafe void Update()
		{
			Module1.TVMesh_Update(pMesh);
		}

		public unsafe void ForceMatrixUpdate()
		{
			Module1.TVMesh_ForceMatrixUpdate(pMesh);
		}

		public unsafe void ResetMesh()
		{
			Module1.TVMesh_ResetMesh(pMesh);
		}

		/// <summary>
		/// The defaults are position epsilon 0.1f and normal epsilon 1. The two-argument form keeps
		/// the normal epsilon at 1.
		/// </summary>
		public unsafe bool WeldVertices()
		{
			return Module1.TVMesh_WeldVertices(pMesh, 0.1f, 1);
		}

		public unsafe bool WeldVertices(float fPositionEpsilon)
		{
			return Module1.TVMesh_WeldVertices(pMesh, fPositionEpsilon, 1);
		}

		public unsafe bool WeldVertices(float fPositionEpsilon, float fNormalEpsilon)
		{
			return Module1.TVMesh_WeldVertices(pMesh, fPositionEpsilon, fNormalEpsilon);
		}

		/// <summary>
		/// 0xFFFFFF00 is above int.MaxValue as a literal, so unchecked is needed to reinterpret its
		/// bits as the int -256 that the cColor argument takes.
		/// </summary>
		public unsafe void ShowBoundingBox(bool bShow)
		{
			Module1.TVMesh_ShowBoundingBox(pMesh, bShow, unchecked((int)0xFFFFFF00));
		}

		public unsafe void ShowBoundingBox(bool bShow, int cColor)
		{
			Module1.TVMesh_ShowBoundingBox(pMesh, bShow, cColor);
		}

		public unsafe void MoveRelative(float fForward, float fUp, float fRight)
		{
			Module1.TVMesh_MoveRelative(pMesh, fForward, fUp, fRight);
		}

		public unsafe void SetMeshCenter(float fX, float fY, float fZ)
		{
			Module1.TVMesh_SetMeshCenter(pMesh, fX, fY, fZ);
		}

		public unsafe void SetTextureClamping(bool bClampTextures)
		{
			Module1.TVMesh_SetTextureClamping(pMesh, bClampTextures);
		}

		/// <summary>
		/// The group defaults to -1, as in GetTriangleCountEx.
		/// </summary>
		public unsafe int GetVertexCountEx()
		{
			return Module1.TVMesh_GetVertexCountEx(pMesh, -1);
		}

		public unsafe int GetVertexCountEx(int iGroup)
		{
			return Module1.TVMesh_GetVertexCountEx(pMesh, iGroup);
		}

		public unsafe int GetTriangleCountEx()
		{
			return Module1.TVMesh_GetTriangleCountEx(pMesh, -1);
		}

		public unsafe int GetTriangleCountEx(int iGroup)
		{
			return Module1.TVMesh_GetTriangleCountEx(pMesh, iGroup);
		}

		/// <summary>
		/// The int is passed to native code unchanged; GetUserData reads it back through a separate
		/// native call.
		/// </summary>
		public unsafe void SetUserData(int iUserDataOrPointer)
		{
			Module1.TVMesh_SetUserData(pMesh, iUserDataOrPointer);
		}

		public unsafe int GetUserData()
		{
			return Module1.TVMesh_GetUserData(pMesh);
		}

		/// <summary>
		/// The defaults are mode 0, group -1 and layer 0, each replaced in order by the longer
		/// overloads.
		/// </summary>
		public unsafe void SetSphereMapping(bool bEnable)
		{
			Module1.TVMesh_SetSphereMapping(pMesh, bEnable, 0, -1, 0);
		}

		public unsafe void SetSphereMapping(bool bEnable, int iMode)
		{
			Module1.TVMesh_SetSphereMapping(pMesh, bEnable, iMode, -1, 0);
		}

		public unsafe void SetSphereMapping(bool bEnable, int iMode, int iGroup)
		{
			Module1.TVMesh_SetSphereMapping(pMesh, bEnable, iMode, iGroup, 0);
		}

		public unsafe void SetSphereMapping(bool bEnable, int iMode, int iGroup, int iLayer)
		{
			Module1.TVMesh_SetSphereMapping(pMesh, bEnable, iMode, iGroup, iLayer);
		}

		public unsafe void CreateTeapot()
		{
			Module1.TVMesh_CreateTeapot(pMesh);
		}

		/// <summary>
		/// The defaults are keep matrix (true) and no scale removal (false).
		/// </summary>
		public unsafe void AttachTo(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
		{
			Module1.TVMesh_AttachTo(pMesh, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, true, false);
		}

		public unsafe void AttachTo(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, bool bKeepMatrix)
		{
			Module1.TVMesh_AttachTo(pMesh, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, bKeepMatrix, false);
		}

		public unsafe void AttachTo(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, bool bKeepMatrix, bool bRemoveScale)
		{
			Module1.TVMesh_AttachTo(pMesh, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, bKeepMatrix, bRemoveScale);
		}

		/// <summary>
		/// SetParent passes only the node type, index and sub-index. SetParentEx adds translation
		/// and rotation offsets and a scale flag.
		/// </summary>
		public unsafe void SetParent(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
		{
			Module1.TVMesh_SetParent(pMesh, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex);
		}

		/// <summary>
		/// All six offsets default to zero and scale removal to false. The overloads fill
		/// translation X, Y, Z and then rotation X, Y, Z, so giving a rotation offset means
		/// supplying all three translations first.
		/// </summary>
		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
		{
			Module1.TVMesh_SetParentEx(pMesh, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, 0, 0, 0, 0, 0, 0, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX)
		{
			Module1.TVMesh_SetParentEx(pMesh, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, 0, 0, 0, 0, 0, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY)
		{
			Module1.TVMesh_SetParentEx(pMesh, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, 0, 0, 0, 0, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ)
		{
			Module1.TVMesh_SetParentEx(pMesh, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, 0, 0, 0, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX)
		{
			Module1.TVMesh_SetParentEx(pMesh, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, 0, 0, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY)
		{
			Module1.TVMesh_SetParentEx(pMesh, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, 0, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ)
		{
			Module1.TVMesh_SetParentEx(pMesh, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ, bool bRemoveScale)
		{
			Module1.TVMesh_SetParentEx(pMesh, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ, bRemoveScale);
		}

		/// <summary>
		/// The defaults are no subsurface, order 6, 1024 rays and 1 bounce, each replaced in order
		/// by the longer overloads.
		/// </summary>
		public unsafe bool ComputePRT()
		{
			return Module1.TVMesh_ComputePRT(pMesh, false, 6, 1024, 1);
		}

		public unsafe bool ComputePRT(bool bUseSubSurface)
		{
			return Module1.TVMesh_ComputePRT(pMesh, bUseSubSurface, 6, 1024, 1);
		}

		public unsafe bool ComputePRT(bool bUseSubSurface, int iOrder)
		{
			return Module1.TVMesh_ComputePRT(pMesh, bUseSubSurface, iOrder, 1024, 1);
		}

		public unsafe bool ComputePRT(bool bUseSubSurface, int iOrder, int iNumRays)
		{
			return Module1.TVMesh_ComputePRT(pMesh, bUseSubSurface, iOrder, iNumRays, 1);
		}

		public unsafe bool ComputePRT(bool bUseSubSurface, int iOrder, int iNumRays, int iNumBouces)
		{
			return Module1.TVMesh_ComputePRT(pMesh, bUseSubSurface, iOrder, iNumRays, iNumBouces);
		}

		/// <summary>
		/// Converts the name, passes it with the group index and frees the buffer afterwards, under
		/// the same null guard as the other string setters.
		/// </summary>
		public unsafe void SetGroupName(int iGroup, string sName)
		{
			sbyte *psName = Module1.ConvertStringToChar(sName);
			Module1.TVMesh_SetGroupName(pMesh, iGroup, psName);
			if(psName != null)
			{
				Module1.delete(psName);
				psName = null;
			}
		}

		/// <summary>
		/// The returned native string is converted and not deleted here.
		/// </summary>
		public unsafe string GetGroupName(int iGroup)
		{		
			return Module1.ConvertCharToString(Module1.TVMesh_GetGroupName(pMesh, iGroup));
		}

		/// <summary>
		/// CreateCone has a single overload, so capped must always be given.
		/// </summary>
		public unsafe int CreateCone(float fRadius, float fHeight, int iPrecision, bool bCapped)
		{
			return Module1.TVMesh_CreateCone(pMesh, fRadius, fHeight, iPrecision, bCapped);
		}

		public unsafe void SetGroupEnable(int iGroup, bool bEnable)
		{
			Module1.TVMesh_SetGroupEnable(pMesh, iGroup, bEnable);
		}

		/// <summary>
		/// Forwards the group index and returns the native flag unchanged.
		/// </summary>
		public unsafe bool GetGroupEnable(int iGroup)
		{
			return Module1.TVMesh_GetGroupEnable(pMesh, iGroup);
		}

		/// <summary>
		/// The point size defaults to 0.1f.
		/// </summary>
		public unsafe void SetPointParameters(bool bPointSprite, bool bPointScale)
		{
			Module1.TVMesh_SetPointParameters(pMesh, bPointSprite, bPointScale, 0.1f);
		}

		public unsafe void SetPointParameters(bool bPointSprite, bool bPointScale, float fPointSize)
		{
			Module1.TVMesh_SetPointParameters(pMesh, bPointSprite, bPointScale, fPointSize);
		}

		/// <summary>
		/// AddFloorGrid defaults to altitude 0, tiling 1 by 1 and a new group. The two cell counts
		/// are always required.
		/// </summary>
		public unsafe int AddFloorGrid(int iTexture, float fX1, float fZ1, float fX2, float fZ2, int iNumCellsX, int iNumCellsZ)
		{
			return Module1.TVMesh_AddFloorGrid(pMesh, iTexture, fX1, fZ1, fX2, fZ2, iNumCellsX, iNumCellsZ, 0, 1, 1, true);
		}

		public unsafe int AddFloorGrid(int iTexture, float fX1, float fZ1, float fX2, float fZ2, int iNumCellsX, int iNumCellsZ, float fAltitude)
		{
			return Module1.TVMesh_AddFloorGrid(pMesh, iTexture, fX1, fZ1, fX2, fZ2, iNumCellsX, iNumCellsZ, fAltitude, 1, 1, true);
		}

		public unsafe int AddFloorGrid(int iTexture, float fX1, float fZ1, float fX2, float fZ2, int iNumCellsX, int iNumCellsZ, float fAltitude, float fTileU)
		{
			return Module1.TVMesh_AddFloorGrid(pMesh, iTexture, fX1, fZ1, fX2, fZ2, iNumCellsX, iNumCellsZ, fAltitude, fTileU, 1, true);
		}

		public unsafe int AddFloorGrid(int iTexture, float fX1, float fZ1, float fX2, float fZ2, int iNumCellsX, int iNumCellsZ, float fAltitude, float fTileU, float fTileV)
		{
			return Module1.TVMesh_AddFloorGrid(pMesh, iTexture, fX1, fZ1, fX2, fZ2, iNumCellsX, iNumCellsZ, fAltitude, fTileU, fTileV, true);
		}

		public unsafe int AddFloorGrid(int iTexture, float fX1, float fZ1, float fX2, float fZ2, int iNumCellsX, int iNumCellsZ, float fAltitude, float fTileU, float fTileV, bool bNewGroup)
		{
			return Module1.TVMesh_AddFloorGrid(pMesh, iTexture, fX1, fZ1, fX2, fZ2, iNumCellsX, iNumCellsZ, fAltitude, fTileU, fTileV, bNewGroup);
		}

		/// <summary>
		/// AddWallGrid uses the same defaults after the height: altitude 0, tiling 1 by 1 and a new
		/// group.
		/// </summary>
		public unsafe int AddWallGrid(int iTexture, float fX1, float fZ1, float fX2, float fZ2, int iNumCellsX, int iNumCellsZ, float fHeight)
		{
			return Module1.TVMesh_AddWallGrid(pMesh, iTexture, fX1, fZ1, fX2, fZ2, iNumCellsX, iNumCellsZ, fHeight, 0, 1, 1, true);
		}

		public unsafe int AddWallGrid(int iTexture, float fX1, float fZ1, float fX2, float fZ2, int iNumCellsX, int iNumCellsZ, float fHeight, float fAltitude)
		{
			return Module1.TVMesh_AddWallGrid(pMesh, iTexture, fX1, fZ1, fX2, fZ2, iNumCellsX, iNumCellsZ, fHeight, fAltitude, 1, 1, true);
		}

		public unsafe int AddWallGrid(int iTexture, float fX1, float fZ1, float fX2, float fZ2, int iNumCellsX, int iNumCellsZ, float fHeight, float fAltitude, float fTileU)
		{
			return Module1.TVMesh_AddWallGrid(pMesh, iTexture, fX1, fZ1, fX2, fZ2, iNumCellsX, iNumCellsZ, fHeight, fAltitude, fTileU, 1, true);
		}

		public unsafe int AddWallGrid(int iTexture, float fX1, float fZ1, float fX2, float fZ2, int iNumCellsX, int iNumCellsZ, float fHeight, float fAltitude, float fTileU, float fTileV)
		{
			return Module1.TVMesh_AddWallGrid(pMesh, iTexture, fX1, fZ1, fX2, fZ2, iNumCellsX, iNumCellsZ, fHeight, fAltitude, fTileU, fTileV, true);
		}

		public unsafe int AddWallGrid(int iTexture, float fX1, float fZ1, float fX2, float fZ2, int iNumCellsX, int iNumCellsZ, float fHeight, float fAltitude, float fTileU, float fTileV, bool bNewGroup)
		{
			return Module1.TVMesh_AddWallGrid(pMesh, iTexture, fX1, fZ1, fX2, fZ2, iNumCellsX, iNumCellsZ, fHeight, fAltitude, fTileU, fTileV, bNewGroup);
		}

		/// <summary>
		/// Builds two buffers, text and font name, before the native call and frees both after it,
		/// font name first. Each null check guards only its own buffer. The defaults are extrude 1,
		/// deviation 0, and bold and underline off.
		/// </summary>
		public unsafe void Create3DText(string sText, string sFontName, float fFontSize)
		{
			sbyte *psText = Module1.ConvertStringToChar(sText);
			sbyte *psFontName = Module1.ConvertStringToChar(sFontName);
			Module1.TVMesh_Create3DText(pMesh, psText, psFontName, fFontSize, 1, 0, false, false);
			// The font-name buffer is released first, and the text buffer after it, in reverse
			// order of creation.
			if(psFontName != null)
			{
				Module1.delete(psFontName);
				psFontName = null;
			}
			if(psText != null)
			{
				Module1.delete(psText);
				psText = null;
			}
		}

		public unsafe void Create3DText(string sText, string sFontName, float fFontSize, float fExtrude)
		{
			sbyte *psText = Module1.ConvertStringToChar(sText);
			sbyte *psFontName = Module1.ConvertStringToChar(sFontName);
			Module1.TVMesh_Create3DText(pMesh, psText, psFontName, fFontSize, fExtrude, 0, false, false);
			if(psFontName != null)
			{
				Module1.delete(psFontName);
				psFontName = null;
			}
			if(psText != null)
			{
				Module1.delete(psText);
				psText = null;
			}
		}

		public unsafe void Create3DText(string sText, string sFontName, float fFontSize, float fExtrude, float fDeviation)
		{
			sbyte *psText = Module1.ConvertStringToChar(sText);
			sbyte *psFontName = Module1.ConvertStringToChar(sFontName);
			Module1.TVMesh_Create3DText(pMesh, psText, psFontName, fFontSize, fExtrude, fDeviation, false, false);
			if(psFontName != null)
			{
				Module1.delete(psFontName);
				psFontName = null;
			}
			if(psText != null)
			{
				Module1.delete(psText);
				psText = null;
			}
		}

		public unsafe void Create3DText(string sText, string sFontName, float fFontSize, float fExtrude, float fDeviation, bool bFontBold)
		{
			sbyte *psText = Module1.ConvertStringToChar(sText);
			sbyte *psFontName = Module1.ConvertStringToChar(sFontName);
			Module1.TVMesh_Create3DText(pMesh, psText, psFontName, fFontSize, fExtrude, fDeviation, bFontBold, false);
			if(psFontName != null)
			{
				Module1.delete(psFontName);
				psFontName = null;
			}
			if(psText != null)
			{
				Module1.delete(psText);
				psText = null;
			}
		}

		public unsafe void Create3DText(string sText, string sFontName, float fFontSize, float fExtrude, float fDeviation, bool bFontBold, bool bFontUnderline)
		{
			sbyte *psText = Module1.ConvertStringToChar(sText);
			sbyte *psFontName = Module1.ConvertStringToChar(sFontName);
			Module1.TVMesh_Create3DText(pMesh, psText, psFontName, fFontSize, fExtrude, fDeviation, bFontBold, bFontUnderline);
			if(psFontName != null)
			{
				Module1.delete(psFontName);
				psFontName = null;
			}
			if(psText != null)
			{
				Module1.delete(psText);
				psText = null;
			}
		}

		public unsafe void SetOverlay(bool bEnable)
		{
			Module1.TVMesh_SetOverlay(pMesh, bEnable);
		}

		/// <summary>
		/// Max charts defaults to 0 and the texture coordinate layer to 1.
		/// </summary>
		public unsafe void GenerateUV(int iTextureWidth, int iTextureHeight)
		{
			Module1.TVMesh_GenerateUV(pMesh, iTextureWidth, iTextureHeight, 0, 1);
		}

		public unsafe void GenerateUV(int iTextureWidth, int iTextureHeight, int iMaxCharts)
		{
			Module1.TVMesh_GenerateUV(pMesh, iTextureWidth, iTextureHeight, iMaxCharts, 1);
		}

		public unsafe void GenerateUV(int iTextureWidth, int iTextureHeight, int iMaxCharts, int iLayerCoord)
		{
			Module1.TVMesh_GenerateUV(pMesh, iTextureWidth, iTextureHeight, iMaxCharts, iLayerCoord);
		}

		/// <summary>
		/// After the texture size, the defaults match ComputePRT: no subsurface, order 6, 1024
		/// rays, 1 bounce.
		/// </summary>
		public unsafe bool ComputePerPixelPRT(int iTextureWidth, int iTextureHeight)
		{
			return Module1.TVMesh_ComputePerPixelPRT(pMesh, iTextureWidth, iTextureHeight, false, 6, 1024, 1);
		}

		public unsafe bool ComputePerPixelPRT(int iTextureWidth, int iTextureHeight, bool bUseSubSurface)
		{
			return Module1.TVMesh_ComputePerPixelPRT(pMesh, iTextureWidth, iTextureHeight, bUseSubSurface, 6, 1024, 1);
		}

		public unsafe bool ComputePerPixelPRT(int iTextureWidth, int iTextureHeight, bool bUseSubSurface, int iOrder)
		{
			return Module1.TVMesh_ComputePerPixelPRT(pMesh, iTextureWidth, iTextureHeight, bUseSubSurface, iOrder, 1024, 1);
		}

		public unsafe bool ComputePerPixelPRT(int iTextureWidth, int iTextureHeight, bool bUseSubSurface, int iOrder, int iNumRays)
		{
			return Module1.TVMesh_ComputePerPixelPRT(pMesh, iTextureWidth, iTextureHeight, bUseSubSurface, iOrder, iNumRays, 1);
		}

		public unsafe bool ComputePerPixelPRT(int iTextureWidth, int iTextureHeight, bool bUseSubSurface, int iOrder, int iNumRays, int iNumBounces)
		{
			return Module1.TVMesh_ComputePerPixelPRT(pMesh, iTextureWidth, iTextureHeight, bUseSubSurface, iOrder, iNumRays, iNumBounces);
		}

		/// <summary>
		/// Box culling defaults to false.
		/// </summary>
		public unsafe void EnableFrustumCulling(bool bEnable)
		{
			Module1.TVMesh_EnableFrustumCulling(pMesh, bEnable, false);
		}

		public unsafe void EnableFrustumCulling(bool bEnable, bool bUseBoxCulling)
		{
			Module1.TVMesh_EnableFrustumCulling(pMesh, bEnable, bUseBoxCulling);
		}

		/// <summary>
		/// Removing the parent scale defaults to true and position-only attachment to false.
		/// </summary>
		public unsafe void SetAttachMode()
		{
			Module1.TVMesh_SetAttachMode(pMesh, true, false);
		}

		public unsafe void SetAttachMode(bool bRemoveParentScale)
		{
			Module1.TVMesh_SetAttachMode(pMesh, bRemoveParentScale, false);
		}

		public unsafe void SetAttachMode(bool bRemoveParentScale, bool bOnlyPosition)
		{
			Module1.TVMesh_SetAttachMode(pMesh, bRemoveParentScale, bOnlyPosition);
		}

		/// <summary>
		/// The node key defaults to 0.
		/// </summary>
		public unsafe void ResetPath()
		{
			Module1.TVMesh_ResetPath(pMesh, 0);
		}

		public unsafe void ResetPath(float fNodeKey)
		{
			Module1.TVMesh_ResetPath(pMesh, fNodeKey);
		}

		/// <summary>
		/// The generation status and progress queries forward straight to native code; nothing in
		/// this wrapper waits or polls.
		/// </summary>
		public unsafe bool IsGeneratingNormalMap()
		{
			return Module1.TVMesh_IsGeneratingNormalMap(pMesh);
		}

		public unsafe bool IsComputingPRT()
		{
			return Module1.TVMesh_IsComputingPRT(pMesh);
		}

		public unsafe float GetNormalMapGenerationProgress()
		{
			return Module1.TVMesh_GetNormalMapGenerationProgress(pMesh);
		}

		public unsafe float GetPRTComputationProgress()
		{
			return Module1.TVMesh_GetPRTComputationProgress(pMesh);
		}

		/// <summary>
		/// Casts the native lighting mode back to the managed enum, the reverse of SetLightingMode.
		/// </summary>
		public unsafe CONST_TV_LIGHTINGMODE GetLightingMode()
		{
			return (CONST_TV_LIGHTINGMODE)Module1.TVMesh_GetLightingMode(pMesh);
		}

		public unsafe void CancelGeneration()
		{
			Module1.TVMesh_CancelGeneration(pMesh);
		}

		public unsafe void SetCollisionUVSet(int iTexCoordSet)
		{
			Module1.TVMesh_SetCollisionUVSet(pMesh, iTexCoordSet);
		}

		/// <summary>
		/// The group defaults to -1. A null native shader gives null; otherwise each call builds a
		/// new TVShader wrapper, so two calls return different managed objects even for the same
		/// core pointer.
		/// </summary>
		public unsafe TVShader GetShader()
		{
			TVShader pShader = null;
			CTVShader *pCoreShader = Module1.TVMesh_GetShader(pMesh, -1);
			if(pCoreShader == null)
				return null;
			else
			{
				pShader = new TVShader();
				pShader.SetCorePointer(pCoreShader);
				// The wrapper is marked bBorrowed, which the mesh wrappers returned by Duplicate
				// are not.
				pShader.bBorrowed = true;
				return pShader;
			}
		}

		public unsafe TVShader GetShader(int iGroup)
		{
			TVShader pShader = null;
			CTVShader *pCoreShader = Module1.TVMesh_GetShader(pMesh, iGroup);
			if(pCoreShader == null)
				return null;
			else
			{
				pShader = new TVShader();
				pShader.SetCorePointer(pCoreShader);
				pShader.bBorrowed = true;
				return pShader;
			}
		}

		public unsafe float GetPathCurrentNode()
		{
			return Module1.TVMesh_GetPathCurrentNode(pMesh);
		}

		/// <summary>
		/// The name buffer is freed before the group index is returned, so the result stays
		/// available after cleanup.
		/// </summary>
		public unsafe int GetGroupFromName(string sName)
		{
			sbyte *psName = Module1.ConvertStringToChar(sName);
			int iRetVal = Module1.TVMesh_GetGroupFromName(pMesh, psName);
			if(psName != null)
			{
				Module1.delete(psName);
				psName = null;
			}
			return iRetVal;
		}

		public unsafe int GetGroupFromVertex(int iVertex)
		{
			return Module1.TVMesh_GetGroupFromVertex(pMesh, iVertex);
		}

		/// <summary>
		/// bUseFaceAdjacency defaults to true.
		/// </summary>
		public unsafe void SetTangentParameters(float fMaxAngleForSharedNormals, float fMaxAngleForSharedTangents)
		{
			Module1.TVMesh_SetTangentParameters(pMesh, fMaxAngleForSharedNormals, fMaxAngleForSharedTangents, true);
		}

		public unsafe void SetTangentParameters(float fMaxAngleForSharedNormals, float fMaxAngleForSharedTangents, bool bUseFaceAdjacency)
		{
			Module1.TVMesh_SetTangentParameters(pMesh, fMaxAngleForSharedNormals, fMaxAngleForSharedTangents, bUseFaceAdjacency);
		}

		/// <summary>
		/// Calls ReleaseCore only when called with true; the false path does nothing. Being
		/// protected virtual, it lets a derived class add its own cleanup to the disposal path.
		/// </summary>
		protected virtual void Dispose(bool bDisposing)
		{
			if(bDisposing)
				ReleaseCore();
		}

		/// <summary>
		/// Runs Dispose(true) and then GC.SuppressFinalize, so the runtime skips any finalizer for
		/// this instance. Nothing here records that disposal already happened, so a second Dispose
		/// call reaches ReleaseCore again.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
