/*
 * Date field wrapper on VField. One constructor forwards a native field pointer to the base, the
 * other uses base defaults, and Dispose is empty.
 */
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VDate : VField, IVDate
	{
		unsafe public VDate(I_Field *pField)
			: base(pField)
		{
		}//VDate

		//---------------------------------------------------------------------------
		//   VDate
		//---------------------------------------------------------------------------
		public VDate()
		{
		}//VDate

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override void Dispose()
		{
		}//Dispose

	}//VDate

}
