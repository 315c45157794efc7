/*
 * Wraps a native database-info object that ClassFactory creates from a database name, and throws
 * VException on any status other than kSuccess. The release tells the native side whether disposal
 * was explicit or came from the finalizer, then clears the pointer so a second Dispose does
 * nothing.
 */
using System;
using FBL;
using FBL.vsql;

namespace V4NET
{
	/// <summary>
	/// Summary description for VDatabaseInfo.
	/// </summary>
	public unsafe partial class VDatabaseInfo : IVDatabaseInfo
	{
		private fbl.vsql.I_DatabaseInfo * mpDbInfo;

		#region Constructor
		[Obsolete("Please use Server.DatabaseInfo method to get database information item.")]
		public VDatabaseInfo(string inDbName)
		{
			int status = ClassFactory.DatabaseInfo_Create(out mpDbInfo, inDbName, false);
			if (status != VStatus.kSuccess) throw new VException(status);
		}
		#endregion
		
		#region Dispose interface
		~VDatabaseInfo()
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
			if (mpDbInfo != null)
			{
				mpDbInfo->internalFinalRelease(inIsExplicit);
				mpDbInfo = null;
			}
		}
		#endregion

	}
}
