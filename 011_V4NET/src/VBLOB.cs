/*
 * Base for BLOB-style fields built on VField. It adds a typed native blob pointer that starts
 * null, and its Dispose does nothing and does not call the VField Dispose.
 */
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VBLOB : VField, IVBLOB
	{
		unsafe protected I_FldBlob *mpBlob;

		//---------------------------------------------------------------------------
		//   VBLOB
		//---------------------------------------------------------------------------
		public unsafe VBLOB()
		{
			mpBlob = null;
		}//VBLOB

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override void Dispose()
		{
		}//Dispose

	}//VBLOB

}
