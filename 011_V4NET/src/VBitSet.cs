/*
 * Wraps a native BitSet pointer as a managed set. The constructor gives the same address, cast to
 * Set*, to the VSet base and keeps a typed copy for __getInternalPointer_VBitSet. Dispose runs the
 * base disposal first and then clears the typed copy.
 */
using System;
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VBitSet : VSet, IVBitSet, System.IDisposable
	{
		#region VBitSet program


		/// <summary>
		/// Typed copy of the base set pointer; it is null once Dispose has run.
		/// </summary>
		unsafe private BitSet *mpBitSet;

		//---------------------------------------------------------------------------
		//   VBitSet
		//---------------------------------------------------------------------------
		unsafe public VBitSet(BitSet *pBitSet)
			:
		base((Set*)pBitSet)
		{
			mpBitSet = pBitSet;
		}//VBitSet

		#endregion


		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override unsafe void Dispose()
		{
			base.Dispose();
			if (mpBitSet != null)
				mpBitSet = null;
		}//Dispose

		//------------------------------------------------------------------------ 
		//   __getInternalPointer_VBitSet
		//------------------------------------------------------------------------ 
		public virtual unsafe BitSet *__getInternalPointer_VBitSet()
		{
			return mpBitSet;
		}//__getInternalPointer_VBitSet

	}//VBitSet

}
