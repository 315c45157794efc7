/*
 * Base for link wrappers. It keeps a protected native I_Link pointer that the parameterless
 * constructor sets to null and derived classes such as VLink2 can reach. Dispose is virtual and
 * empty, and __getInternalPointer_Link returns the pointer as stored.
 */
using System;
using fbl;
using fbl.vsql;

namespace V4NET
{
	unsafe public partial class VLink : System.IDisposable, IVLink
	{

		protected I_Link *mpLink;

		//---------------------------------------------------------------------------
		//   VLink
		//---------------------------------------------------------------------------
		public unsafe VLink()
		{
			mpLink = null;
		}//VLink

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public virtual void Dispose()
		{
		}//Dispose

		//------------------------------------------------------------------------ 
		//   __getInternalPointer_Link
		//------------------------------------------------------------------------ 
		public virtual unsafe I_Link* __getInternalPointer_Link()
		{
			return mpLink;
		}//__getInternalPointer_Link
	}//VLink

}
