/*
 * Float field wrapper on VField. It is built from a native field pointer or with base defaults,
 * and its Dispose calls the VField Dispose.
 */
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VFloat : VField, IVFloat
	{
		unsafe public VFloat(I_Field *pField)
			: base(pField)
		{
		}//VFloat

		//---------------------------------------------------------------------------
		//   VFloat
		//---------------------------------------------------------------------------
		public VFloat()
		{
		}//VFloat

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override void Dispose()
		{
			base.Dispose();
		}//Dispose

	}//VFloat

}
