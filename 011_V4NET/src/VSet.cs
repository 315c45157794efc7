/*
 * Declares two managed wrappers. VSetIterator exposes its protected native SetIterator pointer.
 * The abstract VSet is the base that VArraySet and VBitSet derive from; it keeps a generic Set
 * pointer that starts null, and InitWithSet stores a given pointer through __setInternalPointer.
 * Every concrete set must supply Clone.
 */
using System;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Reflection;
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VSetIterator : System.IDisposable
	{
		//------------------------------------------------------------------------
		//   Internal Pointer
		//------------------------------------------------------------------------
		unsafe protected SetIterator* mpIter;

		public unsafe SetIterator* __getInternalPointerIterator()
		{
			return mpIter;
		}
	}//VSetIterator

	public abstract partial class VSet : IVSet, System.IDisposable
	{
		/// <summary>
		/// Generic set pointer shared with derived classes, which may also keep a typed copy of the
		/// same address.
		/// </summary>
		unsafe protected Set *mpSet;

		//------------------------------------------------------------------------ 
		//   new
		//------------------------------------------------------------------------ 
		unsafe public VSet()
		{
			mpSet = null;
		}//new

		//------------------------------------------------------------------------ 
		//   __getInternalPointer
		//------------------------------------------------------------------------ 
		public virtual unsafe fbl.Set *__getInternalPointer()
		{
			return mpSet;
		}//__getInternalPointer

		//------------------------------------------------------------------------ 
		//   InitWithSet
		//------------------------------------------------------------------------ 
		protected unsafe void InitWithSet(fbl.Set* inSet)
		{
			// Stores the pointer through __setInternalPointer rather than assigning mpSet
			// directly.
			__setInternalPointer(inSet);
		}//InitWithSet

		//------------------------------------------------------------------------ 
		//   Clone
		//------------------------------------------------------------------------ 
		public abstract IVSet Clone();
	}//VSet
}
