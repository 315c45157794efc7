/*
 * Wraps a native collision-result object held as a raw pointer and exposes its data through calls
 * into Module1. Scalar getters pass the native value straight through. The mesh, actor and
 * landscape getters wrap any native pointer they get back in a fresh managed wrapper. The index is
 * read and written directly in the native object's memory rather than through Module1.
 * Dispose(true) releases the native object through DestroyCollisionResult.
 */
using System;
using System.Runtime.InteropServices;

namespace RALVEVEX
{

	public partial class TVCollisionResult : IDisposable
	{
		/// <summary>
		/// Native object that every method below dereferences or passes on; none of them checks it
		/// for null.
		/// </summary>
		private unsafe CTVCollisionResult* pCollisionResult;
		public unsafe CTVCollisionResult* GetCorePointer()
		{
			return pCollisionResult;
		}
		public unsafe int GetIndex()
		{
			// Reads the 32-bit int stored four bytes into the native object; SetIndex writes the
			// same slot.
			return *(int*)((byte*)pCollisionResult+4);
		}
		public unsafe void SetIndex(int iIndex)
		{
			*(int*)((byte*)pCollisionResult+4) = iIndex;
		}
		public unsafe TVMesh GetCollisionMesh()
		{
			// A null native pointer yields null. Otherwise each call builds a new TVMesh, so two
			// calls give two distinct wrappers around the same native mesh; the actor and
			// landscape getters follow the same pattern.
			TVMesh functionReturnValue = null;
			CTVMesh* lObject = Module1.TVCollisionResult_GetCollisionMesh(pCollisionResult);
			if (lObject == null)
			{
				functionReturnValue = null;
			}
			else
			{
				functionReturnValue = new RALVEVEX.TVMesh();
				functionReturnValue.SetCorePointer(lObject);
			}
			return functionReturnValue;
		}
		public unsafe TVActor GetCollisionActor()
		{
			TVActor functionReturnValue = null;
			CTVActor* lObject = Module1.TVCollisionResult_GetCollisionActor(pCollisionResult);
			if (lObject == null)
			{
				functionReturnValue = null;
			}
			else
			{
				functionReturnValue = new RALVEVEX.TVActor();
				functionReturnValue.SetCorePointer(lObject);
			}
			return functionReturnValue;
		}
		public unsafe float GetCollisionDistance()
		{
			return Module1.TVCollisionResult_GetCollisionDistance(pCollisionResult);
		}
		public unsafe TVLandscape GetCollisionLandscape()
		{
			TVLandscape functionReturnValue = null;
			CTVLandscape* lObject = Module1.TVCollisionResult_GetCollisionLandscape(pCollisionResult);
			if (lObject == null)
			{
				functionReturnValue = null;
			}
			else
			{
				functionReturnValue = new RALVEVEX.TVLandscape();
				functionReturnValue.SetCorePointer(lObject);
			}
			return functionReturnValue;
		}
		public unsafe CONST_TV_OBJECT_TYPE GetCollisionObjectType()
		{
			return (CONST_TV_OBJECT_TYPE) Module1.TVCollisionResult_GetCollisionObjectType(pCollisionResult);
		}
		public unsafe int GetCollisionLandscapeChunk()
		{
			return Module1.TVCollisionResult_GetCollisionLandscapeChunk(pCollisionResult);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsCollision()
		{
			return Module1.TVCollisionResult_IsCollision(pCollisionResult);
		}
		public unsafe int GetCollisionBone()
		{
			return Module1.TVCollisionResult_GetCollisionBone(pCollisionResult);
		}
		public unsafe int GetCollisionGroup()
		{
			return Module1.TVCollisionResult_GetCollisionGroup(pCollisionResult);
		}
		public unsafe int GetCollisionFaceId()
		{
			return Module1.TVCollisionResult_GetCollisionFaceId(pCollisionResult);
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// With disposing false nothing is released.
			if (disposing) {
				DestroyCollisionResult();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
