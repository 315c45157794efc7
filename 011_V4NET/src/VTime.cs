/*
 * Time field wrapper on VField. One constructor passes a native field pointer to the base, the
 * other keeps base defaults, and Dispose is empty and skips the base.
 */
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VTime : VField, IVTime
	{
		unsafe public VTime(I_Field *pField)
			: base(pField)
		{
		}//VTime

		//---------------------------------------------------------------------------
		//   VTime
		//---------------------------------------------------------------------------
		public VTime()
		{
		}//VTime

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override void Dispose()
		{
		}//Dispose

    }//VTime

}
