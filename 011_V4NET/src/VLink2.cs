/*
 * Link wrapper that extends VLink. One constructor passes a native link pointer and a registration
 * flag to the VLink base, the other keeps base defaults. Dispose is empty and skips the base, and
 * the one-source CopyLinksFrom only supplies a null second source.
 */
using System.Runtime.InteropServices;
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VLink2 : VLink, IVLink2
	{
		/// <summary>
		/// MarshalAs U1 makes the flag cross as a one-byte value.
		/// </summary>
		unsafe public VLink2(I_Link *pLink, [MarshalAs(UnmanagedType.U1)] bool inBeRegistered)
			: base(pLink, inBeRegistered)
		{
		}//VLink2

		//---------------------------------------------------------------------------
		//   VLink2
		//---------------------------------------------------------------------------
		public VLink2()
		{
		}//VLink2

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public override void Dispose()
		{
		}//Dispose

		//------------------------------------------------------------------------
		//   CopyLinksFrom
		//------------------------------------------------------------------------
		public virtual void CopyLinksFrom(IVLink2 inSourceLink1)
		{
			// With one source given, null is passed as the second source.
			CopyLinksFrom(inSourceLink1, null);
		}

	}//VLink2

}
