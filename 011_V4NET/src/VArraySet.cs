/*
 * Wraps a native ArraySet pointer as a managed set. The constructor hands the same pointer, cast
 * to Set*, to the VSet base and also keeps a typed copy here. The base therefore sees a generic
 * set, while __getInternalPointer_VArraySet returns the array-set type. Dispose runs the base
 * disposal before dropping the typed copy.
 */
using System;
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VArraySet : VSet, IVArraySet, System.IDisposable
	{
		#region VArraySet program


		/// <summary>
		/// Typed copy of the address passed to the base; it is null after Dispose.
		/// </summary>
		unsafe private ArraySet *mpArraySet;

		//---------------------------------------------------------------------------
		//   VArraySet
		//---------------------------------------------------------------------------
		unsafe public VArraySet(ArraySet *pArraySet)
			:
			base((Set*)pArraySet)
		{
			mpArraySet = pArraySet;
		}//VArraySet

		#endregion


		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override unsafe void Dispose()
		{
			base.Dispose();
			if (mpArraySet != null)
				mpArraySet = null;
		}//Dispose

		//------------------------------------------------------------------------ 
		//   __getInternalPointer_VArraySet
		//------------------------------------------------------------------------ 
		public virtual unsafe ArraySet* __getInternalPointer_VArraySet()
		{
			return mpArraySet;
		}//__getInternalPointer_VArraySet

	}//VArraySet

}
