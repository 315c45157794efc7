/*
 * Holds a native I_IndexStyle pointer and returns it unchanged from
 * __getInternalPointer_FBL_IndexStyle. Dispose does nothing, so the pointer stays as it was.
 */
using System;
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VIndexStyle : IVIndexStyle, System.IDisposable
	{
		private unsafe I_IndexStyle* mpIndexStyle;
		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public virtual void Dispose()
		{
		}//Dispose

		public virtual unsafe I_IndexStyle* __getInternalPointer_FBL_IndexStyle()
		{
			return mpIndexStyle;
		}
	}//VIndexStyle


}
