/*
 * Field wrapper for binary links. One constructor passes a native field pointer straight to the
 * VField base, the other keeps the base defaults, and Dispose is empty and does not call the base.
 */
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VBinaryLink : VField, IVBinaryLink
	{
		unsafe public VBinaryLink(I_Field *pField)
			: base(pField)
		{
		}//VBinaryLink

		//---------------------------------------------------------------------------
		//   VBinaryLink
		//---------------------------------------------------------------------------
		public VBinaryLink()
		{
		}//VBinaryLink

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override void Dispose()
		{
		}//Dispose

	}//VBinaryLink

}
