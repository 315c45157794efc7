/*
 * Date-time field wrapper on VField. One constructor passes a native field pointer to the base,
 * the other keeps base defaults, and Dispose is empty and skips the base.
 */
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VDateTime : VField, IVDateTime
	{
		unsafe public VDateTime(I_Field *pField)
			: base(pField)
		{
		}//VDateTime

		//---------------------------------------------------------------------------
		//   VDateTime
		//---------------------------------------------------------------------------
		public VDateTime()
		{
		}//VDateTime

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override void Dispose()
		{
		}//Dispose

	}//VDateTime

}
