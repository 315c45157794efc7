/*
 * Wraps one native physics object for managed code. The class holds a raw pointer to it and hands
 * that pointer, as the first argument, to a matching Module1.TVPhysics_* function in most methods.
 * Before each call it turns managed TVMesh, TVActor and TVLandscape objects into their core
 * pointers, strings into temporary native char buffers, and managed enums into native ones by
 * cast. Shorter overloads fill in fixed default arguments. Bodies, joints, material groups,
 * vehicles, wheels, events and simulations are all plain int handles returned by native calls and
 * passed back in later ones. The pointer's lifetime runs from the constructor or SetCorePointer to
 * Dispose.
 */
using System;
using System.Runtime.InteropServices;


namespace RALVEVEX
{

	/// <summary>
	/// Owns the native block in pPhysics. None of the forwarding methods check that pointer, so
	/// they pass whatever it holds, null included once Dispose has run.
	/// </summary>
	public class TVPhysics:IDisposable
	{
		/// <summary>
		/// Starts as the 4-byte block the constructor allocates, can be swapped by SetCorePointer,
		/// and is set to null by ReleaseCorePointer.
		/// </summary>
		private unsafe CTVPhysics* pPhysics;

	// <summary>
	// Constructor
	// </summary>
		public unsafe TVPhysics() {
			// Convert.ToUInt32(4) yields 4u, the size of the single int that GetIndex and SetIndex
			// access at offset 0. The constructor writes nothing into the block, so call SetIndex
			// before relying on GetIndex.
			pPhysics = (CTVPhysics*) Module1.@new(System.Convert.ToUInt32(4));
		}

		/// <summary>
		/// Frees the block this wrapper currently holds, then adopts pCore as its own. From then on
		/// Dispose deletes pCore, so the caller must not free it separately. Passing null frees the
		/// current block and leaves the wrapper holding null.
		/// </summary>
		public unsafe void SetCorePointer(CTVPhysics* pCore) {
			  if (pPhysics != null)
					Module1.delete(pPhysics);

			  pPhysics = pCore;
			}
			/// <summary>
			/// Hands out the raw pointer without giving up ownership. The wrapper still deletes it
			/// on Dispose, so a caller must not keep using the pointer after that.
			/// </summary>
			public unsafe CTVPhysics* GetCorePointer() {
			  return pPhysics;
			}
			/// <summary>
			/// Reads the first four bytes of the native object as an int, whether it is the
			/// constructor's block or one adopted through SetCorePointer.
			/// </summary>
			public unsafe int GetIndex() {
			  return *((int*) pPhysics);
			}
			/// <summary>
			/// Writes the int at offset 0 that GetIndex reads back. For example, SetIndex(7)
			/// followed by GetIndex() returns 7.
			/// </summary>
			public unsafe void SetIndex(int iIndex) {
			  *((int*) pPhysics) = iIndex;
			}

		public unsafe void Initialize() {
			  Module1.TVPhysics_Initialize(pPhysics);
		}
		public unsafe void Unload() {
			  Module1.TVPhysics_Unload(pPhysics);
			}
			/// <summary>
			/// The returned int is the body handle that later calls take as rigidBodyIndex or
			/// iBody, such as SetBodyPosition, AddMesh and DestroyBody.
			/// </summary>
			public unsafe int CreateBody(float mass) {
			  return Module1.TVPhysics_CreateBody(pPhysics, mass);
			}

		public unsafe void SetBodyInertia(int rigidBodyIndex, float iX, float iY, float iZ) {
			  Module1.TVPhysics_SetBodyInertia(pPhysics, rigidBodyIndex, iX, iY, iZ);
		}
		public unsafe void SetBodyPosition(int rigidBodyIndex, float fX, float fY, float fZ) {
			  Module1.TVPhysics_SetBodyPosition(pPhysics, rigidBodyIndex, fX, fY, fZ);
			}

			/// <summary>
			/// Passes dt straight through as a variable step. SimulateFixedStep takes an explicit
			/// fixed step size instead.
			/// </summary>
			public unsafe void Simulate(float dt) {
				Module1.TVPhysics_Simulate(pPhysics,dt);
			}

			/// <summary>
			/// MarshalAs(UnmanagedType.U1) marks the bool for one-byte marshaling. The same
			/// attribute recurs on every bool parameter and bool return in this class.
			/// </summary>
			public unsafe void SetBodyMovable(int rigidBodyIndex,[MarshalAs(UnmanagedType.U1)] bool bMovable) {
				Module1.TVPhysics_SetBodyMovable(pPhysics,rigidBodyIndex,bMovable);
			}

