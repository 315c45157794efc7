/*
 * Wraps a native client-info object that ClassFactory creates for one connection number of a
 * database, and throws VException on any status other than kSuccess. Dispose suppresses
 * finalization before releasing. The release runs only while the pointer is set and then clears
 * it, so repeat calls do nothing.
 */
using System;
using FBL;
using FBL.vsql;

namespace V4NET
{
	/// <summary>
	/// Summary description for VClientInfo.
	/// </summary>
	public unsafe partial class VClientInfo : IVClientInfo
	{
		private fbl.vsql.I_ClientInfo * mpInfo;
		#region Constructor
		[Obsolete("Please use Server.DatabaseInfo method to get database information item.")]
		public VClientInfo(fbl.I_Database * inDb, uint inConnectNum)
		{
			int status = ClassFactory.ClientInfo_Create(out mpInfo, inDb, inConnectNum, false); 
			if (status != VStatus.kSuccess) throw new VException(status);
		}
		#endregion
		
		#region Dispose interface
		~VClientInfo()
		{
			Dispose(false);
		}
		
		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}
		
		protected virtual void Dispose(bool inIsExplicit)
		{
			if (mpInfo != null)
			{
				mpInfo->internalFinalRelease(inIsExplicit);
				mpInfo = null;
			}
		}
		#endregion

	}
}
