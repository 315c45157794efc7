// Stand-in for the native fbl engine's client/server and report side (I_Connection, vsql::I_Server,
// I_ClientInfo, I_DatabaseInfo, I_VProject, I_VReport, ClassFactory): the "server" is a folder on this machine
// (setting V4NET_SERVER_ROOT, default <temp>/v4net-server) whose server.sqlite holds users, registered databases,
// projects and variables; only this machine's host names connect. A project is a SQLite file with a reports table.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using V4NET;
using FBL;
using FBL.vsql;

namespace FBL.vsql
{
	using fbl;

	public static unsafe class ClassFactory
	{
		/// <summary>Info about client inConnectNum (1-based) among the connections of this process.</summary>
		public static int ClientInfo_Create(out fbl.vsql.I_ClientInfo* outInfo, fbl.I_Database* inDb, uint inConnectNum, bool inRegister)
		{
			outInfo = null;
			ConnectionData c;
			lock (ServerData.sConnections)
				c = inConnectNum >= 1 && inConnectNum <= ServerData.sConnections.Count ? ServerData.sConnections[(int)inConnectNum - 1] : null;
			if (c == null) return VStatus.kNotFound;
			outInfo = new ClientInfoData(c).Ptr;
			return VStatus.kSuccess;
		}

		/// <summary>Info about a database registered with the server on this machine.</summary>
		public static int DatabaseInfo_Create(out fbl.vsql.I_DatabaseInfo* outInfo, string inDbName, bool inRegister)
		{
			outInfo = null;
			using (SqlDb s = ServerData.OpenStore())
			{
				object path = s.Scalar("SELECT path FROM dbs WHERE name=?", inDbName);
				if (path == null) return VStatus.kNotFound;
				outInfo = new DatabaseInfoData(inDbName, (string)path).Ptr;
			}
			return VStatus.kSuccess;
		}
	}

}

namespace fbl
{
	internal sealed unsafe class ServerData
	{
		public readonly vsql.I_Server* Ptr;
		public static readonly List<ConnectionData> sConnections = new List<ConnectionData>();
		static uint sNextID = 1;
		public readonly ConnectionData Connection;

		public ServerData(ConnectionData inConnection)
		{
			if (!inConnection.IsConnected) throw VStatus.Fail(VStatus.kNotOpen, "The connection is not open");
			Connection = inConnection;
			Ptr = Handles.New<vsql.I_Server>(this);
		}

		public static string Root => Environment.GetEnvironmentVariable("V4NET_SERVER_ROOT") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "v4net-server");

		public static SqlDb OpenStore()
		{
			Directory.CreateDirectory(Root);
			var s = new SqlDb(System.IO.Path.Combine(Root, "server.sqlite"), true);
			s.Exec("CREATE TABLE IF NOT EXISTS users(name TEXT PRIMARY KEY, pwd TEXT, admin INTEGER);" +
				"CREATE TABLE IF NOT EXISTS dbs(name TEXT PRIMARY KEY, path TEXT);" +
				"CREATE TABLE IF NOT EXISTS projects(name TEXT PRIMARY KEY, path TEXT);" +
				"CREATE TABLE IF NOT EXISTS vars(name TEXT PRIMARY KEY, value TEXT)");
			return s;
		}

		public static void Attach(ConnectionData inConnection)
		{
			lock (sConnections) { inConnection.ID = sNextID++; sConnections.Add(inConnection); }
		}

		public static void Detach(ConnectionData inConnection) { lock (sConnections) sConnections.Remove(inConnection); }

		SqlDb S => Connection.Store;

		void RequireAdmin()
		{
			if (!Connection.IsAdmin) throw VStatus.Fail(VStatus.kAccessDenied, "User " + Connection.User + " is not an administrator");
		}

		public string Version => "fbl stand-in on SQLite " + SQLitePCL.raw.sqlite3_libversion().utf8_to_string();
		public ushort DatabaseCount => (ushort)(long)S.Scalar("SELECT COUNT(*) FROM dbs");
		public uint ConnectionCount { get { lock (sConnections) return (uint)sConnections.Count; } }
		public uint UserCount => (uint)(long)S.Scalar("SELECT COUNT(*) FROM users");

