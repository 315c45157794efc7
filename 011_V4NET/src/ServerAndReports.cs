using System;
using fbl;
using FBL;
using fbl.vsql;

namespace V4NET
{
	public unsafe partial class VIndexStyle
	{
		IndexStyleData D => Wrap.Bound(mpIndexStyle)->D;

		public virtual void __setInternalPointer(I_IndexStyle* IndexStyle)
		{
			mpIndexStyle = IndexStyle;
			// The back-pointer lets the data find this wrapper again; a null pointer leaves
			// nothing bound.
			if (IndexStyle != null) IndexStyle->D.Wrapper = this;
		}

		public virtual string Name { get => D.Name; set => D.Rename(value); }
		/// <summary>
		/// The setters save at once, so each change is stored when it is assigned.
		/// </summary>
		public virtual uint IgnoreLength { get => D.IgnoreLength; set { D.IgnoreLength = value; D.Save(); } }
		public virtual string IgnoreWords { get => D.IgnoreWords; set { D.IgnoreWords = value; D.Save(); } }
	}

	unsafe public partial class VQueryResult
	{
		QueryResultData D => Wrap.Bound(mpQueryResult)->D;

		public virtual void __setInternalPointer(QueryResult* inQueryResult) => mpQueryResult = inQueryResult;
		/// <summary>
		/// Dispose only drops the pointer; nothing is closed.
		/// </summary>
		public virtual void Dispose() => mpQueryResult = null;

		public virtual EVQueryResult Type => D.Type;
		public virtual EVQueryFlags Flags => D.Flags;
		/// <summary>
		/// A result without a cursor gives null rather than a wrapper around nothing.
		/// </summary>
		public virtual IVCursor Cursor => D.Cursor == null ? null : Wrap.Cursor(D.Cursor);
		public virtual uint ULong => D.ULong;
	}

	unsafe public partial class VConnection
	{
		ConnectionData D => Wrap.Bound(mpConnection)->D;

		void InitSelf(string inHost, string inUserName, string inUserPassword, ushort inPort, ushort inTimeout, string inOptions)
		{
			__setInternalPointer(new ConnectionData(inHost, inUserName, inUserPassword, inPort, inTimeout, inOptions).Ptr);
		}

		public virtual void __setInternalPointer(I_Connection* inConnection)
		{
			mpConnection = inConnection;
			if (inConnection != null) inConnection->D.Wrapper = this;
		}

		/// <summary>
		/// The check keeps an unbound wrapper from reaching D.
		/// </summary>
		public virtual void Dispose() { if (mpConnection != null) D.Close(); }

		public virtual bool IsConnected => D.IsConnected;
		public virtual string HostName => D.Host;
		public virtual string UserName => D.User;
		public virtual ushort Port => D.Port;
		public virtual void Open() => D.Open();
		public virtual void Close() => D.Close();
		public virtual void UseSSL() => D.UseSSL = true;

		/// <summary>Server-level SQL runs against the server's own store (users, dbs, projects, vars).</summary>
		public virtual IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection, object[] inBinds)
		{
			// The count is what VClientInfo.CursorCount reports for this connection.
			D.CursorCount++;
			// The null database sends the query to the server's own store. The last argument is
			// always true here, where the database overloads pass it only for kReadOnly. Location,
			// lock type and direction are not used.
			return Wrap.Cursor(new CursorData(null, D.RequireOpen(), inQuery, inBinds, true));
		}

		/// <summary>
		/// Returns the ULong of the result.
		/// </summary>
		public virtual uint SqlExecute(string inQuery, object[] inBinds) => QueryResultData.Run(null, D.RequireOpen(), inQuery, inBinds, true).ULong;

