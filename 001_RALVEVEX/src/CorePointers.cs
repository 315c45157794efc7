using System;

namespace RALVEVEX
{
	// The halves of TVMesh, TVActor and TVCollisionResult that take and release the native object,
	// written after TVCamera's: SetCorePointer takes ownership and frees the pointer held before;
	// the release methods free it and clear the field.
	public partial class TVMesh
	{
		public unsafe void SetCorePointer(CTVMesh* pCore)
		{
			if (pMesh != null)
				Module1.delete(pMesh);
			pMesh = pCore;
		}

		unsafe void ReleaseCore()
		{
			if (pMesh != null)
				Module1.delete(pMesh);
			pMesh = null;
		}
	}

	public partial class TVActor
	{
		public unsafe void SetCorePointer(CTVActor* pCore)
		{
			if (pActor != null)
				Module1.delete(pActor);
			pActor = pCore;
		}

		unsafe void ReleaseActor()
		{
			if (pActor != null)
				Module1.delete(pActor);
			pActor = null;
		}
	}

	public partial class TVCollisionResult
	{
		public unsafe void SetCorePointer(CTVCollisionResult* pCore)
		{
			if (pCollisionResult != null)
				Module1.delete(pCollisionResult);
			pCollisionResult = pCore;
		}

		unsafe void DestroyCollisionResult()
		{
			if (pCollisionResult != null)
				Module1.delete(pCollisionResult);
			pCollisionResult = null;
		}
	}

	/// <summary>
	/// Wraps a native shader by pointer, with TVCamera's ownership rules; the other wrappers only
	/// hand it on (SetShader) or wrap what the engine returns (GetShader).
	/// </summary>
	public class TVShader : IDisposable
	{
		private unsafe CTVShader* pShader;

		// Set by the getters that wrap a shader the engine keeps; such a wrapper never deletes it.
		internal bool bBorrowed;

		public unsafe void SetCorePointer(CTVShader* pCore)
		{
			if (pShader != null && !bBorrowed)
				Module1.DeleteShader(pShader, 1u);
			bBorrowed = false;
			pShader = pCore;
		}

		public unsafe CTVShader* GetCorePointer()
		{
			return pShader;
		}

		public unsafe void Dispose()
		{
			if (pShader != null && !bBorrowed)
				Module1.DeleteShader(pShader, 1u);
			pShader = null;
			GC.SuppressFinalize(this);
		}
	}
}
