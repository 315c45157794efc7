/*
 * Wraps one native particle-system object in a managed class, and each member forwards to a
 * Module1 function with the held pointer as its first argument. SetCorePointer installs that
 * pointer, and nearly every other member uses it, so a pointer must be installed before those
 * calls. Shorter overloads fill the trailing native arguments with fixed values, so overloads of
 * one name differ only in those defaults. Methods that take strings convert each one to a native
 * buffer and free it in a finally block after the native call returns. Shader getters hand back
 * borrowing TVShader wrappers, Duplicate hands back a wrapper that owns its copy, and Dispose or a
 * later SetCorePointer deletes the object this wrapper holds.
 */
using System;
using System.Runtime.InteropServices;
namespace RALVEVEX
{

	/// <summary>
	/// A new instance holds a null pointer until SetCorePointer runs, and no member checks for that
	/// state: forwarding members pass null on to Module1, and GetIndex and SetIndex dereference it
	/// directly. Each wrapper deletes only the one pointer stored in its field.
	/// </summary>
	public class TVParticleSystem : IDisposable
	{
		/// <summary>
		/// Owned native object; SetCorePointer, ReleaseCore and Dispose release it through
		/// Module1.DeleteParticleSystem before it is replaced or cleared, so one pointer must never be
		/// shared between two wrappers.
		/// </summary>
		private unsafe CTVParticleSystem* pParticleSystem;

		/// <summary>
		/// Deletes whatever object is currently held before storing pCore. If pCore is the pointer
		/// already held, it is deleted and the freed address is then kept. Passing null releases
		/// the current object and leaves the wrapper empty, which has the same effect as
		/// ReleaseCore.
		/// </summary>
		public unsafe void SetCorePointer(CTVParticleSystem* pCore)
		{
			// Deletion runs only when a pointer is held, so the first call on a fresh wrapper
			// simply stores pCore.
			if (pParticleSystem != null)
			{
				CTVParticleSystem* ptr = pParticleSystem;
				if (ptr != null)
				{
					// The second argument 1u is passed unchanged here and in ReleaseCore, the two
					// places this class deletes its object.
					Module1.DeleteParticleSystem(ptr, 1u);
				}
			}
			// The field is assigned only after the delete, so the wrapper never goes on holding
			// the old pointer once that pointer has been freed.
			pParticleSystem = pCore;
		}

		/// <summary>
		/// Hands out the raw pointer but keeps ownership, and this wrapper still deletes it on
		/// Dispose. If the pointer is given to another wrapper's SetCorePointer, both wrappers will
		/// delete the same object.
		/// </summary>
		public unsafe CTVParticleSystem* GetCorePointer()
		{
			return pParticleSystem;
		}

		/// <summary>
		/// Reads the first four bytes of the native object as an int, with no null check, so a
		/// non-null pointer must already be installed.
		/// </summary>
		public unsafe int GetIndex()
		{
			return *(int*)pParticleSystem;
		}

