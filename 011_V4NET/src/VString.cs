/*
 * String field wrapper on VField that adds its own typed I_FldString pointer, null at
 * construction. Dispose is empty and does not call the VField Dispose.
 */
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VString : VField, IVString
	{
		unsafe protected I_FldString *mpStringField;

		//---------------------------------------------------------------------------
		//   VString
		//---------------------------------------------------------------------------
		unsafe public VString()
		{
			mpStringField = null;
		}//VString

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override void Dispose()
		{
		}//Dispose
	}
}
