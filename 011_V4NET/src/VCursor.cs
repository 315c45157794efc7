/*
 * Managed cursor wrapper holding a native I_Cursor pointer. The parameterless constructor leaves
 * the pointer null, and __getInternalPointer returns it unchanged, so a default-built cursor hands
 * out null.
 */
using System;
using fbl;
using fbl.vsql;

namespace V4NET
{
	unsafe public partial class VCursor : IVCursor, System.IDisposable
	{
		private I_Cursor *mpCursor;

		//---------------------------------------------------------------------------
		//   VCursor
		//---------------------------------------------------------------------------
		unsafe public VCursor()
		{
			mpCursor = null;
		}//VCursor

		//------------------------------------------------------------------------ 
		//   __getInternalPointer
		//------------------------------------------------------------------------ 
		unsafe public virtual I_Cursor *__getInternalPointer()
		{
			return mpCursor;
		}//__getInternalPointer

	}//VCursor
}