			/// <summary>
			/// A null pMesh is not rejected. The local pointer stays null and is passed to native
			/// as is.
			/// </summary>
			public unsafe void AddMesh(int rigidBodyIndex, TVMesh pMesh, CONST_TV_PHYSICSBODY_BOUNDING eBoundingType,[MarshalAs(UnmanagedType.U1)] bool bWorldSpace) {
				CTVMesh* tmp_pCore_pMesh=null;
				  if(pMesh!=null)
					 {
						tmp_pCore_pMesh=pMesh.GetCorePointer();
					 }

				// The managed enum is cast to the native cCONST_TV_PHYSICSBODY_BOUNDING by its
				// underlying value, so the two enums must number their members the same way.
				Module1.TVPhysics_AddMesh(pPhysics,rigidBodyIndex,tmp_pCore_pMesh,(cCONST_TV_PHYSICSBODY_BOUNDING)eBoundingType,bWorldSpace);
			}
			/// <summary>
			/// Shortest overload. It fills bGroupsAsFaceAttribute with false and bOptimize with
			/// true, so CreateStaticMeshBody(m) behaves like CreateStaticMeshBody(m, false, true).
			/// </summary>
			public unsafe int CreateStaticMeshBody(TVMesh pMesh) {
			  CTVMesh* tmp_pCore_pMesh=null;
			  if(pMesh!=null)
				 {
					tmp_pCore_pMesh=pMesh.GetCorePointer();
				 }

			  return Module1.TVPhysics_CreateStaticMeshBody(pPhysics,tmp_pCore_pMesh,false,true);
			}
			/// <summary>
			/// Takes the caller's bGroupsAsFaceAttribute and still forces bOptimize to true.
			/// </summary>
			public unsafe int CreateStaticMeshBody(TVMesh pMesh,[MarshalAs(UnmanagedType.U1)] bool bGroupsAsFaceAttribute) {
			  CTVMesh* tmp_pCore_pMesh=null;
			  if(pMesh!=null)
				 {
					tmp_pCore_pMesh=pMesh.GetCorePointer();
				 }

			  return Module1.TVPhysics_CreateStaticMeshBody(pPhysics,tmp_pCore_pMesh,bGroupsAsFaceAttribute,true);
			}
			public unsafe int CreateStaticMeshBody(TVMesh pMesh,[MarshalAs(UnmanagedType.U1)] bool bGroupsAsFaceAttribute,[MarshalAs(UnmanagedType.U1)] bool bOptimize) {
			  CTVMesh* tmp_pCore_pMesh=null;
			  if(pMesh!=null)
				 {
					tmp_pCore_pMesh=pMesh.GetCorePointer();
				 }

			  return Module1.TVPhysics_CreateStaticMeshBody(pPhysics,tmp_pCore_pMesh,bGroupsAsFaceAttribute,bOptimize);
			}
			public unsafe int GetActiveBodyCount() {
			  return Module1.TVPhysics_GetActiveBodyCount(pPhysics);
			}
			public unsafe int GetBodyCount() {
			  return Module1.TVPhysics_GetBodyCount(pPhysics);
			}
			public unsafe int GetMemoryUsed() {
			  return Module1.TVPhysics_GetMemoryUsed(pPhysics);
			}
			public unsafe void SetHingeJointLimits(int iHingeJoint,[MarshalAs(UnmanagedType.U1)] bool bLimitsEnable, float fMaxAngle, float fMinAngle) {
			  Module1.TVPhysics_SetHingeJointLimits(pPhysics, iHingeJoint, bLimitsEnable, fMaxAngle, fMinAngle);
			}
			public unsafe void SetSliderJointLimits(int iSliderJoint,[MarshalAs(UnmanagedType.U1)] bool bLimitsEnable, float fMaxPosition, float fMinPosition) {
			  Module1.TVPhysics_SetSliderJointLimits(pPhysics, iSliderJoint, bLimitsEnable, fMaxPosition, fMinPosition);
			}
			public unsafe void SetJointBreakage(int iJoint,[MarshalAs(UnmanagedType.U1)] bool bEnable, float fMaxForceOnTheJoint) {
			  Module1.TVPhysics_SetJointBreakage(pPhysics, iJoint, bEnable, fMaxForceOnTheJoint, true);
			}
			public unsafe void SetJointBreakage(int iJoint,[MarshalAs(UnmanagedType.U1)] bool bEnable, float fMaxForceOnTheJoint,[MarshalAs(UnmanagedType.U1)] bool bAutoRemoveJoint) {
			  Module1.TVPhysics_SetJointBreakage(pPhysics, iJoint, bEnable, fMaxForceOnTheJoint, bAutoRemoveJoint);
			}
			public unsafe void DestroyJoint(int iJoint) {
			  Module1.TVPhysics_DestroyJoint(pPhysics, iJoint);
			}
			public unsafe void DestroyBody(int iBody) {
			  Module1.TVPhysics_DestroyBody(pPhysics, iBody, false);
			}
			public unsafe void DestroyBody(int iBody,[MarshalAs(UnmanagedType.U1)] bool bDisableAttachedMeshes) {
			  Module1.TVPhysics_DestroyBody(pPhysics, iBody, bDisableAttachedMeshes);
			}
			/// <summary>
			/// Sends a null name pointer rather than converting an empty string, so no buffer is
			/// allocated or freed on this path.
			/// </summary>
			public unsafe int CreateMaterialGroup() {
			  return Module1.TVPhysics_CreateMaterialGroup(pPhysics, null);
			}
			/// <summary>
			/// The managed name is copied into a native char buffer with ConvertStringToChar. The
			/// buffer is passed for the duration of the call only.
			/// </summary>
			public unsafe int CreateMaterialGroup(String sOptionalName) {
			  sbyte* tmp_sOptionalName;
			  tmp_sOptionalName = RALVEVEX.Module1.ConvertStringToChar(sOptionalName);

			  int RetVal = Module1.TVPhysics_CreateMaterialGroup(pPhysics, tmp_sOptionalName);
			  // The buffer is deleted right after the native call returns, before RetVal is handed
			  // back. Native code therefore cannot rely on the pointer after the call. The local
			  // is then cleared so it holds no freed address.
			  Module1.delete(tmp_sOptionalName);
			  tmp_sOptionalName = null;

			  return RetVal;
			}
			public unsafe int GetDefaultMaterialGroup() {
			  return Module1.TVPhysics_GetDefaultMaterialGroup(pPhysics);
			}
			public unsafe void SetMaterialInteractionSoftness(int iMaterialGroup1, int iMaterialGroup2, float fSoftness) {
			  Module1.TVPhysics_SetMaterialInteractionSoftness(pPhysics, iMaterialGroup1, iMaterialGroup2, fSoftness);
			}
			public unsafe void SetMaterialInteractionFriction(int iMaterialGroup1, int iMaterialGroup2, float fStaticFriction, float fKineticFriction) {
			  Module1.TVPhysics_SetMaterialInteractionFriction(pPhysics, iMaterialGroup1, iMaterialGroup2, fStaticFriction, fKineticFriction);
			}
			public unsafe void SetMaterialInteractionBounciness(int iMaterialGroup1, int iMaterialGroup2, float fBounciness) {
			  Module1.TVPhysics_SetMaterialInteractionBounciness(pPhysics, iMaterialGroup1, iMaterialGroup2, fBounciness);
			}
			public unsafe void SetMaterialInteractionCollision(int iMaterialGroup1, int iMaterialGroup2,[MarshalAs(UnmanagedType.U1)] bool bCollisionEnable) {
			  Module1.TVPhysics_SetMaterialInteractionCollision(pPhysics, iMaterialGroup1, iMaterialGroup2, bCollisionEnable);
			}
			/// <summary>
			/// Default overload: raise collision events true, one event per body pair true, disable
			/// collision false. Each longer overload below replaces one more of these three values
			/// in that order.
			/// </summary>
			public unsafe void SetMaterialInteractionEvents(int iMaterialGroup1, int iMaterialGroup2) {
			  Module1.TVPhysics_SetMaterialInteractionEvents(pPhysics, iMaterialGroup1, iMaterialGroup2, true, true, false);
			}
			public unsafe void SetMaterialInteractionEvents(int iMaterialGroup1, int iMaterialGroup2,[MarshalAs(UnmanagedType.U1)] bool bRaiseCollisionEvents) {
			  Module1.TVPhysics_SetMaterialInteractionEvents(pPhysics, iMaterialGroup1, iMaterialGroup2, bRaiseCollisionEvents, true, false);
			}
			public unsafe void SetMaterialInteractionEvents(int iMaterialGroup1, int iMaterialGroup2,[MarshalAs(UnmanagedType.U1)] bool bRaiseCollisionEvents,[MarshalAs(UnmanagedType.U1)] bool bOneEventPerBodyPairs) {
			  Module1.TVPhysics_SetMaterialInteractionEvents(pPhysics, iMaterialGroup1, iMaterialGroup2, bRaiseCollisionEvents, bOneEventPerBodyPairs, false);
			}
			public unsafe void SetMaterialInteractionEvents(int iMaterialGroup1, int iMaterialGroup2,[MarshalAs(UnmanagedType.U1)] bool bRaiseCollisionEvents,[MarshalAs(UnmanagedType.U1)] bool bOneEventPerBodyPairs,[MarshalAs(UnmanagedType.U1)] bool bDisableCollision) {
			  Module1.TVPhysics_SetMaterialInteractionEvents(pPhysics, iMaterialGroup1, iMaterialGroup2, bRaiseCollisionEvents, bOneEventPerBodyPairs, bDisableCollision);
			}
			public unsafe void SetBodyMaterialGroup(int iBody, int iMaterialGroup) {
			  Module1.TVPhysics_SetBodyMaterialGroup(pPhysics, iBody, iMaterialGroup);
			}
			public unsafe int GetBodyMaterialGroup(int iBody) {
			  return Module1.TVPhysics_GetBodyMaterialGroup(pPhysics, iBody);
			}
			/// <summary>
			/// A null actor becomes a null CTVActor pointer for native. The int returned is
			/// whatever handle the native ragdoll call produces.
			/// </summary>
			public unsafe int CreateAutoRagdoll(TVActor aActor) {
			  CTVActor* tmp_pCore_aActor=null;
			  if(aActor!=null)
				 {
					tmp_pCore_aActor=aActor.GetCorePointer();
				 }

			  return Module1.TVPhysics_CreateAutoRagdoll(pPhysics, tmp_pCore_aActor);
			}
			/// <summary>
			/// Same null-to-null conversion as the mesh methods, here for a landscape's core
			/// pointer.
			/// </summary>
			public unsafe int CreateStaticTerrainBody(TVLandscape lLand) {
			  CTVLandscape* tmp_pCore_lLand=null;
			  if(lLand!=null)
				 {
					tmp_pCore_lLand=lLand.GetCorePointer();
				 }

			  return Module1.TVPhysics_CreateStaticTerrainBody(pPhysics, tmp_pCore_lLand);
			}
			/// <summary>
			/// Defaults: enabled true, linear threshold 0.001f, angular threshold 0.001f, step
			/// count 20. Each longer overload below takes over one more of these from the left. For
			/// example, SetAutoFreeze(b, false, 0.01f) sends false, 0.01f, 0.001f, 20.
			/// </summary>
			public unsafe void SetAutoFreeze(int iBody) {
			  Module1.TVPhysics_SetAutoFreeze(pPhysics, iBody, true, 0.001f, 0.001f, 20);
			}
			public unsafe void SetAutoFreeze(int iBody,[MarshalAs(UnmanagedType.U1)] bool bAutoFreezeEnable) {
			  Module1.TVPhysics_SetAutoFreeze(pPhysics, iBody, bAutoFreezeEnable, 0.001f, 0.001f, 20);
			}
			public unsafe void SetAutoFreeze(int iBody,[MarshalAs(UnmanagedType.U1)] bool bAutoFreezeEnable, float fLinearThreshold) {
			  Module1.TVPhysics_SetAutoFreeze(pPhysics, iBody, bAutoFreezeEnable, fLinearThreshold, 0.001f, 20);
			}
			public unsafe void SetAutoFreeze(int iBody,[MarshalAs(UnmanagedType.U1)] bool bAutoFreezeEnable, float fLinearThreshold, float fAngularThreshold) {
			  Module1.TVPhysics_SetAutoFreeze(pPhysics, iBody, bAutoFreezeEnable, fLinearThreshold, fAngularThreshold, 20);
			}
			public unsafe void SetAutoFreeze(int iBody,[MarshalAs(UnmanagedType.U1)] bool bAutoFreezeEnable, float fLinearThreshold, float fAngularThreshold, int iNumStep) {
			  Module1.TVPhysics_SetAutoFreeze(pPhysics, iBody, bAutoFreezeEnable, fLinearThreshold, fAngularThreshold, iNumStep);
			}
			/// <summary>
			/// The native bool result is returned as a one-byte boolean, matching the U1 marshaling
			/// used on bool parameters.
			/// </summary>
			[return:MarshalAsAttribute(UnmanagedType.U1)]
			public unsafe bool IsBodyFrozen(int iBody) {
			  return Module1.TVPhysics_IsBodyFrozen(pPhysics, iBody);
			}
			[return:MarshalAsAttribute(UnmanagedType.U1)]
			public unsafe bool IsJointBroken(int iJoint) {
			  return Module1.TVPhysics_IsJointBroken(pPhysics, iJoint);
			}
			/// <summary>
			/// Uses the same pattern as CreateMaterialGroup(String): convert the name, call native,
			/// delete the buffer, then return the saved result.
			/// </summary>
			public unsafe int GetMaterialGroupByName(String sMaterialGroupName) {
			  sbyte* tmp_sMaterialGroupName;
			  tmp_sMaterialGroupName = RALVEVEX.Module1.ConvertStringToChar(sMaterialGroupName);

			  int RetVal = Module1.TVPhysics_GetMaterialGroupByName(pPhysics, tmp_sMaterialGroupName);
			  Module1.delete(tmp_sMaterialGroupName);
			  tmp_sMaterialGroupName = null;

			  return RetVal;
			}
			public unsafe void SetBodyRotation(int iBody, float fRotationAngleX, float fRotationAngleY, float fRotationAngleZ) {
			  Module1.TVPhysics_SetBodyRotation(pPhysics, iBody, fRotationAngleX, fRotationAngleY, fRotationAngleZ);
			}
			/// <summary>
			/// Defaults the bounding type to BD_MESH and recenter to true. CreateMeshBody(m, mesh)
			/// therefore matches CreateMeshBody(m, mesh, BD_MESH, true).
			/// </summary>
			public unsafe int CreateMeshBody(float fMass, TVMesh pMesh) {
			  CTVMesh* tmp_pCore_pMesh=null;
			  if(pMesh!=null)
				 {
					tmp_pCore_pMesh=pMesh.GetCorePointer();
				 }

			  // The default is written as the managed enum member and then cast, so it follows the
			  // same value mapping as a caller-supplied bounding type.
			  return Module1.TVPhysics_CreateMeshBody(pPhysics, fMass, tmp_pCore_pMesh, (cCONST_TV_PHYSICSBODY_BOUNDING)CONST_TV_PHYSICSBODY_BOUNDING.BD_MESH, true);
			}
			public unsafe int CreateMeshBody(float fMass, TVMesh pMesh, CONST_TV_PHYSICSBODY_BOUNDING eBoundingType) {
			  CTVMesh* tmp_pCore_pMesh=null;
			  if(pMesh!=null)
				 {
					tmp_pCore_pMesh=pMesh.GetCorePointer();
				 }

			  return Module1.TVPhysics_CreateMeshBody(pPhysics, fMass, tmp_pCore_pMesh, (cCONST_TV_PHYSICSBODY_BOUNDING)eBoundingType, true);
			}
			public unsafe int CreateMeshBody(float fMass, TVMesh pMesh, CONST_TV_PHYSICSBODY_BOUNDING eBoundingType,[MarshalAs(UnmanagedType.U1)] bool bRecenterMesh) {
			  CTVMesh* tmp_pCore_pMesh=null;
			  if(pMesh!=null)
				 {
					tmp_pCore_pMesh=pMesh.GetCorePointer();
				 }

			  return Module1.TVPhysics_CreateMeshBody(pPhysics, fMass, tmp_pCore_pMesh, (cCONST_TV_PHYSICSBODY_BOUNDING)eBoundingType, bRecenterMesh);
			}
			/// <summary>
			/// Unlike AddMesh, this form takes explicit translation and rotation offsets and has no
			/// world-space flag.
			/// </summary>
			public unsafe void AddMeshEx(int rigidBodyIndex, TVMesh pMesh, CONST_TV_PHYSICSBODY_BOUNDING eBoundingType, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ) {
			  CTVMesh* tmp_pCore_pMesh=null;
			  if(pMesh!=null)
				 {
					tmp_pCore_pMesh=pMesh.GetCorePointer();
				 }

			  Module1.TVPhysics_AddMeshEx(pPhysics, rigidBodyIndex, tmp_pCore_pMesh, (cCONST_TV_PHYSICSBODY_BOUNDING)eBoundingType, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ);
			}
			public unsafe void AddSphereEx(int rigidBodyIndex, float fSphereRadius, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ) {
			  Module1.TVPhysics_AddSphereEx(pPhysics, rigidBodyIndex, fSphereRadius, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ);
			}
			/// <summary>
			/// Fills max angular speed 1.0f, max acceleration 1.0f and damping 0.1f. The longer
			/// overloads that follow replace these defaults in that order.
			/// </summary>
			public unsafe void SetHingeJointMotor(int iHingeJoint,[MarshalAs(UnmanagedType.U1)] bool bMotorEnable,[MarshalAs(UnmanagedType.U1)] bool bUseSpeedLimit) {
			  Module1.TVPhysics_SetHingeJointMotor(pPhysics, iHingeJoint, bMotorEnable, bUseSpeedLimit, 1.0f, 1.0f, 0.1f);
			}
			public unsafe void SetHingeJointMotor(int iHingeJoint,[MarshalAs(UnmanagedType.U1)] bool bMotorEnable,[MarshalAs(UnmanagedType.U1)] bool bUseSpeedLimit, float fMaxAngularSpeed) {
			  Module1.TVPhysics_SetHingeJointMotor(pPhysics, iHingeJoint, bMotorEnable, bUseSpeedLimit, fMaxAngularSpeed, 1.0f, 0.1f);
			}
			public unsafe void SetHingeJointMotor(int iHingeJoint,[MarshalAs(UnmanagedType.U1)] bool bMotorEnable,[MarshalAs(UnmanagedType.U1)] bool bUseSpeedLimit, float fMaxAngularSpeed, float fMaxAcceleration) {
			  Module1.TVPhysics_SetHingeJointMotor(pPhysics, iHingeJoint, bMotorEnable, bUseSpeedLimit, fMaxAngularSpeed, fMaxAcceleration, 0.1f);
			}
			public unsafe void SetHingeJointMotor(int iHingeJoint,[MarshalAs(UnmanagedType.U1)] bool bMotorEnable,[MarshalAs(UnmanagedType.U1)] bool bUseSpeedLimit, float fMaxAngularSpeed, float fMaxAcceleration, float fDamping) {
			  Module1.TVPhysics_SetHingeJointMotor(pPhysics, iHingeJoint, bMotorEnable, bUseSpeedLimit, fMaxAngularSpeed, fMaxAcceleration, fDamping);
			}
			/// <summary>
			/// AddCylinder and AddCone take only a radius and a height. Their Ex forms add the same
			/// six offset values that AddMeshEx uses.
			/// </summary>
			public unsafe void AddCylinder(int rigidBodyIndex, float fRadius, float fHeight) {
			  Module1.TVPhysics_AddCylinder(pPhysics, rigidBodyIndex, fRadius, fHeight);
			}
			public unsafe void AddCylinderEx(int rigidBodyIndex, float fRadius, float fHeight, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ) {
			  Module1.TVPhysics_AddCylinderEx(pPhysics, rigidBodyIndex, fRadius, fHeight, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ);
			}
			public unsafe void AddCone(int rigidBodyIndex, float fRadius, float fHeight) {
			  Module1.TVPhysics_AddCone(pPhysics, rigidBodyIndex, fRadius, fHeight);
			}
			public unsafe void AddConeEx(int rigidBodyIndex, float fRadius, float fHeight, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ) {
			  Module1.TVPhysics_AddConeEx(pPhysics, rigidBodyIndex, fRadius, fHeight, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ);
			}
			/// <summary>
			/// The source mesh goes through the same null-to-null pointer conversion as AddMesh
			/// before the hull call.
			/// </summary>
			public unsafe void AddConvexHull(int rigidBodyIndex, TVMesh pSourceMesh) {
			  CTVMesh* tmp_pCore_pSourceMesh=null;
			  if(pSourceMesh!=null)
				 {
					tmp_pCore_pSourceMesh=pSourceMesh.GetCorePointer();
				 }

			  Module1.TVPhysics_AddConvexHull(pPhysics, rigidBodyIndex, tmp_pCore_pSourceMesh);
			}
			public unsafe void AddConvexHullEx(int rigidBodyIndex, TVMesh pSourceMesh, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ) {
			  CTVMesh* tmp_pCore_pSourceMesh=null;
			  if(pSourceMesh!=null)
				 {
					tmp_pCore_pSourceMesh=pSourceMesh.GetCorePointer();
				 }

			  Module1.TVPhysics_AddConvexHullEx(pPhysics, rigidBodyIndex, tmp_pCore_pSourceMesh, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ);
			}
			/// <summary>
			/// iChassisBody is a body handle, for example from CreateBody. The returned vehicle
			/// handle is what the wheel, brake and reset methods take as iVehicleIndex or iVehicle.
			/// </summary>
			public unsafe int CreateVehicle(int iChassisBody) {
			  return Module1.TVPhysics_CreateVehicle(pPhysics, iChassisBody);
			}
			public unsafe void DestroyVehicle(int iVehicleIndex) {
			  Module1.TVPhysics_DestroyVehicle(pPhysics, iVehicleIndex);
			}
		/// <summary>
		/// Damping defaults to 0.0f. The torque overloads below use the same default.
		/// </summary>
		public unsafe void SetVehicleWheelSteering(int iVehicleIndex, int iWheelIndex, float fSteering) {
		  Module1.TVPhysics_SetVehicleWheelSteering(pPhysics, iVehicleIndex, iWheelIndex, fSteering, 0.0f);
		}
		public unsafe void SetVehicleWheelSteering(int iVehicleIndex, int iWheelIndex, float fSteering, float fDamping) {
		  Module1.TVPhysics_SetVehicleWheelSteering(pPhysics, iVehicleIndex, iWheelIndex, fSteering, fDamping);
		}
		public unsafe void SetVehicleWheelTorque(int iVehicleIndex, int iWheelIndex, float fTorque) {
		  Module1.TVPhysics_SetVehicleWheelTorque(pPhysics, iVehicleIndex, iWheelIndex, fTorque, 0.0f);
		}
		public unsafe void SetVehicleWheelTorque(int iVehicleIndex, int iWheelIndex, float fTorque, float fDamping) {
		  Module1.TVPhysics_SetVehicleWheelTorque(pPhysics, iVehicleIndex, iWheelIndex, fTorque, fDamping);
			}
			public unsafe void DestroyVehicleWheel(int iVehicleIndex, int iWheelIndex) {
			  Module1.TVPhysics_DestroyVehicleWheel(pPhysics, iVehicleIndex, iWheelIndex);
			}
			/// <summary>
			/// Takes both the elapsed time and a step size. Simulate, by contrast, sends only one
			/// dt value.
			/// </summary>
			public unsafe void SimulateFixedStep(float fDeltaTime, float fFixedStepTime) {
			  Module1.TVPhysics_SimulateFixedStep(pPhysics, fDeltaTime, fFixedStepTime);
			}
			public unsafe float GetVehicleWheelLoad(int iVehicleIndex, int iWheelIndex) {
			  return Module1.TVPhysics_GetVehicleWheelLoad(pPhysics, iVehicleIndex, iWheelIndex);
			}
			public unsafe void RenderDebugInfo([MarshalAs(UnmanagedType.U1)] bool bWireFrame) {
			  Module1.TVPhysics_RenderDebugInfo(pPhysics, bWireFrame);
			}
		/// <summary>
		/// Defaults to enable true and color -1. The three-argument overload lets the caller choose
		/// the color int.
		/// </summary>
		public unsafe void EnableDebugInfo(int iBodyIndex) {
		  Module1.TVPhysics_EnableDebugInfo(pPhysics, iBodyIndex, true, -1);
		}
		public unsafe void EnableDebugInfo(int iBodyIndex,[MarshalAs(UnmanagedType.U1)] bool bEnable) {
		  Module1.TVPhysics_EnableDebugInfo(pPhysics, iBodyIndex, bEnable, -1);
		}
		public unsafe void EnableDebugInfo(int iBodyIndex,[MarshalAs(UnmanagedType.U1)] bool bEnable, int iColor) {
		  Module1.TVPhysics_EnableDebugInfo(pPhysics, iBodyIndex, bEnable, iColor);
		}
		/// <summary>
		/// Same convert, call, delete pattern as the name methods, but with no return value.
		/// </summary>
		public unsafe void SetBodyTag(int iBody,String sTag) {
			  sbyte* tmp_sTag;
			  tmp_sTag = RALVEVEX.Module1.ConvertStringToChar(sTag);

			  Module1.TVPhysics_SetBodyTag(pPhysics, iBody, tmp_sTag);
			  Module1.delete(tmp_sTag);
			  tmp_sTag = null;

			}
			/// <summary>
			/// The native char pointer is converted to a managed string. This wrapper does not
			/// delete the pointer it received.
			/// </summary>
			public unsafe String GetBodyTag(int iBody) {
			  return RALVEVEX.Module1.ConvertCharToString(Module1.TVPhysics_GetBodyTag(pPhysics, iBody));
			}
			/// <summary>
			/// The int from native is returned unchanged. This class keeps no event list, so event
			/// ids given to GetEventType come only from the native side.
			/// </summary>
			public unsafe int PollEvents() {
			  return Module1.TVPhysics_PollEvents(pPhysics);
			}
			public unsafe int GetEventType(int iEventID) {
			  return Module1.TVPhysics_GetEventType(pPhysics, iEventID);
			}
			public unsafe float GetHingeJointAngle(int iHingeJoint) {
			  return Module1.TVPhysics_GetHingeJointAngle(pPhysics, iHingeJoint);
			}
			public unsafe float GetSliderJointPosition(int iSliderJoint) {
			  return Module1.TVPhysics_GetSliderJointPosition(pPhysics, iSliderJoint);
			}
			public unsafe float GetHingeJointRotationSpeed(int iHingeJoint) {
			  return Module1.TVPhysics_GetHingeJointRotationSpeed(pPhysics, iHingeJoint);
			}
			public unsafe void SetHingeTorque(int iHingeJoint, float fTorque) {
			  Module1.TVPhysics_SetHingeTorque(pPhysics, iHingeJoint, fTorque);
			}
			public unsafe float GetVehicleWheelAngularVelocity(int iVehicleIndex, int iWheelIndex) {
			  return Module1.TVPhysics_GetVehicleWheelAngularVelocity(pPhysics, iVehicleIndex, iWheelIndex);
			}

