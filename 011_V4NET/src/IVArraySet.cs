/*
 * Disposable set read and written by uint index through the two ItemAt overloads. It has four set
 * operations that each return an IVArraySet and exposes the native ArraySet pointer.
 */
using fbl;
using System;
using V4NET;

namespace V4NET
{
	public interface IVArraySet : IDisposable
	{
		void ItemAt(uint inIndex, uint inValue);

		uint ItemAt(uint inIndex);

		IVArraySet Union(IVArraySet inSet);

		IVArraySet Intersection(IVArraySet inSet);

		IVArraySet Difference(IVArraySet inSet);

		IVArraySet SymmetricDifference(IVArraySet inSet);

		unsafe ArraySet* __getInternalPointer_VArraySet();
	}
}