		object[] User(uint inIndex)
		{
			var rows = S.Query("SELECT name, admin FROM users ORDER BY rowid");
			return inIndex >= 1 && inIndex <= rows.Count ? rows[(int)inIndex - 1] : throw VStatus.Fail(VStatus.kNotFound, "No user " + inIndex);
		}

		public string UserName(uint inIndex) => (string)User(inIndex)[0];
		public bool UserIsAdmin(uint inIndex) => (long)User(inIndex)[1] != 0;
		public string GetVariable(string inName) => (string)S.Scalar("SELECT value FROM vars WHERE name=?", inName);
		public void SetVariable(string inName, string inValue) { RequireAdmin(); S.Exec("INSERT OR REPLACE INTO vars(name, value) VALUES(?, ?)", inName, inValue); }

		public DatabaseInfoData DatabaseInfo(uint inIndex)
		{
			var rows = S.Query("SELECT name, path FROM dbs ORDER BY rowid");
			if (inIndex < 1 || inIndex > rows.Count) throw VStatus.Fail(VStatus.kNotFound, "No database " + inIndex);
			return new DatabaseInfoData((string)rows[(int)inIndex - 1][0], (string)rows[(int)inIndex - 1][1]);
		}

		public void Register(string inTable, string inName, string inPath)
		{
			RequireAdmin();
			string path = inPath == null ? System.IO.Path.Combine(Root, inName) : System.IO.Path.Combine(inPath, inName);
			S.Exec("INSERT OR REPLACE INTO " + inTable + "(name, path) VALUES(?, ?)", inName, path);
		}

		public bool Unregister(string inTable, string inName) { RequireAdmin(); return S.Exec("DELETE FROM " + inTable + " WHERE name=?", inName) > 0; }

		public void AddUser(string inName, string inPassword, bool inAdmin)
		{
			RequireAdmin();
			if (S.Scalar("SELECT 1 FROM users WHERE name=?", inName) != null)
				throw VStatus.Fail(VStatus.kAlreadyExists, "User " + inName + " already exists");
			S.Exec("INSERT INTO users(name, pwd, admin) VALUES(?, ?, ?)", inName, inPassword, inAdmin ? 1L : 0L);
		}

		public void RemoveUser(string inName)
		{
			RequireAdmin();
			if (S.Exec("DELETE FROM users WHERE name=?", inName) == 0) throw VStatus.Fail(VStatus.kNotFound, "No user " + inName);
		}

		public void ChangePassword(string inName, string inPassword)
		{
			if (!Connection.IsAdmin && inName != Connection.User) RequireAdmin();
			if (S.Exec("UPDATE users SET pwd=? WHERE name=?", inPassword, inName) == 0) throw VStatus.Fail(VStatus.kNotFound, "No user " + inName);
		}

		public void CancelConnection(uint inID)
		{
			RequireAdmin();
			ConnectionData c;
			lock (sConnections) c = sConnections.FirstOrDefault(x => x.ID == inID);
			if (c == null) throw VStatus.Fail(VStatus.kNotFound, "No connection " + inID);
			c.Close();
		}

