/*
 * Declares a report project that is opened and closed, lists its reports by index, and builds
 * report objects from a data source and a query. A report is chosen by name or by index, and the
 * data source is either a string or an IVDatabase. The IVDatabase overloads grow one argument at a
 * time: cursor location, then lock type, then cursor direction, then an array of bind values. The
 * hidden region only installs a native project pointer; it declares no getter.
 */
using System;
using FBL;
using FBL.vsql;

namespace V4NET
{
	/// <summary>
	/// Summary description for IVProject.
	/// </summary>
	public unsafe interface IVProject : IDisposable
	{
		uint ReportCount {get;}

		void Open();
		void Close();

		/// <summary>
		/// ReportName and the uint MakeNewReport overloads take a report index, which ReportCount
		/// bounds.
		/// </summary>
		string ReportName(uint inIndex);

		IVReport MakeNewReport(string inReportName, string  inDataSource, string inQuery);
		IVReport MakeNewReport(uint inReportIndex, string  inDataSource, string inQuery);
		IVReport MakeNewReport(string inReportName, IVDatabase  inDataSource, string inQuery);
		IVReport MakeNewReport(string inReportName, IVDatabase  inDataSource, string inQuery, EVCursorLocation inCursorLocation);
		IVReport MakeNewReport(string inReportName, IVDatabase  inDataSource, string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType);
		IVReport MakeNewReport(string inReportName, IVDatabase  inDataSource, string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection);
		IVReport MakeNewReport(string inReportName, IVDatabase  inDataSource, string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection, object[] inBinds);
		IVReport MakeNewReport(uint inReportIndex, IVDatabase  inDataSource, string inQuery);
		IVReport MakeNewReport(uint inReportIndex, IVDatabase  inDataSource, string inQuery, EVCursorLocation inCursorLocation);
		IVReport MakeNewReport(uint inReportIndex, IVDatabase  inDataSource, string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType);
		IVReport MakeNewReport(uint inReportIndex, IVDatabase  inDataSource, string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection);
		IVReport MakeNewReport(uint inReportIndex, IVDatabase  inDataSource, string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection, object[] inBinds);

		#region Hidden interface
		unsafe void __setInternalPointer(fbl.vsql.I_VProject * inProject);
		#endregion
	}
}
