/*
 * Exposes a native actor object to managed code through the pointer pActor. Nearly every public
 * method forwards its arguments to a member of the CTVActor struct reached through that pointer,
 * so the pointer must be set before any call. Overloads with fewer parameters fill the rest with
 * fixed defaults and then follow the same native path as the fullest overload. Strings going in
 * are copied into native char buffers by Module1.ConvertStringToChar and released with
 * Module1.delete after the native call; strings coming back go through
 * Module1.ConvertCharToString. Native pointers returned by the actor are wrapped in new TVActor,
 * TVMesh or TVShader objects, and Dispose(true) passes cleanup to ReleaseActor.
 */
using System;
using System.Runtime.InteropServices;
namespace RALVEVEX
{
	public partial class TVActor : IDisposable
	{
		/// <summary>
		/// Native actor that every forwarding method dereferences without a null check. Duplicate
		/// fills it on a fresh instance through SetCorePointer.
		/// </summary>
		private unsafe CTVActor* pActor;

		/// <summary>
		/// Returns the raw native pointer itself, not a copy of the actor. BindToActor on another
		/// TVActor relies on this to reach this actor's native object, so the pointer stays valid
		/// only while the native actor does.
		/// </summary>
		public unsafe CTVActor* GetCorePointer()
		{
			return this.pActor;
		}

		/// <summary>
		/// Reads the index field straight from the native struct instead of calling a native
		/// method, so it reflects whatever value SetIndex or the native side last stored there.
		/// </summary>
		public unsafe int GetIndex()
		{
			return this.pActor->index;
		}

		/// <summary>
		/// Writes only the native index field; nothing else in this class is updated alongside it.
		/// </summary>
		public unsafe void SetIndex(int iIndex)
		{
			this.pActor->index = iIndex;
		}

		/// <summary>
		/// A null TVPath is turned into a null native path pointer rather than rejected. Actor
		/// orientation along the path defaults to true here.
		/// </summary>
		public unsafe void SetPath(TVPath pPath)
		{
			CTVPath* pTVPath = null;
			if (pPath != null)
			{
				pTVPath = pPath.GetCorePointer();
			}
			this.pActor->SetPath(pTVPath, true);
		}

		/// <summary>
		/// Same null handling as the shorter overload, but the caller chooses whether the actor is
		/// oriented along the path.
		/// </summary>
		public unsafe void SetPath(TVPath pPath, [MarshalAs(UnmanagedType.U1)] bool bOrientActor)
		{
			CTVPath* pTVPath = null;
			if (pPath != null)
			{
				pTVPath = pPath.GetCorePointer();
			}
			this.pActor->SetPath(pTVPath, bOrientActor);
		}

		/// <summary>
		/// Leaves the constant-speed flag false; use the two-argument overload to turn it on.
		/// </summary>
		public unsafe void SetPathSpeed(float fSpeed)
		{
			this.pActor->SetPathSpeed(fSpeed, false);
		}

		public unsafe void SetPathSpeed(float fSpeed, [MarshalAs(UnmanagedType.U1)] bool bConstantSpeed)
		{
			this.pActor->SetPathSpeed(fSpeed, bConstantSpeed);
		}