		/// <summary>Restart and Shutdown both end every connection; Shutdown also refuses new ones until the flag file goes.</summary>
		public void CloseAll(bool inShutdown)
		{
			RequireAdmin();
			List<ConnectionData> all;
			lock (sConnections) all = sConnections.ToList();
			foreach (var c in all) c.Close();
			if (inShutdown) File.WriteAllText(System.IO.Path.Combine(Root, "shutdown"), DateTime.Now.ToString("O"));
		}
	}

	internal sealed unsafe class ConnectionData
	{
		public readonly I_Connection* Ptr;
		public object Wrapper;
		public readonly string Host, User;
		readonly string mPassword;
		public readonly ushort Port, Timeout;
		public readonly string Options;
		public uint ID;
		public bool UseSSL, IsAdmin;
		public int CursorCount;
		public SqlDb Store;

		public ConnectionData(string inHost, string inUser, string inPassword, ushort inPort, ushort inTimeout, string inOptions)
		{
			Host = inHost; User = inUser; mPassword = inPassword; Port = inPort; Timeout = inTimeout; Options = inOptions;
			Ptr = Handles.New<I_Connection>(this);
		}

		public bool IsConnected => Store != null;

		static bool IsThisMachine(string inHost)
		{
			if (string.Equals(inHost, "localhost", StringComparison.OrdinalIgnoreCase) || string.Equals(inHost, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase))
				return true;
			return IPAddress.TryParse(inHost, out IPAddress a) && IPAddress.IsLoopback(a);
		}

		public void Open()
		{
			if (IsConnected) return;
			// This stub fails for any host not on this machine, whereas a real fbl server is
			// reached over the network at Host and Port.
			if (!IsThisMachine(Host))
				throw VStatus.Fail(VStatus.kConnectionFailed, "No server reachable at " + Host + ":" + Port + " (the stand-in server runs on this machine only)");
			if (File.Exists(System.IO.Path.Combine(ServerData.Root, "shutdown")))
				throw VStatus.Fail(VStatus.kConnectionFailed, "The server at " + Host + " is shut down");
			SqlDb s = ServerData.OpenStore();
			bool noUsers = (long)s.Scalar("SELECT COUNT(*) FROM users") == 0;
			object[] u = s.Query("SELECT pwd, admin FROM users WHERE name=?", User).FirstOrDefault();
			if (!noUsers && (u == null || (string)u[0] != mPassword))
			{
				s.Dispose();
				throw VStatus.Fail(VStatus.kAccessDenied, "Wrong user name or password for " + User);
			}
			IsAdmin = noUsers || (long)u[1] != 0;
			Store = s;
			ServerData.Attach(this);
		}

		public void Close()
		{
			if (!IsConnected) return;
			Store.Dispose();
			Store = null;
			ServerData.Detach(this);
		}

		public SqlDb RequireOpen() => Store ?? throw VStatus.Fail(VStatus.kNotOpen, "The connection is not open");
	}

	internal sealed unsafe class ClientInfoData
	{
		public readonly vsql.I_ClientInfo* Ptr;
		public ConnectionData Connection;
		public ClientInfoData(ConnectionData inConnection) { Connection = inConnection; Ptr = Handles.New<vsql.I_ClientInfo>(this); }
	}

	internal sealed unsafe class DatabaseInfoData
	{
		public readonly vsql.I_DatabaseInfo* Ptr;
		public readonly string Name, Path;
		public DatabaseInfoData(string inName, string inPath) { Name = inName; Path = inPath; Ptr = Handles.New<vsql.I_DatabaseInfo>(this); }
	}

	internal sealed unsafe class ProjectData
	{
		public readonly vsql.I_VProject* Ptr;
		public readonly string Path;
		public List<object[]> Reports;

		public ProjectData(string inPath) { Path = inPath; Ptr = Handles.New<vsql.I_VProject>(this); }

		/// <summary>Reads the project's reports table (name, title, rows_per_page).</summary>
		public void Open()
		{
			if (!File.Exists(Path)) throw VStatus.Fail(VStatus.kNotFound, "No project at " + Path);
			using (var s = new SqlDb(Path, false))
				Reports = s.Query("SELECT name, title, rows_per_page FROM reports ORDER BY rowid");
		}

		public List<object[]> Require() => Reports ?? throw VStatus.Fail(VStatus.kNotOpen, "The project is not open");

		public object[] Report(string inName) =>
			Require().FirstOrDefault(r => string.Equals((string)r[0], inName, StringComparison.OrdinalIgnoreCase))
			?? throw VStatus.Fail(VStatus.kNotFound, "No report " + inName + " in " + Path);

		public object[] Report(uint inIndex) =>
			inIndex >= 1 && inIndex <= Require().Count ? Reports[(int)inIndex - 1] : throw VStatus.Fail(VStatus.kNotFound, "No report " + inIndex);

		public ReportData Make(object[] inReport, DbData inDb, string inDataSource, string inQuery, object[] inBinds)
		{
			CursorData c;
			if (inDb != null) c = new CursorData(inDb, inDb.Db, inQuery, inBinds, true);
			else
				using (var s = new SqlDb(inDataSource, false)) c = new CursorData(null, s, inQuery, inBinds, true);
			return new ReportData((string)inReport[1] ?? (string)inReport[0], (int)Math.Max(1L, inReport[2] as long? ?? 40), c);
		}
	}

	internal sealed unsafe class ReportData
	{
		public readonly vsql.I_VReport* Ptr;
		readonly string mTitle;
		readonly int mRowsPerPage;
		readonly CursorData mRows;

		public ReportData(string inTitle, int inRowsPerPage, CursorData inRows)
		{
			mTitle = inTitle; mRowsPerPage = inRowsPerPage; mRows = inRows;
			Ptr = Handles.New<vsql.I_VReport>(this);
		}

		public uint PageCount => (uint)Math.Max(1, (mRows.Rows.Count + mRowsPerPage - 1) / mRowsPerPage);

		/// <summary>Cells of pages inStart..inEnd (1-based; 0 for the end means the last page).</summary>
		List<string[]> Lines(uint inStart, uint inEnd)
		{
			uint first = Math.Max(1, inStart), last = inEnd == 0 ? PageCount : Math.Min(inEnd, PageCount);
			if (first > last) throw VStatus.Fail(VStatus.kWrongArgument, "No pages " + inStart + ".." + inEnd);
			var lines = new List<string[]>();
			for (int i = (int)(first - 1) * mRowsPerPage; i < Math.Min(mRows.Rows.Count, (int)last * mRowsPerPage); i++)
			{
				mRows.Load(i);
				lines.Add(mRows.Fields.Select(f => f.GetString()).ToArray());
			}
			return lines;
		}

		public string Print(EVReportPrintType inType, uint inStart, uint inEnd)
		{
			var lines = Lines(inStart, inEnd);
			var sb = new StringBuilder();
			if (inType == EVReportPrintType.kToHTML)
			{
				sb.Append("<html><head><title>").Append(WebUtility.HtmlEncode(mTitle)).Append("</title></head><body><h1>")
				  .Append(WebUtility.HtmlEncode(mTitle)).Append("</h1><table><tr>");
				foreach (var f in mRows.Fields) sb.Append("<th>").Append(WebUtility.HtmlEncode(f.Name)).Append("</th>");
				sb.Append("</tr>");
				foreach (var l in lines) sb.Append("<tr>").Append(string.Concat(l.Select(c => "<td>" + WebUtility.HtmlEncode(c) + "</td>"))).Append("</tr>");
				return sb.Append("</table></body></html>").ToString();
			}
			if (inType == EVReportPrintType.kToUnknown)
			{
				sb.AppendLine(mTitle).AppendLine(string.Join("\t", mRows.Fields.Select(f => f.Name)));
				foreach (var l in lines) sb.AppendLine(string.Join("\t", l));
				return sb.ToString();
			}
			throw VStatus.Fail(VStatus.kNotSupported, "The stand-in prints reports as HTML, text or pictures, not " + inType);
		}

		public Bitmap Page(uint inPage)
		{
			var lines = Lines(inPage, inPage);
			var bmp = new Bitmap(595, 842);
			using (var g = Graphics.FromImage(bmp))
			using (var font = new Font(FontFamily.GenericSansSerif, 9f))
			using (var bold = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold))
			{
				g.Clear(Color.White);
				g.DrawString(mTitle, bold, Brushes.Black, 30, 20);
				float y = 50;
				foreach (var l in new[] { mRows.Fields.Select(f => f.Name).ToArray() }.Concat(lines))
				{
					for (int i = 0; i < l.Length; i++) g.DrawString(l[i], font, Brushes.Black, 30 + i * 540f / Math.Max(1, l.Length), y);
					y += 16;
				}
			}
			return bmp;
		}

		public void PrintToDisk(string inPath, EVReportPrintType inType, uint inStart, uint inEnd)
		{
			if (inType == EVReportPrintType.kToPicture_PNG || inType == EVReportPrintType.kToPicture_JPG || inType == EVReportPrintType.kToPicture_GIF)
			{
				var fmt = inType == EVReportPrintType.kToPicture_PNG ? System.Drawing.Imaging.ImageFormat.Png
					: inType == EVReportPrintType.kToPicture_JPG ? System.Drawing.Imaging.ImageFormat.Jpeg : System.Drawing.Imaging.ImageFormat.Gif;
				using (Bitmap b = Page(Math.Max(1, inStart))) b.Save(inPath, fmt);
				return;
			}
			File.WriteAllText(inPath, Print(inType, inStart, inEnd));
		}
	}
}
