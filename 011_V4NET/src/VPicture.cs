using fbl;
using fbl.vsql;

namespace V4NET
{
	/// <summary>
	/// Picture field built on BLOB; adds no state of its own.
	/// </summary>
	unsafe public partial class VPicture : VBLOB, IVPicture
	{
		#region internal code

		//------------------------------------------------------------------------
		//   VPicture
		//------------------------------------------------------------------------
		unsafe public VPicture(I_Field *pField)
			: base(pField)
		{
		}//VPicture

		//------------------------------------------------------------------------
		//   VPicture
		//------------------------------------------------------------------------
		public VPicture()
		{
		}//VPicture

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override void Dispose()
		{
		}//Dispose
		#endregion
	}
}
