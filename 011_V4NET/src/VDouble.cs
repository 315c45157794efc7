/*
 * Double field wrapper on VField. It is built from a native field pointer or with base defaults,
 * and unlike several sibling field classes its Dispose calls the VField Dispose.
 */
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VDouble : VField, IVDouble
	{
		unsafe public VDouble(I_Field *pField)
			: base(pField)
		{
		}//VDouble

		//---------------------------------------------------------------------------
		//   VDouble
		//---------------------------------------------------------------------------
		public VDouble()
		{
		}//VDouble

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override void Dispose()
		{
			base.Dispose();
		}//Dispose

	}//VDouble

}