		/// <summary>
		/// Writes the same leading int that GetIndex reads. It changes only that memory and calls
		/// no Module1 function.
		/// </summary>
		public unsafe void SetIndex(int iIndex)
		{
			*(int*)pParticleSystem = iIndex;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Load(string sBinaryDataSource)
		{
			// The converted path is a native buffer owned by this method. The finally block frees
			// it even if the native load throws, and its null test skips the delete when no buffer
			// came back.
			sbyte* ptr = Module1.ConvertStringToChar(sBinaryDataSource);
			bool result = default(bool);
			try
			{
				result = Module1.TVParticleSystem_Load(pParticleSystem, ptr);
			}
			finally
			{
				if (ptr != null)
				{
					Module1.delete(ptr);
				}
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Save(string sBinaryDataPlace)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sBinaryDataPlace);
			bool result = default(bool);
			try
			{
				// Behaves like the two-argument overload with bSaveTextures fixed to true.
				result = Module1.TVParticleSystem_Save(pParticleSystem, ptr, true);
			}
			finally
			{
				if (ptr != null)
				{
					Module1.delete(ptr);
				}
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Save(string sBinaryDataPlace, [MarshalAs(UnmanagedType.U1)] bool bSaveTextures)
		{
			// The buffer is handled the same way as in Load: it is freed in finally whatever the
			// native save returns.
			sbyte* ptr = Module1.ConvertStringToChar(sBinaryDataPlace);
			bool result = default(bool);
			try
			{
				result = Module1.TVParticleSystem_Save(pParticleSystem, ptr, bSaveTextures);
			}
			finally
			{
				if (ptr != null)
				{
					Module1.delete(ptr);
				}
			}
			return result;
		}

		public unsafe int GetEmitterCount()
		{
			return Module1.TVParticleSystem_GetEmitterCount(pParticleSystem);
		}

		public unsafe int GetAttractorCount()
		{
			return Module1.TVParticleSystem_GetAttractorCount(pParticleSystem);
		}

		public unsafe int GetGlobalParticleCount()
		{
			return Module1.TVParticleSystem_GetGlobalParticleCount(pParticleSystem);
		}

		/// <summary>
		/// iEmitter goes through without a range check on the managed side, so any bounds handling
		/// is left to the native call.
		/// </summary>
		public unsafe int GetEmitterParticleCount(int iEmitter)
		{
			return Module1.TVParticleSystem_GetEmitterParticleCount(pParticleSystem, iEmitter);
		}

		public unsafe int CreateEmitter()
		{
			// Passes emitter type 0 and a maximum particle count of 64. The overload that takes
			// only a type keeps the same 64.
			return Module1.TVParticleSystem_CreateEmitter(pParticleSystem, (cCONST_TV_EMITTERTYPE)0, 64);
		}

		public unsafe int CreateEmitter(CONST_TV_EMITTERTYPE eEmitterType)
		{
			return Module1.TVParticleSystem_CreateEmitter(pParticleSystem, (cCONST_TV_EMITTERTYPE)eEmitterType, 64);
		}

		/// <summary>
		/// The managed enum is cast straight to the native enum, so any int value, named or not,
		/// reaches the native call unchanged.
		/// </summary>
		public unsafe int CreateEmitter(CONST_TV_EMITTERTYPE eEmitterType, int iMaxParticles)
		{
			return Module1.TVParticleSystem_CreateEmitter(pParticleSystem, (cCONST_TV_EMITTERTYPE)eEmitterType, iMaxParticles);
		}

		public unsafe void SetBillboard(int iEmitter, int iTexture)
		{
			// Width and height default to 1 and both random spreads to 0. Each longer overload
			// replaces one more of these from the left, so height cannot be given without width.
			Module1.TVParticleSystem_SetBillboard(pParticleSystem, iEmitter, iTexture, 1f, 1f, 0f, 0f);
		}

		public unsafe void SetBillboard(int iEmitter, int iTexture, float fDefaultWidth)
		{
			Module1.TVParticleSystem_SetBillboard(pParticleSystem, iEmitter, iTexture, fDefaultWidth, 1f, 0f, 0f);
		}

		public unsafe void SetBillboard(int iEmitter, int iTexture, float fDefaultWidth, float fDefaultHeight)
		{
			Module1.TVParticleSystem_SetBillboard(pParticleSystem, iEmitter, iTexture, fDefaultWidth, fDefaultHeight, 0f, 0f);
		}

		public unsafe void SetBillboard(int iEmitter, int iTexture, float fDefaultWidth, float fDefaultHeight, float fDefaultWidthRandom)
		{
			Module1.TVParticleSystem_SetBillboard(pParticleSystem, iEmitter, iTexture, fDefaultWidth, fDefaultHeight, fDefaultWidthRandom, 0f);
		}

		public unsafe void SetBillboard(int iEmitter, int iTexture, float fDefaultWidth, float fDefaultHeight, float fDefaultWidthRandom, float fDefaultHeightRandom)
		{
			Module1.TVParticleSystem_SetBillboard(pParticleSystem, iEmitter, iTexture, fDefaultWidth, fDefaultHeight, fDefaultWidthRandom, fDefaultHeightRandom);
		}

		/// <summary>
		/// A null shader is not rejected; it goes to the native side as a null pointer. The shader
		/// wrapper passed in is only read here and its fields stay unchanged.
		/// </summary>
		public unsafe void SetBillboardShader(int iEmitter, TVShader pShader)
		{
			CTVShader* ptr = null;
			if (pShader != null)
			{
				ptr = pShader.GetCorePointer();
			}
			Module1.TVParticleSystem_SetBillboardShader(pParticleSystem, iEmitter, ptr);
		}

		public unsafe void SetMiniMesh(int iEmitter, TVMiniMesh pMiniMesh)
		{
			// Uses the same null-to-null-pointer rule as SetBillboardShader, here for a mini mesh.
			CTVMiniMesh* ptr = null;
			if (pMiniMesh != null)
			{
				ptr = pMiniMesh.GetCorePointer();
			}
			Module1.TVParticleSystem_SetMiniMesh(pParticleSystem, iEmitter, ptr);
		}

		public unsafe void SetPointSprite(int iEmitter, int iTexture)
		{
			// Defaults are size 32, auto scale on, and scale factors 0, 0 and 1. The longer
			// overloads replace these in the order size, auto scale, A, B, C.
			Module1.TVParticleSystem_SetPointSprite(pParticleSystem, iEmitter, iTexture, 32f, true, 0f, 0f, 1f);
		}

		public unsafe void SetPointSprite(int iEmitter, int iTexture, float fDefaultSize)
		{
			Module1.TVParticleSystem_SetPointSprite(pParticleSystem, iEmitter, iTexture, fDefaultSize, true, 0f, 0f, 1f);
		}

		public unsafe void SetPointSprite(int iEmitter, int iTexture, float fDefaultSize, [MarshalAs(UnmanagedType.U1)] bool bAutoScale)
		{
			Module1.TVParticleSystem_SetPointSprite(pParticleSystem, iEmitter, iTexture, fDefaultSize, bAutoScale, 0f, 0f, 1f);
		}

		public unsafe void SetPointSprite(int iEmitter, int iTexture, float fDefaultSize, [MarshalAs(UnmanagedType.U1)] bool bAutoScale, float fScaleA)
		{
			Module1.TVParticleSystem_SetPointSprite(pParticleSystem, iEmitter, iTexture, fDefaultSize, bAutoScale, fScaleA, 0f, 1f);
		}

		public unsafe void SetPointSprite(int iEmitter, int iTexture, float fDefaultSize, [MarshalAs(UnmanagedType.U1)] bool bAutoScale, float fScaleA, float fScaleB)
		{
			Module1.TVParticleSystem_SetPointSprite(pParticleSystem, iEmitter, iTexture, fDefaultSize, bAutoScale, fScaleA, fScaleB, 1f);
		}

		public unsafe void SetPointSprite(int iEmitter, int iTexture, float fDefaultSize, [MarshalAs(UnmanagedType.U1)] bool bAutoScale, float fScaleA, float fScaleB, float fScaleC)
		{
			Module1.TVParticleSystem_SetPointSprite(pParticleSystem, iEmitter, iTexture, fDefaultSize, bAutoScale, fScaleA, fScaleB, fScaleC);
		}

		public unsafe void SetEmitterShape(int iEmitter)
		{
			// With no shape given, shape value 0 is sent.
			Module1.TVParticleSystem_SetEmitterShape(pParticleSystem, iEmitter, (cCONST_TV_EMITTERSHAPE)0);
		}

		public unsafe void SetEmitterShape(int iEmitter, CONST_TV_EMITTERSHAPE eShape)
		{
			Module1.TVParticleSystem_SetEmitterShape(pParticleSystem, iEmitter, (cCONST_TV_EMITTERSHAPE)eShape);
		}

		public unsafe void SetEmitterSphereRadius(int iEmitter, float fRadius)
		{
			Module1.TVParticleSystem_SetEmitterSphereRadius(pParticleSystem, iEmitter, fRadius);
		}

		public unsafe void SetEmitterPower(int iEmitter, float fPower, float fParticleLifeTime)
		{
			// Both random spreads default to 0, so particles get exactly fPower and
			// fParticleLifeTime until a longer overload supplies the spreads.
			Module1.TVParticleSystem_SetEmitterPower(pParticleSystem, iEmitter, fPower, fParticleLifeTime, 0f, 0f);
		}

		public unsafe void SetEmitterPower(int iEmitter, float fPower, float fParticleLifeTime, float fPowerRandom)
		{
			Module1.TVParticleSystem_SetEmitterPower(pParticleSystem, iEmitter, fPower, fParticleLifeTime, fPowerRandom, 0f);
		}

		public unsafe void SetEmitterPower(int iEmitter, float fPower, float fParticleLifeTime, float fPowerRandom, float fParticleLifeTimeRandom)
		{
			Module1.TVParticleSystem_SetEmitterPower(pParticleSystem, iEmitter, fPower, fParticleLifeTime, fPowerRandom, fParticleLifeTimeRandom);
		}

		public unsafe void SetEmitterSpeed(int iEmitter, float fGenerationSpeedMS)
		{
			Module1.TVParticleSystem_SetEmitterSpeed(pParticleSystem, iEmitter, fGenerationSpeedMS);
		}

		public unsafe void SetEmitterAlphaBlending(int iEmitter)
		{
			// Sends change mode 1 and blending mode 1 as raw casts. The three overloads differ
			// only in how many of these come from the caller.
			Module1.TVParticleSystem_SetEmitterAlphaBlending(pParticleSystem, iEmitter, (cCONST_TV_PARTICLECHANGE)1, (cCONST_TV_BLENDINGMODE)1);
		}

		public unsafe void SetEmitterAlphaBlending(int iEmitter, CONST_TV_PARTICLECHANGE eChange)
		{
			Module1.TVParticleSystem_SetEmitterAlphaBlending(pParticleSystem, iEmitter, (cCONST_TV_PARTICLECHANGE)eChange, (cCONST_TV_BLENDINGMODE)1);
		}

		public unsafe void SetEmitterAlphaBlending(int iEmitter, CONST_TV_PARTICLECHANGE eChange, CONST_TV_BLENDINGMODE eBlending)
		{
			Module1.TVParticleSystem_SetEmitterAlphaBlending(pParticleSystem, iEmitter, (cCONST_TV_PARTICLECHANGE)eChange, (cCONST_TV_BLENDINGMODE)eBlending);
		}

		public unsafe void SetEmitterAlphaBlendingEx(int iEmitter)
		{
			// The Ex form takes separate source and destination blend values, which default to the
			// raw values 5 and 6. A caller who supplies only eBlendingSrc still gets 6 as the
			// destination.
			Module1.TVParticleSystem_SetEmitterAlphaBlendingEx(pParticleSystem, iEmitter, (cCONST_TV_PARTICLECHANGE)1, (cCONST_TV_BLENDEX)5, (cCONST_TV_BLENDEX)6);
		}

		public unsafe void SetEmitterAlphaBlendingEx(int iEmitter, CONST_TV_PARTICLECHANGE eChange)
		{
			Module1.TVParticleSystem_SetEmitterAlphaBlendingEx(pParticleSystem, iEmitter, (cCONST_TV_PARTICLECHANGE)eChange, (cCONST_TV_BLENDEX)5, (cCONST_TV_BLENDEX)6);
		}

		public unsafe void SetEmitterAlphaBlendingEx(int iEmitter, CONST_TV_PARTICLECHANGE eChange, CONST_TV_BLENDEX eBlendingSrc)
		{
			Module1.TVParticleSystem_SetEmitterAlphaBlendingEx(pParticleSystem, iEmitter, (cCONST_TV_PARTICLECHANGE)eChange, (cCONST_TV_BLENDEX)eBlendingSrc, (cCONST_TV_BLENDEX)6);
		}

		public unsafe void SetEmitterAlphaBlendingEx(int iEmitter, CONST_TV_PARTICLECHANGE eChange, CONST_TV_BLENDEX eBlendingSrc, CONST_TV_BLENDEX eBlendingDest)
		{
			Module1.TVParticleSystem_SetEmitterAlphaBlendingEx(pParticleSystem, iEmitter, (cCONST_TV_PARTICLECHANGE)eChange, (cCONST_TV_BLENDEX)eBlendingSrc, (cCONST_TV_BLENDEX)eBlendingDest);
		}

		public unsafe void SetEmitterAlphaTest(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bAlphaTest)
		{
			// The alpha reference defaults to 8 and depth writing to off. Each longer overload
			// replaces one of these, in that order.
			Module1.TVParticleSystem_SetEmitterAlphaTest(pParticleSystem, iEmitter, bAlphaTest, 8, false);
		}

		public unsafe void SetEmitterAlphaTest(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bAlphaTest, int iAlphaRef)
		{
			Module1.TVParticleSystem_SetEmitterAlphaTest(pParticleSystem, iEmitter, bAlphaTest, iAlphaRef, false);
		}

		public unsafe void SetEmitterAlphaTest(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bAlphaTest, int iAlphaRef, [MarshalAs(UnmanagedType.U1)] bool bDepthWrite)
		{
			Module1.TVParticleSystem_SetEmitterAlphaTest(pParticleSystem, iEmitter, bAlphaTest, iAlphaRef, bDepthWrite);
		}

		public unsafe void Update()
		{
			// Takes no time argument. UpdateEx is the form that accepts an emitter index and a
			// time in seconds.
			Module1.TVParticleSystem_Update(pParticleSystem);
		}

		public unsafe void Render()
		{
			Module1.TVParticleSystem_Render(pParticleSystem);
		}

		public unsafe int CreateAttractor()
		{
			// Equivalent to CreateAttractor(false), which makes the attractor non-directional.
			return Module1.TVParticleSystem_CreateAttractor(pParticleSystem, false);
		}

		public unsafe int CreateAttractor([MarshalAs(UnmanagedType.U1)] bool bDirectionalField)
		{
			return Module1.TVParticleSystem_CreateAttractor(pParticleSystem, bDirectionalField);
		}

		public unsafe void SetAttractorParameters(int iAttractor, float fAttractionRepulsionConstant)
		{
			// The velocity dependency defaults to value 0 when the caller does not choose one.
			Module1.TVParticleSystem_SetAttractorParameters(pParticleSystem, iAttractor, fAttractionRepulsionConstant, (cCONST_TV_ATTRACTORVELOCITYPOWER)0);
		}

		public unsafe void SetAttractorParameters(int iAttractor, float fAttractionRepulsionConstant, CONST_TV_ATTRACTORVELOCITYPOWER eVelocityDependency)
		{
			Module1.TVParticleSystem_SetAttractorParameters(pParticleSystem, iAttractor, fAttractionRepulsionConstant, (cCONST_TV_ATTRACTORVELOCITYPOWER)eVelocityDependency);
		}

		public unsafe void SetAttractorEnable(int iAttractor, [MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			Module1.TVParticleSystem_SetAttractorEnable(pParticleSystem, iAttractor, bEnable);
		}

		public unsafe void SetAttractorRadius(int iAttractor, float fRadius)
		{
			Module1.TVParticleSystem_SetAttractorRadius(pParticleSystem, iAttractor, fRadius);
		}

		/// <summary>
		/// Calls the native destroy but leaves pParticleSystem set. Only SetCorePointer and
		/// ReleaseCore change the field, so a later Dispose still passes this same pointer to
		/// DeleteParticleSystem.
		/// </summary>
		public unsafe void Destroy()
		{
			Module1.TVParticleSystem_Destroy(pParticleSystem);
		}

		public unsafe void AttachTo(int iEmitter, CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
		{
			// bKeepMatrix defaults to true. The five-argument overload lets the caller choose it.
			Module1.TVParticleSystem_AttachTo(pParticleSystem, iEmitter, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, true);
		}

		public unsafe void AttachTo(int iEmitter, CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, [MarshalAs(UnmanagedType.U1)] bool bKeepMatrix)
		{
			Module1.TVParticleSystem_AttachTo(pParticleSystem, iEmitter, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, bKeepMatrix);
		}

		public unsafe void SetParent(int iEmitter, CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
		{
			// Sends no offsets. SetParentEx is the form that adds translation and rotation offsets
			// to the same parenting arguments.
			Module1.TVParticleSystem_SetParent(pParticleSystem, iEmitter, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex);
		}

		public unsafe void SetParentEx(int iEmitter, CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
		{
			// All six offsets default to 0. Each longer overload fills in one more, in the order
			// translation X, Y, Z and then rotation X, Y, Z.
			Module1.TVParticleSystem_SetParentEx(pParticleSystem, iEmitter, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, 0f, 0f, 0f, 0f, 0f, 0f);
		}

		public unsafe void SetParentEx(int iEmitter, CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX)
		{
			Module1.TVParticleSystem_SetParentEx(pParticleSystem, iEmitter, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, 0f, 0f, 0f, 0f, 0f);
		}

		public unsafe void SetParentEx(int iEmitter, CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY)
		{
			Module1.TVParticleSystem_SetParentEx(pParticleSystem, iEmitter, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, 0f, 0f, 0f, 0f);
		}

		public unsafe void SetParentEx(int iEmitter, CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ)
		{
			Module1.TVParticleSystem_SetParentEx(pParticleSystem, iEmitter, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, 0f, 0f, 0f);
		}

		public unsafe void SetParentEx(int iEmitter, CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX)
		{
			Module1.TVParticleSystem_SetParentEx(pParticleSystem, iEmitter, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, 0f, 0f);
		}

		public unsafe void SetParentEx(int iEmitter, CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY)
		{
			Module1.TVParticleSystem_SetParentEx(pParticleSystem, iEmitter, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, 0f);
		}

		public unsafe void SetParentEx(int iEmitter, CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ)
		{
			Module1.TVParticleSystem_SetParentEx(pParticleSystem, iEmitter, (cCONST_TV_NODETYPE)eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ);
		}

		public unsafe void SetEmitterEnable(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			Module1.TVParticleSystem_SetEmitterEnable(pParticleSystem, iEmitter, bEnable);
		}

		public unsafe void DestroyEmitter(int iEmitterIndex)
		{
			Module1.TVParticleSystem_DestroyEmitter(pParticleSystem, iEmitterIndex);
		}

		public unsafe void DestroyAttractor(int iAttractor)
		{
			Module1.TVParticleSystem_DestroyAttractor(pParticleSystem, iAttractor);
		}

		public unsafe void SetEmitterLooping(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bLooping)
		{
			Module1.TVParticleSystem_SetEmitterLooping(pParticleSystem, iEmitter, bLooping);
		}

		public unsafe void ResetEmitter(int iEmitter)
		{
			Module1.TVParticleSystem_ResetEmitter(pParticleSystem, iEmitter);
		}

		public unsafe void ResetAll()
		{
			Module1.TVParticleSystem_ResetAll(pParticleSystem);
		}

		public unsafe void UpdateEx(int iEmitter, float fTimeSeconds)
		{
			Module1.TVParticleSystem_UpdateEx(pParticleSystem, iEmitter, fTimeSeconds);
		}

		public unsafe void PreGenerate(int iEmitter, int iNumParticles)
		{
			Module1.TVParticleSystem_PreGenerate(pParticleSystem, iEmitter, iNumParticles);
		}

		public unsafe void SetEmitterDirectionCubeMask(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bEnableCubeTextureMask, int iCubeTextureMask)
		{
			Module1.TVParticleSystem_SetEmitterDirectionCubeMask(pParticleSystem, iEmitter, bEnableCubeTextureMask, iCubeTextureMask);
		}

		public unsafe float GetAttractorRadius(int iAttractor)
		{
			return Module1.TVParticleSystem_GetAttractorRadius(pParticleSystem, iAttractor);
		}

		/// <summary>
		/// Casts the native enum result back to the managed enum without checking that the value is
		/// a named member.
		/// </summary>
		public unsafe CONST_TV_EMITTERTYPE GetEmitterType(int iEmitter)
		{
			return (CONST_TV_EMITTERTYPE)Module1.TVParticleSystem_GetEmitterType(pParticleSystem, iEmitter);
		}

		public unsafe void SetGlobalPosition(float fX, float fY, float fZ)
		{
			Module1.TVParticleSystem_SetGlobalPosition(pParticleSystem, fX, fY, fZ);
		}

		public unsafe void SetGlobalRotation(float fAngleX, float fAngleY, float fAngleZ)
		{
			Module1.TVParticleSystem_SetGlobalRotation(pParticleSystem, fAngleX, fAngleY, fAngleZ);
		}

		public unsafe int GetEmitterTexture(int iEmitter)
		{
			return Module1.TVParticleSystem_GetEmitterTexture(pParticleSystem, iEmitter);
		}

		/// <summary>
		/// Wraps the returned shader in a new TVShader; null comes back when the emitter has none.
		/// The new wrapper borrows that pointer, so disposing it leaves the emitter's shader.
		/// </summary>
		public unsafe TVShader GetBillboardShader(int iEmitter)
		{
			TVShader tVShader = null;
			CTVShader* ptr = Module1.TVParticleSystem_GetBillboardShader(pParticleSystem, iEmitter);
			TVShader result;
			if (ptr == null)
			{
				result = null;
			}
			else
			{
				tVShader = new TVShader();
				tVShader.SetCorePointer(ptr);
				tVShader.bBorrowed = true;
				result = tVShader;
			}
			return result;
		}

		public unsafe string GetName()
		{
			// Converts the returned native string to a managed one. Nothing is freed here,
			// because, unlike the setters, this method allocates no buffer of its own.
			return Module1.ConvertCharToString(Module1.TVParticleSystem_GetName(pParticleSystem));
		}

		public unsafe void SetName(string sNewName)
		{
			// Uses the same allocate, call and free-in-finally pattern as Load. The buffer is
			// released even if the native setter throws.
			sbyte* ptr = Module1.ConvertStringToChar(sNewName);
			try
			{
				Module1.TVParticleSystem_SetName(pParticleSystem, ptr);
			}
			finally
			{
				if (ptr != null)
				{
					Module1.delete(ptr);
				}
			}
		}

		public unsafe TVParticleSystem Duplicate()
		{
			TVParticleSystem tVParticleSystem = null;
			// Duplicates with a null name pointer. A non-null result goes into a new wrapper
			// without the borrowed flag that the shader getters set, so disposing the copy deletes
			// it separately from this one.
			CTVParticleSystem* ptr = Module1.TVParticleSystem_Duplicate(pParticleSystem, (sbyte*)null);
			TVParticleSystem result;
			if (ptr == null)
			{
				result = null;
			}
			else
			{
				tVParticleSystem = new TVParticleSystem();
				tVParticleSystem.SetCorePointer(ptr);
				result = tVParticleSystem;
			}
			return result;
		}

		public unsafe TVParticleSystem Duplicate(string sNewName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sNewName);
			TVParticleSystem tVParticleSystem = null;
			TVParticleSystem result;
			try
			{
				// The early return inside try still runs the finally block, so the name buffer is
				// freed both when the copy succeeds and when null comes back.
				CTVParticleSystem* ptr2 = Module1.TVParticleSystem_Duplicate(pParticleSystem, ptr);
				if (ptr2 != null)
				{
					tVParticleSystem = new TVParticleSystem();
					tVParticleSystem.SetCorePointer(ptr2);
					result = tVParticleSystem;
					return result;
				}
				result = null;
			}
			finally
			{
				if (ptr != null)
				{
					Module1.delete(ptr);
				}
			}
			return result;
		}

		/// <summary>
		/// Same wrapping rule as GetBillboardShader: null in, null out, otherwise a new borrowing
		/// wrapper.
		/// </summary>
		public unsafe TVShader GetShader(int iEmitter)
		{
			TVShader tVShader = null;
			CTVShader* ptr = Module1.TVParticleSystem_GetShader(pParticleSystem, iEmitter);
			TVShader result;
			if (ptr == null)
			{
				result = null;
			}
			else
			{
				tVShader = new TVShader();
				tVShader.SetCorePointer(ptr);
				tVShader.bBorrowed = true;
				result = tVShader;
			}
			return result;
		}

		public unsafe string GetTag()
		{
			return Module1.ConvertCharToString(Module1.TVParticleSystem_GetTag(pParticleSystem));
		}

		public unsafe int GetUserData()
		{
			// Returns the caller-defined 32-bit value last stored through SetUserData. This class
			// never reads or changes it otherwise.
			return Module1.TVParticleSystem_GetUserData(pParticleSystem);
		}

		public unsafe void SetUserData(int i32bitsData)
		{
			Module1.TVParticleSystem_SetUserData(pParticleSystem, i32bitsData);
		}

		public unsafe void SetTag(string sTag)
		{
			// Uses the same buffer handling as SetName: the converted tag is freed in finally once
			// the native call returns.
			sbyte* ptr = Module1.ConvertStringToChar(sTag);
			try
			{
				Module1.TVParticleSystem_SetTag(pParticleSystem, ptr);
			}
			finally
			{
				if (ptr != null)
				{
					Module1.delete(ptr);
				}
			}
		}

		public unsafe void Enable([MarshalAs(UnmanagedType.U1)] bool bEnable)
		{
			Module1.TVParticleSystem_Enable(pParticleSystem, bEnable);
		}

		public unsafe float GetEmitterKeyFrame(int iEmitter)
		{
			return Module1.TVParticleSystem_GetEmitterKeyFrame(pParticleSystem, iEmitter);
		}

		public unsafe void SetBillboardRotation(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bEnable, float fAngularSpeed)
		{
			// The random spread, air friction, start angle and start-angle spread default to 0.
			// Longer overloads fill these in that order.
			Module1.TVParticleSystem_SetBillboardRotation(pParticleSystem, iEmitter, bEnable, fAngularSpeed, 0f, 0f, 0f, 0f);
		}

		public unsafe void SetBillboardRotation(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bEnable, float fAngularSpeed, float fAngularSpeedRandom)
		{
			Module1.TVParticleSystem_SetBillboardRotation(pParticleSystem, iEmitter, bEnable, fAngularSpeed, fAngularSpeedRandom, 0f, 0f, 0f);
		}

		public unsafe void SetBillboardRotation(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bEnable, float fAngularSpeed, float fAngularSpeedRandom, float fAirFriction)
		{
			Module1.TVParticleSystem_SetBillboardRotation(pParticleSystem, iEmitter, bEnable, fAngularSpeed, fAngularSpeedRandom, fAirFriction, 0f, 0f);
		}

		public unsafe void SetBillboardRotation(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bEnable, float fAngularSpeed, float fAngularSpeedRandom, float fAirFriction, float fStartAngle)
		{
			Module1.TVParticleSystem_SetBillboardRotation(pParticleSystem, iEmitter, bEnable, fAngularSpeed, fAngularSpeedRandom, fAirFriction, fStartAngle, 0f);
		}

		public unsafe void SetBillboardRotation(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bEnable, float fAngularSpeed, float fAngularSpeedRandom, float fAirFriction, float fStartAngle, float fStartAngleRandom)
		{
			Module1.TVParticleSystem_SetBillboardRotation(pParticleSystem, iEmitter, bEnable, fAngularSpeed, fAngularSpeedRandom, fAirFriction, fStartAngle, fStartAngleRandom);
		}

		public unsafe void SetGlobalScale(float fScaleX, float fScaleY, float fScaleZ)
		{
			// The additional billboard scale defaults to 1. The four-argument overload lets the
			// caller set it alongside the three axis scales.
			Module1.TVParticleSystem_SetGlobalScale(pParticleSystem, fScaleX, fScaleY, fScaleZ, 1f);
		}

		public unsafe void SetGlobalScale(float fScaleX, float fScaleY, float fScaleZ, float fAdditionalBillboardScale)
		{
			Module1.TVParticleSystem_SetGlobalScale(pParticleSystem, fScaleX, fScaleY, fScaleZ, fAdditionalBillboardScale);
		}

		public unsafe float GetEmitterSpeed(int iEmitter)
		{
			return Module1.TVParticleSystem_GetEmitterSpeed(pParticleSystem, iEmitter);
		}

		public unsafe void SetMiniMeshRotationScale(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bEnableRotationScale)
		{
			// Only the enable flag comes from the caller. The six remaining native integer
			// arguments are 0 on every call.
			Module1.TVParticleSystem_SetMiniMeshRotationScale(pParticleSystem, iEmitter, bEnableRotationScale, 0, 0, 0, 0, 0, 0);
		}

		public unsafe void SetEmitterSpawnInterpolation(int iEmitter, [MarshalAs(UnmanagedType.U1)] bool bEnableInterpolation)
		{
			Module1.TVParticleSystem_SetEmitterSpawnInterpolation(pParticleSystem, iEmitter, bEnableInterpolation);
		}

		public unsafe void GetEmitterPower(int iEmitter)
		{
			Module1.TVParticleSystem_GetEmitterPower(pParticleSystem, iEmitter, null, null, null, null);
		}

		/// <summary>
		/// Deletes the held object and then sets the field to null. A second call, or Dispose after
		/// SetCorePointer(null), therefore finds null and deletes nothing.
		/// </summary>
		private unsafe void ReleaseCore()
		{
			if (pParticleSystem != null)
			{
				CTVParticleSystem* ptr = pParticleSystem;
				if (ptr != null)
				{
					Module1.DeleteParticleSystem(ptr, 1u);
				}
			}
			pParticleSystem = null;
		}

		/// <summary>
		/// Only the disposing path frees the native object. With false, this method releases
		/// nothing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseCore();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Runs after the native object has been released, telling the runtime that this
			// instance needs no finalization.
			GC.SuppressFinalize(this);
		}
	}
}
