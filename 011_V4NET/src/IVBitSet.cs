/*
 * Disposable set contract with four set operations and access to the native BitSet pointer.
 */
using fbl;
using System;
using V4NET;

namespace V4NET
{
	public interface IVBitSet : IDisposable
	{
		IVBitSet Union(IVBitSet inSet);

		IVBitSet Intersection(IVBitSet inSet);

		IVBitSet Difference(IVBitSet inSet);

		IVBitSet SymmetricDifference(IVBitSet inSet);

		unsafe BitSet* __getInternalPointer_VBitSet();
	}
}