		/// <summary>
		/// The two-argument form sends 0.0f for side slip, side slip coefficient, max longitudinal
		/// slide and longitudinal slide coefficient. Each longer overload below supplies one more
		/// of these in that order.
		/// </summary>
		public unsafe void SetVehicleWheelParameters(int iVehicleIndex, int iWheelIndex) {
		  Module1.TVPhysics_SetVehicleWheelParameters(pPhysics, iVehicleIndex, iWheelIndex, 0.0f, 0.0f, 0.0f, 0.0f);
		}
		public unsafe void SetVehicleWheelParameters(int iVehicleIndex, int iWheelIndex, float fMaxSideSlip) {
		  Module1.TVPhysics_SetVehicleWheelParameters(pPhysics, iVehicleIndex, iWheelIndex, fMaxSideSlip, 0.0f, 0.0f, 0.0f);
		}
		public unsafe void SetVehicleWheelParameters(int iVehicleIndex, int iWheelIndex, float fMaxSideSlip, float fSideSlipCoeff) {
		  Module1.TVPhysics_SetVehicleWheelParameters(pPhysics, iVehicleIndex, iWheelIndex, fMaxSideSlip, fSideSlipCoeff, 0.0f, 0.0f);
		}
		public unsafe void SetVehicleWheelParameters(int iVehicleIndex, int iWheelIndex, float fMaxSideSlip, float fSideSlipCoeff, float fMaxLongitudinalSlide) {
		  Module1.TVPhysics_SetVehicleWheelParameters(pPhysics, iVehicleIndex, iWheelIndex, fMaxSideSlip, fSideSlipCoeff, fMaxLongitudinalSlide, 0.0f);
		}
		public unsafe void SetVehicleWheelParameters(int iVehicleIndex, int iWheelIndex, float fMaxSideSlip, float fSideSlipCoeff, float fMaxLongitudinalSlide, float fLongitudinalSlideCoeff) {
		  Module1.TVPhysics_SetVehicleWheelParameters(pPhysics, iVehicleIndex, iWheelIndex, fMaxSideSlip, fSideSlipCoeff, fMaxLongitudinalSlide, fLongitudinalSlideCoeff);
		}
	
