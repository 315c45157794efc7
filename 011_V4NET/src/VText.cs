/*
 * Text field derived from VBLOB. It declares its own I_FldString pointer, separate from the VBLOB
 * blob pointer, and sets it null at construction. Its Dispose does nothing.
 */
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VText : VBLOB, IVText
	{
		unsafe protected I_FldString *mpStringField;

		//---------------------------------------------------------------------------
		//   VText
		//---------------------------------------------------------------------------
		unsafe public VText()
		{
			mpStringField = null;
		}//VText

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override void Dispose()
		{
		}//Dispose
	}
}
