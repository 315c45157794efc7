/*
 * Holds a native I_Server pointer for the managed server object and returns it unchanged from
 * __getInternalPointer_Server.
 */
using System;
using fbl;
using fbl.vsql;

namespace V4NET
{
	unsafe public partial class VServer : IVServer, System.IDisposable
	{
		private fbl.vsql.I_Server *mpServer;

		//------------------------------------------------------------------------ 
		//   __getInternalPointer_Server
		//------------------------------------------------------------------------ 
		public virtual unsafe fbl.vsql.I_Server *__getInternalPointer_Server()
		{
			return mpServer;
		}//__getInternalPointer_Server

	}//VServer

}