		/// <summary>
		/// Defaults: coefficient 1f, max brake torque 500f. VehicleWheelBrake uses the same 500f
		/// default for its torque.
		/// </summary>
		public unsafe void VehicleWheelHandBrake(int iVehicle, int iWheelIndex) {
		  Module1.TVPhysics_VehicleWheelHandBrake(pPhysics, iVehicle, iWheelIndex, 1f, 500f);
		}
		public unsafe void VehicleWheelHandBrake(int iVehicle, int iWheelIndex, float fCoefficient) {
		  Module1.TVPhysics_VehicleWheelHandBrake(pPhysics, iVehicle, iWheelIndex, fCoefficient, 500f);
		}
		public unsafe void VehicleWheelHandBrake(int iVehicle, int iWheelIndex, float fCoefficient, float fMaxBrakeTorque) {
		  Module1.TVPhysics_VehicleWheelHandBrake(pPhysics, iVehicle, iWheelIndex, fCoefficient, fMaxBrakeTorque);
		}
		public unsafe void VehicleWheelBrake(int iVehicle, int iWheelIndex, float fBrakeAcceleration) {
		  Module1.TVPhysics_VehicleWheelBrake(pPhysics, iVehicle, iWheelIndex, fBrakeAcceleration, 500f);
		}
		public unsafe void VehicleWheelBrake(int iVehicle, int iWheelIndex, float fBrakeAcceleration, float fMaxBrakeTorque) {
		  Module1.TVPhysics_VehicleWheelBrake(pPhysics, iVehicle, iWheelIndex, fBrakeAcceleration, fMaxBrakeTorque);
		}
		[return:MarshalAsAttribute(UnmanagedType.U1)]
		public unsafe bool IsVehicleWheelColliding(int iVehicle, int iWheelIndex) {
		  return Module1.TVPhysics_IsVehicleWheelColliding(pPhysics, iVehicle, iWheelIndex);
		}
		[return:MarshalAsAttribute(UnmanagedType.U1)]
		public unsafe bool IsVehicleWheelLosingTraction(int iVehicle, int iWheelIndex) {
		  return Module1.TVPhysics_IsVehicleWheelLosingTraction(pPhysics, iVehicle, iWheelIndex);
		}
		[return:MarshalAsAttribute(UnmanagedType.U1)]
		public unsafe bool IsVehicleWheelLosingSideGrip(int iVehicle, int iWheelIndex) {
		  return Module1.TVPhysics_IsVehicleWheelLosingSideGrip(pPhysics, iVehicle, iWheelIndex);
		}
		public unsafe float VehicleWheelGetMaxBrakeAcceleration(int iVehicle, int iWheelIndex) {
		  return Module1.TVPhysics_VehicleWheelGetMaxBrakeAcceleration(pPhysics, iVehicle, iWheelIndex);
		}
		/// <summary>
		/// Calling without the flag enables continuous collision (true).
		/// </summary>
		public unsafe void SetBodyContinuousCollision(int iBody) {
		  Module1.TVPhysics_SetBodyContinuousCollision(pPhysics, iBody, true);
		}
		public unsafe void SetBodyContinuousCollision(int iBody,[MarshalAs(UnmanagedType.U1)] bool bEnableContinuousCollision) {
		  Module1.TVPhysics_SetBodyContinuousCollision(pPhysics, iBody, bEnableContinuousCollision);
		}
		public unsafe float GetBodyTotalVolume(int iBody) {
		  return Module1.TVPhysics_GetBodyTotalVolume(pPhysics, iBody);
		}
		/// <summary>
		/// Calling without the flag passes false, so this overload turns Coriolis forces off rather
		/// than on.
		/// </summary>
		public unsafe void SetBodyCoriolisForces(int iBody) {
		  Module1.TVPhysics_SetBodyCoriolisForces(pPhysics, iBody, false);
		}
		public unsafe void SetBodyCoriolisForces(int iBody,[MarshalAs(UnmanagedType.U1)] bool bEnableCoriolisForce) {
		  Module1.TVPhysics_SetBodyCoriolisForces(pPhysics, iBody, bEnableCoriolisForce);
		}
			public unsafe void VehicleReset(int iVehicle) {
			  Module1.TVPhysics_VehicleReset(pPhysics, iVehicle);
		}
		public unsafe void SetBodyMass(int iBody, float fMass) {
		  Module1.TVPhysics_SetBodyMass(pPhysics, iBody, fMass);
			}
			/// <summary>
			/// The solver and friction enums are cast to their native counterparts by value, just
			/// like the bounding type.
			/// </summary>
			public unsafe void SetSolverModel(CONST_TV_PHYSICS_SOLVER eSolverModel) {
			  Module1.TVPhysics_SetSolverModel(pPhysics, (cCONST_TV_PHYSICS_SOLVER)eSolverModel);
			}
			public unsafe void SetFrictionModel(CONST_TV_PHYSICS_FRICTION eFrictionModel) {
			  Module1.TVPhysics_SetFrictionModel(pPhysics, (cCONST_TV_PHYSICS_FRICTION)eFrictionModel);
		}
		public unsafe void SetJointStiffness(int iJoint, float fStiffness) {
		  Module1.TVPhysics_SetJointStiffness(pPhysics, iJoint, fStiffness);
			}
			public unsafe float GetVehicleWheelSteering(int iVehicle, int iWheel) {
			  return Module1.TVPhysics_GetVehicleWheelSteering(pPhysics, iVehicle, iWheel);
			}
			/// <summary>
			/// Takes offsets like AddMeshEx. A null actor is passed through as a null core pointer.
			/// </summary>
			public unsafe void AddActorEx(int rigidBodyIndex, TVActor pActor, CONST_TV_PHYSICSBODY_BOUNDING eBoundingType, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ) {
			  CTVActor* tmp_pCore_pActor=null;
			  if(pActor!=null)
				 {
					tmp_pCore_pActor=pActor.GetCorePointer();
				 }

			  Module1.TVPhysics_AddActorEx(pPhysics, rigidBodyIndex, tmp_pCore_pActor, (cCONST_TV_PHYSICSBODY_BOUNDING)eBoundingType, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ);
			}
			/// <summary>
			/// The flag asks native to use the actor's own transform as the offset, instead of the
			/// explicit values AddActorEx takes.
			/// </summary>
			public unsafe void AddActor(int rigidBodyIndex, TVActor pActor, CONST_TV_PHYSICSBODY_BOUNDING eBoundingType,[MarshalAs(UnmanagedType.U1)] bool bUseActorTransformationAsOffset) {
			  CTVActor* tmp_pCore_pActor=null;
			  if(pActor!=null)
				 {
					tmp_pCore_pActor=pActor.GetCorePointer();
				 }

			  Module1.TVPhysics_AddActor(pPhysics, rigidBodyIndex, tmp_pCore_pActor, (cCONST_TV_PHYSICSBODY_BOUNDING)eBoundingType, bUseActorTransformationAsOffset);
			}
			public unsafe int CreateActorBody(float fMass, TVActor pActor, CONST_TV_PHYSICSBODY_BOUNDING eBoundingType) {
			  CTVActor* tmp_pCore_pActor=null;
			  if(pActor!=null)
				 {
					tmp_pCore_pActor=pActor.GetCorePointer();
				 }

			  return Module1.TVPhysics_CreateActorBody(pPhysics, fMass, tmp_pCore_pActor, (cCONST_TV_PHYSICSBODY_BOUNDING)eBoundingType);
			}
			/// <summary>
			/// iActorBone is passed unchanged with the actor's core pointer. This wrapper does not
			/// check the bone index against the actor.
			/// </summary>
			public unsafe void AddActorBone(int rigidBodyIndex, TVActor pActor, int iActorBone) {
			  CTVActor* tmp_pCore_pActor=null;
			  if(pActor!=null)
				 {
					tmp_pCore_pActor=pActor.GetCorePointer();
				 }

			  Module1.TVPhysics_AddActorBone(pPhysics, rigidBodyIndex, tmp_pCore_pActor, iActorBone);
			}
		public unsafe void FreezeBody(int iBody) {
		  Module1.TVPhysics_FreezeBody(pPhysics, iBody);
			}
			public unsafe void UnfreezeBody(int iBody) {
			  Module1.TVPhysics_UnfreezeBody(pPhysics, iBody);
			}
			/// <summary>
			/// Only the actor's core pointer is forwarded. Which bodies are synced is decided
			/// entirely on the native side.
			/// </summary>
			public unsafe void SyncBodiesWithBones(TVActor pRagdollActor) {
			  CTVActor* tmp_pCore_pRagdollActor=null;
			  if(pRagdollActor!=null)
				 {
					tmp_pCore_pRagdollActor=pRagdollActor.GetCorePointer();
				 }

			  Module1.TVPhysics_SyncBodiesWithBones(pPhysics, tmp_pCore_pRagdollActor);
			}
			public unsafe void SetJointCollision(int iJoint,[MarshalAs(UnmanagedType.U1)] bool bCollision) {
			  Module1.TVPhysics_SetJointCollision(pPhysics, iJoint, bCollision);
			}
			public unsafe void SetMaterialInteractionContinuousCollision(int iMaterialGroup1, int iMaterialGroup2,[MarshalAs(UnmanagedType.U1)] bool bEnable) {
			  Module1.TVPhysics_SetMaterialInteractionContinuousCollision(pPhysics, iMaterialGroup1, iMaterialGroup2, bEnable);
			}
			public unsafe void AddCapsuleEx(int rigidBodyIndex, float fRadius, float fHeight, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ) {
			  Module1.TVPhysics_AddCapsuleEx(pPhysics, rigidBodyIndex, fRadius, fHeight, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ);
			}
			public unsafe float GetBodyMass(int iBody) {
			  return Module1.TVPhysics_GetBodyMass(pPhysics, iBody);
			}
			public unsafe void SetUniversalJointLimits(int iUniversalJoint,[MarshalAs(UnmanagedType.U1)] bool bLimitEnable, float fMaxAngle1, float fMinAngle1, float fMaxAngle2, float fMinAngle2) {
			  Module1.TVPhysics_SetUniversalJointLimits(pPhysics, iUniversalJoint, bLimitEnable, fMaxAngle1, fMinAngle1, fMaxAngle2, fMinAngle2);
			}
			/// <summary>
			/// The argument order is material group first, then vehicle. The shorter overload sends
			/// -1 as the wheel.
			/// </summary>
			public unsafe void SetVehicleWheelMaterialGroup(int iMaterialGroup, int iVehicle) {
			  Module1.TVPhysics_SetVehicleWheelMaterialGroup(pPhysics, iMaterialGroup, iVehicle, -1);
			}
			public unsafe void SetVehicleWheelMaterialGroup(int iMaterialGroup, int iVehicle, int iWheel) {
			  Module1.TVPhysics_SetVehicleWheelMaterialGroup(pPhysics, iMaterialGroup, iVehicle, iWheel);
			}
			public unsafe void SetBodyCollidable(int iBody,[MarshalAs(UnmanagedType.U1)] bool bCollidable) {
			  Module1.TVPhysics_SetBodyCollidable(pPhysics, iBody, bCollidable);
			}
			public unsafe void EnableCPUOptimizations([MarshalAs(UnmanagedType.U1)] bool bEnable) {
			  Module1.TVPhysics_EnableCPUOptimizations(pPhysics, bEnable);
			}
			public unsafe void ComputeAccurateInertia(int iBodyID) {
			  Module1.TVPhysics_ComputeAccurateInertia(pPhysics, iBodyID);
			}
			/// <summary>
			/// Simulation ids come from CreateNewSimulation or GetActiveSimulation. These methods
			/// hold no simulation state of their own.
			/// </summary>
			public unsafe void DestroySimulation(int iSimulationID) {
			  Module1.TVPhysics_DestroySimulation(pPhysics, iSimulationID);
			}
			public unsafe int GetActiveSimulation() {
			  return Module1.TVPhysics_GetActiveSimulation(pPhysics);
			}
			public unsafe void SetActiveSimulation(int iSimulationID) {
			  Module1.TVPhysics_SetActiveSimulation(pPhysics, iSimulationID);
			}
			public unsafe int CreateNewSimulation() {
			  return Module1.TVPhysics_CreateNewSimulation(pPhysics);
			}
			/// <summary>
			/// bFillEvents is passed through unchanged, and the native bool result is returned as
			/// is.
			/// </summary>
			[return:MarshalAsAttribute(UnmanagedType.U1)]
			public unsafe bool TestCollision(int iBody1, int iBody2, [MarshalAs(UnmanagedType.U1)] bool bFillEvents) {
			  return Module1.TVPhysics_TestCollision(pPhysics, iBody1, iBody2, bFillEvents);
			}
			public unsafe void SetMaxEventCount(int iMaxEventCount) {
			  Module1.TVPhysics_SetMaxEventCount(pPhysics, iMaxEventCount);
			}
			public unsafe void SetMultiThreadSolvePerIsland([MarshalAs(UnmanagedType.U1)] bool bEnable) {
			  Module1.TVPhysics_SetMultiThreadSolvePerIsland(pPhysics, bEnable);
			}
			public unsafe void SetThreadCount(int ThreadCount) {
			  Module1.TVPhysics_SetThreadCount(pPhysics, ThreadCount);
			}
			public unsafe void InvalideCache() {
			  Module1.TVPhysics_InvalideCache(pPhysics);
			}
			/// <summary>
			/// The null check plus the reset to null make repeat calls harmless: a second call
			/// finds null and deletes nothing.
			/// </summary>
			private unsafe void ReleaseCorePointer() {
			  if (pPhysics != null)
					Module1.delete(pPhysics);

			  pPhysics = null;

			}
			
			/// <summary>
			/// Releases the native object, then tells the GC to skip finalization for this
			/// instance.
			/// </summary>
			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Only the true path frees the native pointer. When false is passed, the native object
			/// is left alone. Subclasses that override this should call base.Dispose so the pointer
			/// is still released.
			/// </summary>
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposeManagedResources)
			{
				if(disposeManagedResources)
				{
					ReleaseCorePointer();
				}
			}



		}
}