		/// <summary>
		/// Loads with both bLoadTextures and bLoadMaterials set to true. The three-argument
		/// overload lets both flags be chosen.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Load(string datasource)
		{
			// The buffer comes from ConvertStringToChar and is deleted as soon as the native call
			// returns, so the native loader can only use the pointer for the length of this call.
			sbyte* ptr = Module1.ConvertStringToChar(datasource);
			bool result = this.pActor->Load(ptr, true, true);
			// Module1.delete runs only when a buffer was actually produced.
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		/// <summary>
		/// Textures follow the argument, while materials are still loaded (true).
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Load(string datasource, [MarshalAs(UnmanagedType.U1)] bool bLoadTextures)
		{
			sbyte* ptr = Module1.ConvertStringToChar(datasource);
			bool result = this.pActor->Load(ptr, bLoadTextures, true);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Load(string datasource, [MarshalAs(UnmanagedType.U1)] bool bLoadTextures, [MarshalAs(UnmanagedType.U1)] bool bLoadMaterials)
		{
			sbyte* ptr = Module1.ConvertStringToChar(datasource);
			bool result = this.pActor->Load(ptr, bLoadTextures, bLoadMaterials);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		/// <summary>
		/// Same convert, call and free sequence as Load, but the native LoadTVA is called, with
		/// both texture and material loading on.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool LoadTVA(string datasource)
		{
			sbyte* ptr = Module1.ConvertStringToChar(datasource);
			bool result = this.pActor->LoadTVA(ptr, true, true);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool LoadTVA(string datasource, [MarshalAs(UnmanagedType.U1)] bool bLoadTextures)
		{
			sbyte* ptr = Module1.ConvertStringToChar(datasource);
			bool result = this.pActor->LoadTVA(ptr, bLoadTextures, true);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		/// <summary>
		/// Fullest LoadTVA overload; the shorter ones forward true for any flag they omit.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool LoadTVA(string datasource, [MarshalAs(UnmanagedType.U1)] bool bLoadTextures, [MarshalAs(UnmanagedType.U1)] bool bLoadMaterials)
		{
			sbyte* ptr = Module1.ConvertStringToChar(datasource);
			bool result = this.pActor->LoadTVA(ptr, bLoadTextures, bLoadMaterials);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		/// <summary>
		/// Calls the native LoadXFile with texture and material loading both on; the same
		/// string-buffer lifetime rule as Load applies.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool LoadXFile(string datasource)
		{
			sbyte* ptr = Module1.ConvertStringToChar(datasource);
			bool result = this.pActor->LoadXFile(ptr, true, true);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool LoadXFile(string datasource, [MarshalAs(UnmanagedType.U1)] bool bLoadTextures)
		{
			sbyte* ptr = Module1.ConvertStringToChar(datasource);
			bool result = this.pActor->LoadXFile(ptr, bLoadTextures, true);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		/// <summary>
		/// Fullest LoadXFile overload; its result is the native bool, passed back unchanged after
		/// the buffer is freed.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool LoadXFile(string datasource, [MarshalAs(UnmanagedType.U1)] bool bLoadTextures, [MarshalAs(UnmanagedType.U1)] bool bLoadMaterials)
		{
			sbyte* ptr = Module1.ConvertStringToChar(datasource);
			bool result = this.pActor->LoadXFile(ptr, bLoadTextures, bLoadMaterials);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		/// <summary>
		/// Writes the actor through the native SaveTVA. The path buffer is freed before the result
		/// is returned, whatever that result is.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool SaveTVA(string datasource)
		{
			sbyte* ptr = Module1.ConvertStringToChar(datasource);
			bool result = this.pActor->SaveTVA(ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		public unsafe void SetAnimationID(int iAnimationID)
		{
			this.pActor->SetAnimationID(iAnimationID);
		}

		/// <summary>
		/// Plays at speed 1f. PlayAnimation(speed) passes any other value straight through.
		/// </summary>
		public unsafe void PlayAnimation()
		{
			this.pActor->PlayAnimation(1f);
		}

		public unsafe void PlayAnimation(float speed)
		{
			this.pActor->PlayAnimation(speed);
		}

		public unsafe void StopAnimation()
		{
			this.pActor->StopAnimation();
		}

		public unsafe void PauseAnimation()
		{
			this.pActor->PauseAnimation();
		}

		/// <summary>
		/// Uses a transition length of 1f. The native parameter is named in seconds, so this is one
		/// second of blending.
		/// </summary>
		public unsafe void BlendAnimationTo(int iNewAnimation)
		{
			this.pActor->BlendAnimationTo(iNewAnimation, 1f);
		}

		public unsafe void BlendAnimationTo(int iNewAnimation, float fTransitionLengthSec)
		{
			this.pActor->BlendAnimationTo(iNewAnimation, fTransitionLengthSec);
		}

		/// <summary>
		/// Without a group argument, -1 is passed as the group. GetMaterial() without a group
		/// passes 0, so the two shorter overloads do not address the same group value.
		/// </summary>
		public unsafe void SetMaterial(int matid)
		{
			this.pActor->SetMaterial(matid, -1);
		}

		public unsafe void SetMaterial(int matid, int group)
		{
			this.pActor->SetMaterial(matid, group);
		}

		public unsafe int GetMaterial()
		{
			return this.pActor->GetMaterial(0);
		}

		public unsafe int GetMaterial(int group)
		{
			return this.pActor->GetMaterial(group);
		}

		public unsafe void Update()
		{
			this.pActor->Update();
		}

		/// <summary>
		/// Renders with bUpdate true. Render(false) skips that flag and leaves updating to the
		/// caller, for example through Update or UpdateEx.
		/// </summary>
		public unsafe void Render()
		{
			this.pActor->Render(true);
		}

		public unsafe void Render([MarshalAs(UnmanagedType.U1)] bool bUpdate)
		{
			this.pActor->Render(bUpdate);
		}

		/// <summary>
		/// Only one overload exists, so callers must always state whether the rotation is relative.
		/// </summary>
		public unsafe void SetBoneRotation(int iBone, float aRotateX, float aRotateY, float aRotateZ, [MarshalAs(UnmanagedType.U1)] bool bRelative)
		{
			this.pActor->SetBoneRotation(iBone, aRotateX, aRotateY, aRotateZ, bRelative);
		}

		/// <summary>
		/// Translation defaults to absolute (bRelative false), while the RotateX/Y/Z shorter
		/// overloads default to relative (true).
		/// </summary>
		public unsafe void SetBoneTranslation(int iBone, float fTranslationX, float fTranslationY, float fTranslationZ)
		{
			this.pActor->SetBoneTranslation(iBone, fTranslationX, fTranslationY, fTranslationZ, false);
		}

		public unsafe void SetBoneTranslation(int iBone, float fTranslationX, float fTranslationY, float fTranslationZ, [MarshalAs(UnmanagedType.U1)] bool bRelative)
		{
			this.pActor->SetBoneTranslation(iBone, fTranslationX, fTranslationY, fTranslationZ, bRelative);
		}

		public unsafe void SetBoneScale(int iBone, float fScaleX, float fScaleY, float fScaleZ)
		{
			this.pActor->SetBoneScale(iBone, fScaleX, fScaleY, fScaleZ);
		}

		public unsafe int GetBoneParent(int iBone)
		{
			return this.pActor->GetBoneParent(iBone);
		}

		public unsafe int GetBoneCount()
		{
			return this.pActor->GetBoneCount();
		}

		/// <summary>
		/// The native name pointer is converted to a managed string; no buffer is deleted here,
		/// unlike the string-input methods.
		/// </summary>
		public unsafe string GetBoneName(int iBone)
		{
			return Module1.ConvertCharToString(this.pActor->GetBoneName(iBone));
		}

		/// <summary>
		/// The bone name is converted, looked up natively, and freed before the native ID is
		/// returned unchanged.
		/// </summary>
		public unsafe int GetBoneID(string sBoneName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sBoneName);
			int result = this.pActor->GetBoneID(ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		/// <summary>
		/// The one-argument rotate overloads pass bRelative true, so repeated calls add to the
		/// current angle. For example, RotateZ(10) twice gives a 20-unit turn, while RotateZ(10,
		/// false) twice leaves it at 10.
		/// </summary>
		public unsafe void RotateZ(float fAngleZ)
		{
			this.pActor->RotateZ(fAngleZ, true);
		}

		public unsafe void RotateZ(float fAngleZ, [MarshalAs(UnmanagedType.U1)] bool bRelative)
		{
			this.pActor->RotateZ(fAngleZ, bRelative);
		}

		public unsafe void RotateY(float fAngleY)
		{
			this.pActor->RotateY(fAngleY, true);
		}

		public unsafe void RotateY(float fAngleY, [MarshalAs(UnmanagedType.U1)] bool bRelative)
		{
			this.pActor->RotateY(fAngleY, bRelative);
		}

		public unsafe void RotateX(float fAngleX)
		{
			this.pActor->RotateX(fAngleX, true);
		}

		public unsafe void RotateX(float fAngleX, [MarshalAs(UnmanagedType.U1)] bool bRelative)
		{
			this.pActor->RotateX(fAngleX, bRelative);
		}

		public unsafe void SetScale(float fScaleX, float fScaleY, float fScaleZ)
		{
			this.pActor->SetScale(fScaleX, fScaleY, fScaleZ);
		}

		public unsafe void SetRotation(float fAngleX, float fAngleY, float fAngleZ)
		{
			this.pActor->SetRotation(fAngleX, fAngleY, fAngleZ);
		}

		public unsafe void SetPosition(float x, float y, float z)
		{
			this.pActor->SetPosition(x, y, z);
		}

		/// <summary>
		/// The cast converts by numeric value, so CONST_TV_ACTORMODE and cCONST_TV_ACTORMODE must
		/// keep matching member values. The same holds for every other CONST_TV_ to cCONST_TV_ cast
		/// in this class.
		/// </summary>
		public unsafe void SetActorMode(CONST_TV_ACTORMODE eActorMode)
		{
			this.pActor->SetActorMode((cCONST_TV_ACTORMODE)eActorMode);
		}

		/// <summary>
		/// The group defaults to -1, the same default SetMaterial uses.
		/// </summary>
		public unsafe void SetTexture(int iTexture)
		{
			this.pActor->SetTexture(iTexture, -1);
		}

		public unsafe void SetTexture(int iTexture, int iGroup)
		{
			this.pActor->SetTexture(iTexture, iGroup);
		}

		/// <summary>
		/// Layer is required; the group defaults to -1.
		/// </summary>
		public unsafe void SetTextureEx(int iLayer, int iTexture)
		{
			this.pActor->SetTextureEx(iLayer, iTexture, -1);
		}

		public unsafe void SetTextureEx(int iLayer, int iTexture, int iGroup)
		{
			this.pActor->SetTextureEx(iLayer, iTexture, iGroup);
		}

		/// <summary>
		/// Passes -1 for both the directional and point light limits. The three-argument overload
		/// sets both, and the two-argument one only the directional limit.
		/// </summary>
		public unsafe void SetLightingMode(CONST_TV_LIGHTINGMODE eLightMode)
		{
			this.pActor->SetLightingMode((cCONST_TV_LIGHTINGMODE)eLightMode, -1, -1);
		}

		public unsafe void SetLightingMode(CONST_TV_LIGHTINGMODE eLightMode, int iMaxDirLight)
		{
			this.pActor->SetLightingMode((cCONST_TV_LIGHTINGMODE)eLightMode, iMaxDirLight, -1);
		}

		public unsafe void SetLightingMode(CONST_TV_LIGHTINGMODE eLightMode, int iMaxDirLight, int iMaxPointLights)
		{
			this.pActor->SetLightingMode((cCONST_TV_LIGHTINGMODE)eLightMode, iMaxDirLight, iMaxPointLights);
		}

		/// <summary>
		/// Calls only the native Destroy; pActor keeps its value afterwards, and Dispose does not
		/// call this method.
		/// </summary>
		public unsafe void Destroy()
		{
			this.pActor->Destroy();
		}

		/// <summary>
		/// bFastShadow defaults to false.
		/// </summary>
		public unsafe void SetShadowCast([MarshalAs(UnmanagedType.U1)] bool bEnable, [MarshalAs(UnmanagedType.U1)] bool bUseAdditiveShadows)
		{
			this.pActor->SetShadowCast(bEnable, bUseAdditiveShadows, false);
		}

		public unsafe void SetShadowCast([MarshalAs(UnmanagedType.U1)] bool bEnable, [MarshalAs(UnmanagedType.U1)] bool bUseAdditiveShadows, [MarshalAs(UnmanagedType.U1)] bool bFastShadow)
		{
			this.pActor->SetShadowCast(bEnable, bUseAdditiveShadows, bFastShadow);
		}

		public unsafe void SetCullMode(CONST_TV_CULLING eCullMode)
		{
			this.pActor->SetCullMode((cCONST_TV_CULLING)eCullMode);
		}

		/// <summary>
		/// Passes a null name to the native Duplicate. A null native result gives a null wrapper.
		/// Otherwise a new TVActor takes the duplicate's pointer through SetCorePointer, so the
		/// copy gets its own wrapper, separate from this one.
		/// </summary>
		public unsafe TVActor Duplicate()
		{
			TVActor actor = null;
			CTVActor* pDuplicate = this.pActor->Duplicate(null);
			TVActor result;
			if (pDuplicate == null)
			{
				result = null;
			}
			else
			{
				actor = new TVActor();
				actor.SetCorePointer(pDuplicate);
				result = actor;
			}
			return result;
		}

		/// <summary>
		/// The name buffer is freed right after the native Duplicate and before the wrapper is
		/// built, so the buffer is gone even when the duplicate is null.
		/// </summary>
		public unsafe TVActor Duplicate(string sNewActorName)
		{
			TVActor actor = null;
			sbyte* ptr = Module1.ConvertStringToChar(sNewActorName);
			CTVActor* pDuplicate = this.pActor->Duplicate(ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			TVActor result;
			if (pDuplicate == null)
			{
				result = null;
			}
			else
			{
				actor = new TVActor();
				actor.SetCorePointer(pDuplicate);
				result = actor;
			}
			return result;
		}

		public unsafe int GetGroupCount()
		{
			return this.pActor->GetGroupCount();
		}

		/// <summary>
		/// Passes -1 as the actor group and 0, cast to cCONST_TV_TESTTYPE, as the default test
		/// type.
		/// </summary>
		public unsafe void SetCollisionEnable([MarshalAs(UnmanagedType.U1)] bool bEnableColision)
		{
			this.pActor->SetCollisionEnable(bEnableColision, -1, (cCONST_TV_TESTTYPE)0);
		}

		public unsafe void SetCollisionEnable([MarshalAs(UnmanagedType.U1)] bool bEnableColision, int iActorGroup)
		{
			this.pActor->SetCollisionEnable(bEnableColision, iActorGroup, (cCONST_TV_TESTTYPE)0);
		}

		/// <summary>
		/// Fullest overload: the caller's CONST_TV_TESTTYPE is cast by value to the native enum.
		/// </summary>
		public unsafe void SetCollisionEnable([MarshalAs(UnmanagedType.U1)] bool bEnableColision, int iActorGroup, CONST_TV_TESTTYPE eDefaultTestType)
		{
			this.pActor->SetCollisionEnable(bEnableColision, iActorGroup, (cCONST_TV_TESTTYPE)eDefaultTestType);
		}

		public unsafe int GetCurrentAnimation()
		{
			return this.pActor->GetCurrentAnimation();
		}

		/// <summary>
		/// Converts the native name for the given animation ID into a managed string.
		/// </summary>
		public unsafe string GetAnimationName(int iAnimationID)
		{
			return Module1.ConvertCharToString(this.pActor->GetAnimationName(iAnimationID));
		}

		public unsafe int GetAnimationCount()
		{
			return this.pActor->GetAnimationCount();
		}

		public unsafe float GetAnimationLength(int iAnimationID)
		{
			return this.pActor->GetAnimationLength(iAnimationID);
		}

		public unsafe string GetName()
		{
			return Module1.ConvertCharToString(this.pActor->GetName());
		}

		/// <summary>
		/// The new name is passed as a temporary buffer that is deleted after SetName returns.
		/// </summary>
		public unsafe void SetName(string sNewName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sNewName);
			this.pActor->SetName(ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsAnimationFinished()
		{
			return this.pActor->IsAnimationFinished();
		}

		public unsafe void SetAnimationLoop([MarshalAs(UnmanagedType.U1)] bool bLooped)
		{
			this.pActor->SetAnimationLoop(bLooped);
		}

		/// <summary>
		/// Forwards to the native SetAnimation, which takes a name; the ID-based path is
		/// SetAnimationID.
		/// </summary>
		public unsafe void SetAnimationByName(string sAnimationName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sAnimationName);
			this.pActor->SetAnimation(ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe float GetKeyFrame()
		{
			return this.pActor->GetKeyFrame();
		}

		public unsafe void SetKeyFrame(float fKeyFrame)
		{
			this.pActor->SetKeyFrame(fKeyFrame);
		}

		/// <summary>
		/// Uses an alpha reference of 128 and keeps depth writes on. SetAlphaTest(true) equals
		/// SetAlphaTest(true, 128, true).
		/// </summary>
		public unsafe void SetAlphaTest([MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			this.pActor->SetAlphaTest(bEnable, 128, true);
		}

		public unsafe void SetAlphaTest([MarshalAs(UnmanagedType.U1)] bool bEnable, int iAlphaRef)
		{
			this.pActor->SetAlphaTest(bEnable, iAlphaRef, true);
		}

		public unsafe void SetAlphaTest([MarshalAs(UnmanagedType.U1)] bool bEnable, int iAlphaRef, [MarshalAs(UnmanagedType.U1)] bool bWriteToDepthBuffer)
		{
			this.pActor->SetAlphaTest(bEnable, iAlphaRef, bWriteToDepthBuffer);
		}

		public unsafe void Enable([MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			this.pActor->Enable(bEnable);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsEnabled()
		{
			return this.pActor->IsEnabled();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsVisible()
		{
			return this.pActor->IsVisible();
		}

		/// <summary>
		/// With no group given, -1 is passed; GetTextureEx(layer) does the same for its group.
		/// </summary>
		public unsafe int GetTexture()
		{
			return this.pActor->GetTexture(-1);
		}

		public unsafe int GetTexture(int iGroup)
		{
			return this.pActor->GetTexture(iGroup);
		}

		public unsafe int GetTextureEx(int iLayer)
		{
			return this.pActor->GetTextureEx(iLayer, -1);
		}

		public unsafe int GetTextureEx(int iLayer, int iGroup)
		{
			return this.pActor->GetTextureEx(iLayer, iGroup);
		}

		/// <summary>
		/// Clears the native morph target compiler state held by this actor; the add, delete and
		/// compile methods below work on that same state.
		/// </summary>
		public unsafe void MorphTargetCompiler_Clear()
		{
			this.pActor->MorphTargetCompiler_Clear();
		}

		/// <summary>
		/// A null TVMesh becomes a null native mesh pointer, and bReference defaults to false. The
		/// name buffer is freed after the add call, so the native side has it only for the duration
		/// of the call.
		/// </summary>
		public unsafe void MorphTargetCompiler_AddMorphTargetMesh(string sName, TVMesh pMesh)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sName);
			CTVMesh* pMesh2 = null;
			if (pMesh != null)
			{
				pMesh2 = pMesh.GetCorePointer();
			}
			this.pActor->MorphTargetCompiler_AddMorphTargetMesh(ptr, pMesh2, false);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe void MorphTargetCompiler_AddMorphTargetMesh(string sName, TVMesh pMesh, [MarshalAs(UnmanagedType.U1)] bool bReference)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sName);
			CTVMesh* pMesh2 = null;
			if (pMesh != null)
			{
				pMesh2 = pMesh.GetCorePointer();
			}
			this.pActor->MorphTargetCompiler_AddMorphTargetMesh(ptr, pMesh2, bReference);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		/// <summary>
		/// Removes a morph target mesh by name, using the same temporary-buffer pattern as the add
		/// methods.
		/// </summary>
		public unsafe void MorphTargetCompiler_DeleteMorphTargetMesh(string sName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sName);
			this.pActor->MorphTargetCompiler_DeleteMorphTargetMesh(ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe void MorphTargetCompiler_Compile()
		{
			this.pActor->MorphTargetCompiler_Compile();
		}

		/// <summary>
		/// bDynamic defaults to false.
		/// </summary>
		public unsafe void MorphTarget_Enable([MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			this.pActor->MorphTarget_Enable(bEnable, false);
		}

		public unsafe void MorphTarget_Enable([MarshalAs(UnmanagedType.U1)] bool bEnable, [MarshalAs(UnmanagedType.U1)] bool bDynamic)
		{
			this.pActor->MorphTarget_Enable(bEnable, bDynamic);
		}

		/// <summary>
		/// Sets a weight by pose index; MorphTarget_SetWeightByName does the same by name with a
		/// temporary buffer.
		/// </summary>
		public unsafe void MorphTarget_SetWeight(int iPose, float fWeight)
		{
			this.pActor->MorphTarget_SetWeight(iPose, fWeight);
		}

		public unsafe void MorphTarget_SetWeightByName(string sMorphTarget, float fWeight)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sMorphTarget);
			this.pActor->MorphTarget_SetWeightByName(ptr, fWeight);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		/// <summary>
		/// The returned native name is converted into a managed string; the index range is whatever
		/// MorphTarget_GetCount reports natively.
		/// </summary>
		public unsafe string MorphTarget_GetName(int iPose)
		{
			return Module1.ConvertCharToString(this.pActor->MorphTarget_GetName(iPose));
		}

		public unsafe float MorphTarget_GetWeight(int iPose)
		{
			return this.pActor->MorphTarget_GetWeight(iPose);
		}

		public unsafe int MorphTarget_GetCount()
		{
			return this.pActor->MorphTarget_GetCount();
		}

		public unsafe int GetTriangleCount()
		{
			return this.pActor->GetTriangleCount();
		}

		public unsafe int GetVertexCount()
		{
			return this.pActor->GetVertexCount();
		}

		public unsafe void ComputeNormals()
		{
			this.pActor->ComputeNormals();
		}

		/// <summary>
		/// Looks up an animation ID by name; the name buffer is freed before the native result is
		/// returned.
		/// </summary>
		public unsafe int GetAnimationIDByName(string sName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sName);
			int result = this.pActor->GetAnimationIDByName(ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		/// <summary>
		/// Passes -1 as the color and leaves hit boxes hidden (false).
		/// </summary>
		public unsafe void ShowBoundingBox([MarshalAs(UnmanagedType.U1)] bool bShow)
		{
			this.pActor->ShowBoundingBox(bShow, -1, false);
		}

		public unsafe void ShowBoundingBox([MarshalAs(UnmanagedType.U1)] bool bShow, int cColor)
		{
			this.pActor->ShowBoundingBox(bShow, cColor, false);
		}

		public unsafe void ShowBoundingBox([MarshalAs(UnmanagedType.U1)] bool bShow, int cColor, [MarshalAs(UnmanagedType.U1)] bool bShowHitBoxes)
		{
			this.pActor->ShowBoundingBox(bShow, cColor, bShowHitBoxes);
		}

		/// <summary>
		/// Passes a null name pointer, so the new range gets no name from this side. The overload
		/// that takes a name converts and frees it around the call.
		/// </summary>
		public unsafe int AddAnimationRange(int iAnimationSource, float fStartFrame, float fEndFrame)
		{
			return this.pActor->AddAnimationRange(iAnimationSource, fStartFrame, fEndFrame, null);
		}

		public unsafe int AddAnimationRange(int iAnimationSource, float fStartFrame, float fEndFrame, string sNewAnimationName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sNewAnimationName);
			int result = this.pActor->AddAnimationRange(iAnimationSource, fStartFrame, fEndFrame, ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		public unsafe void SetAnimationRange(int iAnimationSource, float fStartFrame, float fEndFrame)
		{
			this.pActor->SetAnimationRange(iAnimationSource, fStartFrame, fEndFrame);
		}

		public unsafe void SetCustomAnimation(float fStartFrame, float fEndFrame)
		{
			this.pActor->SetCustomAnimation(fStartFrame, fEndFrame);
		}

		/// <summary>
		/// The tag is copied into a temporary buffer for the native SetTag and freed right after;
		/// GetTag reads it back through ConvertCharToString.
		/// </summary>
		public unsafe void SetTag(string sTag)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sTag);
			this.pActor->SetTag(ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe string GetTag()
		{
			return Module1.ConvertCharToString(this.pActor->GetTag());
		}

		/// <summary>
		/// The int is passed to the native actor as is; GetUserData returns it from there.
		/// </summary>
		public unsafe void SetUserData(int i32bitsData)
		{
			this.pActor->SetUserData(i32bitsData);
		}

		public unsafe int GetUserData()
		{
			return this.pActor->GetUserData();
		}

		/// <summary>
		/// bKeepMatrix defaults to true and bRemoveScale to false; the middle overload lets only
		/// bKeepMatrix be chosen.
		/// </summary>
		public unsafe void AttachTo(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
		{
			this.pActor->AttachTo((cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, true, false);
		}

		public unsafe void AttachTo(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, [MarshalAs(UnmanagedType.U1)] bool bKeepMatrix)
		{
			this.pActor->AttachTo((cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, bKeepMatrix, false);
		}

		public unsafe void AttachTo(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, [MarshalAs(UnmanagedType.U1)] bool bKeepMatrix, [MarshalAs(UnmanagedType.U1)] bool bRemoveScale)
		{
			this.pActor->AttachTo((cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, bKeepMatrix, bRemoveScale);
		}

		/// <summary>
		/// Only three arguments exist, with no defaults added on this side.
		/// </summary>
		public unsafe void SetParent(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
		{
			this.pActor->SetParent((cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex);
		}

		/// <summary>
		/// Each longer SetParentEx overload takes one more offset and passes 0f for the ones after
		/// it, with bRemoveScale always false except in the last overload. For example,
		/// SetParentEx(t, 3, 0, 1.5f, 2f) sends translation (1.5, 2, 0), rotation (0, 0, 0) and
		/// false.
		/// </summary>
		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
		{
			this.pActor->SetParentEx((cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, 0f, 0f, 0f, 0f, 0f, 0f, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX)
		{
			this.pActor->SetParentEx((cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, 0f, 0f, 0f, 0f, 0f, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY)
		{
			this.pActor->SetParentEx((cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, 0f, 0f, 0f, 0f, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ)
		{
			this.pActor->SetParentEx((cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, 0f, 0f, 0f, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX)
		{
			this.pActor->SetParentEx((cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, 0f, 0f, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY)
		{
			this.pActor->SetParentEx((cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, 0f, false);
		}

		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ)
		{
			this.pActor->SetParentEx((cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ, false);
		}

		/// <summary>
		/// Only this overload lets bRemoveScale be true.
		/// </summary>
		public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ, [MarshalAs(UnmanagedType.U1)] bool bRemoveScale)
		{
			this.pActor->SetParentEx((cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ, bRemoveScale);
		}

		public unsafe void SetGroupEnable(int iGroup, [MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			this.pActor->SetGroupEnable(iGroup, bEnable);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetGroupEnable(int iGroup)
		{
			return this.pActor->GetGroupEnable(iGroup);
		}

		/// <summary>
		/// Passes -1 as the animation index. The two-argument overload passes the caller's index
		/// instead.
		/// </summary>
		public unsafe void ExportAnimations(string sDatasource)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sDatasource);
			this.pActor->ExportAnimations(ptr, -1);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe void ExportAnimations(string sDatasource, int iSpecificAnimation)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sDatasource);
			this.pActor->ExportAnimations(ptr, iSpecificAnimation);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		/// <summary>
		/// Both bAppendAnimations and bMatchBoneNames default to true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool ImportAnimations(string sDatasource)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sDatasource);
			bool result = this.pActor->ImportAnimations(ptr, true, true);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool ImportAnimations(string sDatasource, [MarshalAs(UnmanagedType.U1)] bool bAppendAnimations)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sDatasource);
			bool result = this.pActor->ImportAnimations(ptr, bAppendAnimations, true);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		/// <summary>
		/// Fullest overload; the native bool is returned after the path buffer is freed.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool ImportAnimations(string sDatasource, [MarshalAs(UnmanagedType.U1)] bool bAppendAnimations, [MarshalAs(UnmanagedType.U1)] bool bMatchBoneNames)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sDatasource);
			bool result = this.pActor->ImportAnimations(ptr, bAppendAnimations, bMatchBoneNames);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		/// <summary>
		/// With no arguments, zero is sent for front, up and right. The overloads fill from the
		/// left, so MoveRelative(2f) sends (2, 0, 0).
		/// </summary>
		public unsafe void MoveRelative()
		{
			this.pActor->MoveRelative(0f, 0f, 0f);
		}

		public unsafe void MoveRelative(float fFront)
		{
			this.pActor->MoveRelative(fFront, 0f, 0f);
		}

		public unsafe void MoveRelative(float fFront, float fUp)
		{
			this.pActor->MoveRelative(fFront, fUp, 0f);
		}

		public unsafe void MoveRelative(float fFront, float fUp, float fRight)
		{
			this.pActor->MoveRelative(fFront, fUp, fRight);
		}

		/// <summary>
		/// A null TVShader clears nothing on this side; it is passed on as a null native shader
		/// pointer.
		/// </summary>
		public unsafe void SetShader(TVShader sShader)
		{
			CTVShader* pActorShader = null;
			if (sShader != null)
			{
				pActorShader = sShader.GetCorePointer();
			}
			this.pActor->SetShader(pActorShader);
		}

		/// <summary>
		/// Same null handling as SetShader, plus the format-matching flag and group index passed
		/// through unchanged.
		/// </summary>
		public unsafe void SetShaderEx(TVShader sShader, [MarshalAs(UnmanagedType.U1)] bool bMatchActorFormat, int iGroupIndex)
		{
			CTVShader* pActorShader = null;
			if (sShader != null)
			{
				pActorShader = sShader.GetCorePointer();
			}
			this.pActor->SetShaderEx(pActorShader, bMatchActorFormat, iGroupIndex);
		}

		public unsafe void SetMaxUpdateFrequency([MarshalAs(UnmanagedType.U1)] bool bEnableLimit, int iMaxUpdateFPS)
		{
			this.pActor->SetMaxUpdateFrequency(bEnableLimit, iMaxUpdateFPS);
		}

		/// <summary>
		/// Renames by ID, using a temporary name buffer freed after the call.
		/// </summary>
		public unsafe void RenameAnimation(int iAnimationID, string sNewName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sNewName);
			this.pActor->RenameAnimation(iAnimationID, ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe void InvertNormals()
		{
			this.pActor->InvertNormals();
		}

		public unsafe int GetEntityIndex()
		{
			return this.pActor->GetEntityIndex();
		}

		/// <summary>
		/// Both blend factors go through the by-value enum cast before the call.
		/// </summary>
		public unsafe void SetBlendingModeEx(CONST_TV_BLENDEX eSourceBlend, CONST_TV_BLENDEX eDestBlend)
		{
			this.pActor->SetBlendingModeEx((cCONST_TV_BLENDEX)eSourceBlend, (cCONST_TV_BLENDEX)eDestBlend);
		}

		public unsafe void SetBlendingMode(CONST_TV_BLENDINGMODE eBlending)
		{
			this.pActor->SetBlendingMode((cCONST_TV_BLENDINGMODE)eBlending);
		}

		/// <summary>
		/// bForLighting defaults to false.
		/// </summary>
		public unsafe void SetColor(int cColor)
		{
			this.pActor->SetColor(cColor, false);
		}

		public unsafe void SetColor(int cColor, [MarshalAs(UnmanagedType.U1)] bool bForLighting)
		{
			this.pActor->SetColor(cColor, bForLighting);
		}

		public unsafe void SetAttachMode([MarshalAs(UnmanagedType.U1)] bool bRemoveParentScale, [MarshalAs(UnmanagedType.U1)] bool bOnlyPosition)
		{
			this.pActor->SetAttachMode(bRemoveParentScale, bOnlyPosition);
		}

		/// <summary>
		/// GetGroupName and SetGroupName pair by group index; GetGroupByName maps a name back to an
		/// index natively.
		/// </summary>
		public unsafe string GetGroupName(int iGroup)
		{
			return Module1.ConvertCharToString(this.pActor->GetGroupName(iGroup));
		}

		public unsafe void SetGroupName(int iGroup, string sGroupName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sGroupName);
			this.pActor->SetGroupName(iGroup, ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe int GetGroupByName(string sGroup)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sGroup);
			int result = this.pActor->GetGroupByName(ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
			return result;
		}

		public unsafe void EnableMotionBlur([MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			this.pActor->EnableMotionBlur(bEnable);
		}

		/// <summary>
		/// Uses weight 1f on blend layer 0. Every shorter blended-animation overload in this class
		/// defaults the layer to 0.
		/// </summary>
		public unsafe void SetBlendedAnimationID(int iAnimationID)
		{
			this.pActor->SetBlendedAnimationID(iAnimationID, 1f, 0);
		}

		public unsafe void SetBlendedAnimationID(int iAnimationID, float fWeight)
		{
			this.pActor->SetBlendedAnimationID(iAnimationID, fWeight, 0);
		}

		public unsafe void SetBlendedAnimationID(int iAnimationID, float fWeight, int iBlendedAnimationLayer)
		{
			this.pActor->SetBlendedAnimationID(iAnimationID, fWeight, iBlendedAnimationLayer);
		}

		/// <summary>
		/// Weight 1f and layer 0 are used, with the name buffer freed after the call.
		/// </summary>
		public unsafe void SetBlendedAnimationByName(string sAnimationName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sAnimationName);
			this.pActor->SetBlendedAnimationByName(ptr, 1f, 0);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe void SetBlendedAnimationByName(string sAnimationName, float fWeight)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sAnimationName);
			this.pActor->SetBlendedAnimationByName(ptr, fWeight, 0);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		public unsafe void SetBlendedAnimationByName(string sAnimationName, float fWeight, int iBlendedAnimationLayer)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sAnimationName);
			this.pActor->SetBlendedAnimationByName(ptr, fWeight, iBlendedAnimationLayer);
			if (ptr != null)
			{
				Module1.delete(ptr);
				ptr = null;
			}
		}

		/// <summary>
		/// Plays on layer 0; the two-argument overload chooses the layer.
		/// </summary>
		public unsafe void PlayBlendedAnimation(float fAnimationSpeed)
		{
			this.pActor->PlayBlendedAnimation(fAnimationSpeed, 0);
		}

		public unsafe void PlayBlendedAnimation(float fAnimationSpeed, int iBlendedAnimationLayer)
		{
			this.pActor->PlayBlendedAnimation(fAnimationSpeed, iBlendedAnimationLayer);
		}

		/// <summary>
		/// Pause, stop, weight, loop and key-frame methods without a layer all use layer 0, the
		/// same default as SetBlendedAnimationID.
		/// </summary>
		public unsafe void PauseBlendedAnimation()
		{
			this.pActor->PauseBlendedAnimation(0);
		}

		public unsafe void PauseBlendedAnimation(int iBlendedAnimationLayer)
		{
			this.pActor->PauseBlendedAnimation(iBlendedAnimationLayer);
		}

		public unsafe void StopBlendedAnimation()
		{
			this.pActor->StopBlendedAnimation(0);
		}

		public unsafe void StopBlendedAnimation(int iBlendedAnimationLayer)
		{
			this.pActor->StopBlendedAnimation(iBlendedAnimationLayer);
		}

		public unsafe void SetBlendedAnimationWeight(float fWeight)
		{
			this.pActor->SetBlendedAnimationWeight(fWeight, 0);
		}

		public unsafe void SetBlendedAnimationWeight(float fWeight, int iBlendedAnimationLayer)
		{
			this.pActor->SetBlendedAnimationWeight(fWeight, iBlendedAnimationLayer);
		}

		public unsafe void SetBlendedAnimationLoop([MarshalAs(UnmanagedType.U1)] bool bLooping)
		{
			this.pActor->SetBlendedAnimationLoop(bLooping, 0);
		}

		public unsafe void SetBlendedAnimationLoop([MarshalAs(UnmanagedType.U1)] bool bLooping, int iBlendedAnimationLayer)
		{
			this.pActor->SetBlendedAnimationLoop(bLooping, iBlendedAnimationLayer);
		}

		/// <summary>
		/// Resets the path at node key 0f.
		/// </summary>
		public unsafe void ResetPath()
		{
			this.pActor->ResetPath(0f);
		}

		public unsafe void ResetPath(float fNodeKey)
		{
			this.pActor->ResetPath(fNodeKey);
		}

		public unsafe void SetOverlay([MarshalAs(UnmanagedType.U1)] bool bOverlayEnable)
		{
			this.pActor->SetOverlay(bOverlayEnable);
		}

		public unsafe void ForceMatrixUpdate()
		{
			this.pActor->ForceMatrixUpdate();
		}

		/// <summary>
		/// Forwards to the native SetClamp; only the managed name differs.
		/// </summary>
		public unsafe void SetClamping([MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			this.pActor->SetClamp(bEnable);
		}

		public unsafe int GetAnimationID()
		{
			return this.pActor->GetAnimationID();
		}

		/// <summary>
		/// No layer default exists here, unlike GetBlendedAnimationKeyFrame(), which uses 0.
		/// </summary>
		public unsafe int GetBlendedAnimationID(int iBlendedAnimationLayer)
		{
			return this.pActor->GetBlendedAnimationID(iBlendedAnimationLayer);
		}

		public unsafe void SetBoneEnable(int iBoneId, [MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			this.pActor->SetBoneEnable(iBoneId, bEnable);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsBoneEnabled(int iBoneId)
		{
			return this.pActor->IsBoneEnabled(iBoneId);
		}

		public unsafe void SetBlendedAnimationKeyFrame(float fKeyFrame)
		{
			this.pActor->SetBlendedAnimationKeyFrame(fKeyFrame, 0);
		}

		public unsafe void SetBlendedAnimationKeyFrame(float fKeyFrame, int iBlendedAnimationLayer)
		{
			this.pActor->SetBlendedAnimationKeyFrame(fKeyFrame, iBlendedAnimationLayer);
		}

		/// <summary>
		/// Reads the key frame of blend layer 0.
		/// </summary>
		public unsafe float GetBlendedAnimationKeyFrame()
		{
			return this.pActor->GetBlendedAnimationKeyFrame(0);
		}

		public unsafe float GetBlendedAnimationKeyFrame(int iBlendedAnimationLayer)
		{
			return this.pActor->GetBlendedAnimationKeyFrame(iBlendedAnimationLayer);
		}

		public unsafe void OptimizeAnimations()
		{
			this.pActor->OptimizeAnimations();
		}

		/// <summary>
		/// Each call builds a new TVMesh around the pointer the native actor returns, so two calls
		/// give two wrappers for the same native mesh. A null native result gives null. Unlike
		/// GetShader, the wrapper is not marked bBorrowed.
		/// </summary>
		public unsafe TVMesh GetDeformedMesh()
		{
			TVMesh mesh = null;
			CTVMesh* ptr = this.pActor->GetDeformedMesh();
			TVMesh result;
			if (ptr == null)
			{
				result = null;
			}
			else
			{
				mesh = new TVMesh();
				mesh.SetCorePointer(ptr);
				result = mesh;
			}
			return result;
		}

		/// <summary>
		/// Asks for group -1. A non-null result is wrapped in a new TVShader with bBorrowed set to
		/// true; the group overload does the same.
		/// </summary>
		public unsafe TVShader GetShader()
		{
			TVShader shader = null;
			CTVShader* pShader = this.pActor->GetShader(-1);
			TVShader result;
			if (pShader == null)
			{
				result = null;
			}
			else
			{
				shader = new TVShader();
				shader.SetCorePointer(pShader);
				shader.bBorrowed = true;
				result = shader;
			}
			return result;
		}

		public unsafe TVShader GetShader(int iGroup)
		{
			TVShader shader = null;
			CTVShader* pShader = this.pActor->GetShader(iGroup);
			TVShader result;
			if (pShader == null)
			{
				result = null;
			}
			else
			{
				shader = new TVShader();
				shader.SetCorePointer(pShader);
				shader.bBorrowed = true;
				result = shader;
			}
			return result;
		}

		public unsafe void DeleteAnimationRange(int iAnimationIDRange)
		{
			this.pActor->DeleteAnimationRange(iAnimationIDRange);
		}

		public unsafe void SetAnimationRangeInfo(int iAnimationID, int iSourceAnimation, float fStartKeyFrame, float fEndKeyFrame)
		{
			this.pActor->SetAnimationRangeInfo(iAnimationID, iSourceAnimation, fStartKeyFrame, fEndKeyFrame);
		}

		/// <summary>
		/// The local pActor shadows the field. this.pActor is the actor being bound, and the local
		/// is the parent's native pointer, null when pParentActor is null.
		/// </summary>
		public unsafe void BindToActor(TVActor pParentActor)
		{
			CTVActor* pActor = null;
			if (pParentActor != null)
			{
				pActor = pParentActor.GetCorePointer();
			}
			this.pActor->BindToActor(pActor);
		}

		public unsafe void ResetTime()
		{
			this.pActor->ResetTime();
		}

		public unsafe float GetPathCurrentNode()
		{
			return this.pActor->GetPathCurrentNode();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsBlendedAnimationFinished(int iBlendAnimationLayer)
		{
			return this.pActor->IsBlendedAnimationFinished(iBlendAnimationLayer);
		}

		/// <summary>
		/// Takes an explicit elapsed time, while Update takes none.
		/// </summary>
		public unsafe void UpdateEx(float fElapsedTime)
		{
			this.pActor->UpdateEx(fElapsedTime);
		}

		/// <summary>
		/// bUseAdjacency defaults to true.
		/// </summary>
		public unsafe void SetTangentParameters(float fMaxAngleForSharedNormals, float fMaxAngleForSharedTangents)
		{
			this.pActor->SetTangentParameters(fMaxAngleForSharedNormals, fMaxAngleForSharedTangents, true);
		}

		public unsafe void SetTangentParameters(float fMaxAngleForSharedNormals, float fMaxAngleForSharedTangents, [MarshalAs(UnmanagedType.U1)] bool bUseAdjacency)
		{
			this.pActor->SetTangentParameters(fMaxAngleForSharedNormals, fMaxAngleForSharedTangents, bUseAdjacency);
		}

		/// <summary>
		/// The third native argument is always 0 from this class, and iNumLights defaults to 0.
		/// </summary>
		public unsafe void SetCustomLights([MarshalAs(UnmanagedType.U1)] bool bUseCustomManagedLights)
		{
			this.pActor->SetCustomLights(bUseCustomManagedLights, 0, 0);
		}

		public unsafe void SetCustomLights([MarshalAs(UnmanagedType.U1)] bool bUseCustomManagedLights, int iNumLights)
		{
			this.pActor->SetCustomLights(bUseCustomManagedLights, iNumLights, 0);
		}

		/// <summary>
		/// With no arguments, all three epsilons are 0f. The overloads fill from the left, so
		/// WeldVertices(0.01f) sends (0.01, 0, 0).
		/// </summary>
		public unsafe void WeldVertices()
		{
			this.pActor->WeldVertices(0f, 0f, 0f);
		}

		public unsafe void WeldVertices(float fPositionEpsilon)
		{
			this.pActor->WeldVertices(fPositionEpsilon, 0f, 0f);
		}

		public unsafe void WeldVertices(float fPositionEpsilon, float fNormalEpsilon)
		{
			this.pActor->WeldVertices(fPositionEpsilon, fNormalEpsilon, 0f);
		}

		public unsafe void WeldVertices(float fPositionEpsilon, float fNormalEpsilon, float fUVEpsilon)
		{
			this.pActor->WeldVertices(fPositionEpsilon, fNormalEpsilon, fUVEpsilon);
		}

		/// <summary>
		/// Only the disposing path calls ReleaseActor; a call with false releases nothing here.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.ReleaseActor();
			}
		}

		/// <summary>
		/// Runs the disposing path, then GC.SuppressFinalize keeps the runtime from finalizing this
		/// object afterwards.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