		public virtual IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection, object[] inBinds) =>
			new VQueryResult(QueryResultData.Run(null, D.RequireOpen(), inQuery, inBinds, true).Ptr);
	}

	unsafe public partial class VServer
	{
		/// <summary>Administers the server the (open) connection is connected to.</summary>
		public VServer(IVConnection inConnection)
		{
			// The connection must already be bound; the server data is built on its connection
			// data.
			mpServer = new ServerData(Wrap.Bound(inConnection.__getInternalPointer())->D).Ptr;
		}

		ServerData D => Wrap.Bound(mpServer)->D;

		/// <summary>
		/// Dispose only drops the pointer.
		/// </summary>
		public virtual void Dispose() => mpServer = null;

		public virtual string Version => D.Version;
		public virtual ushort DatabaseCount => D.DatabaseCount;
		public virtual uint ConnectionCount => D.ConnectionCount;
		public virtual uint UserCount => D.UserCount;
		public virtual bool GetUserIsAdmin(uint inIndex) => D.UserIsAdmin(inIndex);
		public virtual string GetUserNameA(uint inIndex) => D.UserName(inIndex);
		public virtual string GetVariable(string inPropName) => D.GetVariable(inPropName);
		public virtual void SetVariable(string inPropName, string inValue) => D.SetVariable(inPropName, inValue);

		public virtual IVDatabaseInfo DatabaseInfo(uint inIndex) => new VDatabaseInfo(D.DatabaseInfo(inIndex).Ptr);

		/// <summary>
		/// The first argument picks the list, "dbs" or "projects"; overloads without a server path
		/// pass null.
		/// </summary>
		public virtual void RegisterDatabase(string inDbName) => D.Register("dbs", inDbName, null);
		public virtual void RegisterDatabase(string inDbName, string inServerPath) => D.Register("dbs", inDbName, inServerPath);
		public virtual bool UnregisterDatabase(string inDbName) => D.Unregister("dbs", inDbName);
		public virtual void RegisterProject(string inDbName) => D.Register("projects", inDbName, null);
		public virtual void RegisterProject(string inDbName, string inServerPath) => D.Register("projects", inDbName, inServerPath);
		public virtual bool UnregisterProject(string inDbName) => D.Unregister("projects", inDbName);

		public virtual void AddUser(string inUserName, string inPassword) => AddUser(inUserName, inPassword, false);
		public virtual void AddUser(string inUserName, string inPassword, bool inIsAdmin) => D.AddUser(inUserName, inPassword, inIsAdmin);
		public virtual void RemoveUser(string inUserName) => D.RemoveUser(inUserName);
		public virtual void ChangeUserPassword(string inUserName, string inNewPassword) => D.ChangePassword(inUserName, inNewPassword);
		public virtual void CancelConnection(uint inConnectionID) => D.CancelConnection(inConnectionID);

		/// <summary>The stand-in reads the server's store on every call: there is nothing cached to refresh.</summary>
		public virtual void Refresh() { }
		/// <summary>
		/// Restart and Shutdown both close everything, told apart only by the flag.
		/// </summary>
		public virtual void Restart() => D.CloseAll(false);
		public virtual void Shutdown() => D.CloseAll(true);
	}

	public unsafe partial class VClientInfo
	{
		internal VClientInfo(I_ClientInfo* inInfo) { mpInfo = inInfo; }

		/// <summary>
		/// Every property reads the live connection, so values change as it does.
		/// </summary>
		ConnectionData C => Wrap.Bound(mpInfo)->D.Connection;
		public virtual string Address => C.Host;
		public virtual string Login => C.User;
		public virtual ushort Port => C.Port;
		public virtual uint ConnectionID => C.ID;
		public virtual int CursorCount => C.CursorCount;
		/// <summary>The info reads the live connection: there is nothing cached to refresh.</summary>
		public virtual void Refresh() { }
	}

	public unsafe partial class VDatabaseInfo
	{
		internal VDatabaseInfo(I_DatabaseInfo* inInfo) { mpDbInfo = inInfo; }

		DatabaseInfoData I => Wrap.Bound(mpDbInfo)->D;
		public virtual string Name => I.Name;
		public virtual string Path => I.Path;
		// Databases are opened locally by each client: the stand-in server holds no client sessions on them.
		public virtual uint ClientCount => 0;
		public virtual uint CursorCount => 0;
		/// <summary>
		/// Always throws, matching the ClientCount of 0.
		/// </summary>
		public virtual IVClientInfo ClientInfo(ushort inIndex) => throw new VException(VStatus.kNotFound, "No client " + inIndex + " on database " + I.Name);
		public virtual void Refresh() { }
	}

	public unsafe partial class VProject
	{
		/// <summary>A project file: a database holding a reports table (name, title, rows_per_page).</summary>
		public VProject(string inPath)
		{
			__setInternalPointer(new ProjectData(inPath).Ptr);
		}

		ProjectData D => Wrap.Bound(mpProject)->D;

		public virtual void __setInternalPointer(I_VProject* inProject) => mpProject = inProject;
		public virtual void Dispose() => mpProject = null;

		/// <summary>
		/// Goes through Require, where Close only clears the report list.
		/// </summary>
		public virtual uint ReportCount => (uint)D.Require().Count;
		public virtual void Open() => D.Open();
		/// <summary>
		/// Close only drops the loaded reports; Open loads them again.
		/// </summary>
		public virtual void Close() => D.Reports = null;
		/// <summary>
		/// Column 0 of a report row is its name.
		/// </summary>
		public virtual string ReportName(uint inIndex) => (string)D.Report(inIndex)[0];

		/// <summary>inDataSource is the path of a database file.</summary>
		public virtual IVReport MakeNewReport(string inReportName, string inDataSource, string inQuery) =>
			new VReport(D.Make(D.Report(inReportName), null, inDataSource, inQuery, null).Ptr);
		/// <summary>
		/// The path overloads pass the data source as a file path with no binds; the database
		/// overloads pass the database and binds. Location, lock type and direction are not used.
		/// </summary>
		public virtual IVReport MakeNewReport(uint inReportIndex, string inDataSource, string inQuery) =>
			new VReport(D.Make(D.Report(inReportIndex), null, inDataSource, inQuery, null).Ptr);
		public virtual IVReport MakeNewReport(string inReportName, IVDatabase inDataSource, string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection, object[] inBinds) =>
			new VReport(D.Make(D.Report(inReportName), Wrap.Of(inDataSource), null, inQuery, inBinds).Ptr);
		public virtual IVReport MakeNewReport(uint inReportIndex, IVDatabase inDataSource, string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection, object[] inBinds) =>
			new VReport(D.Make(D.Report(inReportIndex), Wrap.Of(inDataSource), null, inQuery, inBinds).Ptr);
	}

	unsafe public partial class VReport
	{
		ReportData D => Wrap.Bound(mpReport)->D;

		public virtual void __setInternalPointer(I_VReport* inReport) => mpReport = inReport;
		public virtual void Dispose() => mpReport = null;

		public virtual uint PageCount => D.PageCount;
		/// <summary>The page (1-based) drawn as a System.Drawing.Bitmap.</summary>
		public virtual object PreviewPage(uint inValue) => D.Page(inValue);
		/// <summary>Pages inStartPageIndex..inEndPageIndex (1-based, 0 = from the first / to the last page).</summary>
		public virtual void PrintToDisk(string inPath, EVReportPrintType inPrintType, uint inStartPageIndex, uint inEndPageIndex) =>
			D.PrintToDisk(inPath, inPrintType, inStartPageIndex, inEndPageIndex);
		/// <summary>
		/// Unlike PrintToDisk, this returns the output as a string and is not virtual.
		/// </summary>
		public string PrintToBuffer(EVReportPrintType inPrintType, uint inStartPageIndex, uint inEndPageIndex) =>
			D.Print(inPrintType, inStartPageIndex, inEndPageIndex);
	}
}
