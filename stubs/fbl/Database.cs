// Stand-in for the native fbl engine's I_Database / vsql::I_SqlDatabase: a database is a SQLite file (or an
// in-memory SQLite database for RAM storage); its structure is kept in _v4_* tables beside the user tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using V4NET;
using FBL;

namespace fbl
{
	internal sealed unsafe class DbData
	{
		public readonly I_Database* Ptr;
		public readonly vsql.I_SqlDatabase* SqlPtr;
		public object Wrapper;
		public SqlDb Sql;
		public string Path;
		public readonly bool Ram;
		public readonly List<TableData> Tables = new List<TableData>();
		public readonly List<LinkData> Links = new List<LinkData>();
		public readonly List<IndexStyleData> Styles = new List<IndexStyleData>();
		public EVDbMode Mode = EVDbMode.kDscDatBlbInd;
		public uint SegmentSize = 32768;
		public uint LastInserted;
		public EVDateFormat DateFormat = EVDateFormat.kYMD;
		public string DateSep = "-", TimeSep = ":";
		public uint CenturyBound = 20, ResponseTimeout = 60;
		public string LocaleName = "en_US", IOEncoding = "UTF-16", StorageEncoding = "UTF-16";
		public readonly Dictionary<int, int> Variables = new Dictionary<int, int>();
		public readonly Dictionary<EVColAttribute, EVColAttributeValue> Collation = new Dictionary<EVColAttribute, EVColAttributeValue>();
		public ConnectionData Connection;
		string mKey;

		public DbData(EVStorageType inStorage)
		{
			Ram = inStorage == EVStorageType.kRAM;
			Ptr = Handles.New<I_Database>(this);
			SqlPtr = (vsql.I_SqlDatabase*)Ptr;
		}

		public bool IsOpen => Sql != null;
		public SqlDb Db => Sql ?? throw VStatus.Fail(VStatus.kNotOpen, "The database is not open");
		public string Name => Path == null ? null : System.IO.Path.GetFileNameWithoutExtension(Path);

		//--- create / open / close -------------------------------------------------
		public void Create(string inPath, EVDbMode inMode, uint inSegmentSize)
		{
			if (!Ram && File.Exists(inPath))
				throw VStatus.Fail(VStatus.kAlreadyExists, "A database already exists at " + inPath);
			Sql = new SqlDb(Ram ? ":memory:" : inPath, true);
			Path = inPath;
			CreateMeta();
			Mode = inMode;
			SegmentSize = inSegmentSize;
			SetProp("mode", ((int)inMode).ToString());
			SetProp("segment", inSegmentSize.ToString());
		}

		public void Open(string inPath)
		{
			if (!File.Exists(inPath))
				throw VStatus.Fail(VStatus.kNotFound, "No database at " + inPath);
			Sql = new SqlDb(inPath, false);
			Path = inPath;
			CreateMeta();
			try { Check(mKey, EVDataKind.kRecordsOnly); Check(mKey, EVDataKind.kStructureOnly); }
			catch { Close(); throw; }
			if (GetProp("mode") != null) Mode = (EVDbMode)int.Parse(GetProp("mode"));
			if (GetProp("segment") != null) SegmentSize = uint.Parse(GetProp("segment"));
			LoadSchema();
		}

		public void Close()
		{
			Sql?.Dispose();
			Sql = null;
			Tables.Clear();
			Links.Clear();
			Styles.Clear();
			mKey = null;
		}

		public void ThrowOut()
		{
			string path = Path;
			Close();
			if (!Ram && path != null && File.Exists(path)) File.Delete(path);
		}

		void CreateMeta()
		{
			Db.Exec("CREATE TABLE IF NOT EXISTS _v4_fields(tbl TEXT, fld TEXT, type INTEGER, param INTEGER, flags INTEGER, method TEXT, prec INTEGER, scale INTEGER, target TEXT, PRIMARY KEY(tbl, fld));" +
				"CREATE TABLE IF NOT EXISTS _v4_links(name TEXT PRIMARY KEY, kind INTEGER, lt TEXT, rt TEXT, ltype INTEGER, rtype INTEGER, ondel INTEGER, onupd INTEGER, keyfld TEXT, ptrfld TEXT);" +
				"CREATE TABLE IF NOT EXISTS _v4_props(k TEXT PRIMARY KEY, v TEXT);" +
				"CREATE TABLE IF NOT EXISTS _v4_styles(name TEXT PRIMARY KEY, ignlen INTEGER, ignwords TEXT)");
		}

		public static bool IsUserTable(string inName) =>
			!inName.StartsWith("_v4_") && !inName.StartsWith("_lnk_") && !inName.StartsWith("sqlite_");

		void LoadSchema()
		{
			foreach (var r in Db.Query("SELECT name FROM sqlite_master WHERE type='table' ORDER BY rowid"))
				if (IsUserTable((string)r[0]))
					Tables.Add(new TableData(this, (string)r[0], false).LoadFields());
			foreach (var r in Db.Query("SELECT name, kind, lt, rt, ltype, rtype, ondel, onupd, keyfld, ptrfld FROM _v4_links"))
				LinkData.Load(this, r);
			foreach (var r in Db.Query("SELECT name, ignlen, ignwords FROM _v4_styles"))
				Styles.Add(new IndexStyleData(this, (string)r[0]) { IgnoreLength = (uint)(long)r[1], IgnoreWords = (string)r[2] });
		}

		public string GetProp(string inKey) => (string)Db.Scalar("SELECT v FROM _v4_props WHERE k=?", inKey);
		public void SetProp(string inKey, string inValue)
		{
			if (inValue == null) Db.Exec("DELETE FROM _v4_props WHERE k=?", inKey);
			else Db.Exec("INSERT OR REPLACE INTO _v4_props(k, v) VALUES(?, ?)", inKey, inValue);
		}

		public uint SchemaVersion
		{
			get => uint.Parse(GetProp("schema") ?? "0");
			set => SetProp("schema", value.ToString());
		}

		//--- tables ------------------------------------------------------------------
		public TableData Table(string inName) =>
			Tables.FirstOrDefault(t => string.Equals(t.Name, inName, StringComparison.OrdinalIgnoreCase));

		public TableData Table(uint inIndex) =>
			inIndex >= 1 && inIndex <= Tables.Count ? Tables[(int)inIndex - 1] : throw VStatus.Fail(VStatus.kNotFound, "No table " + inIndex);

		public TableData CreateTable(string inName, EVTableKind inKind, EVStorageType inStorage)
		{
			if (Table(inName) != null)
				throw VStatus.Fail(VStatus.kAlreadyExists, "Table " + inName + " already exists");
			bool temp = inKind == EVTableKind.kTblTemporary || inStorage == EVStorageType.kRAM;
			Db.Exec("CREATE " + (temp ? "TEMP " : "") + "TABLE " + SqlDb.Q(inName) + "(RecID INTEGER PRIMARY KEY)");
			var t = new TableData(this, inName, temp);
			Tables.Add(t);
			return t;
		}

		public void DropTable(TableData inTable)
		{
			foreach (var l in Links.Where(l => l.Left == inTable || l.Right == inTable).ToList())
				DropLink(l);
			Db.Exec("DROP TABLE " + SqlDb.Q(inTable.Name));
			Db.Exec("DELETE FROM _v4_fields WHERE tbl=?", inTable.Name);
			Tables.Remove(inTable);
		}

		/// <summary>Finds a table by name again after SQL changed the schema.</summary>
		public void Refresh()
		{
			var names = new HashSet<string>(Db.Query("SELECT name FROM sqlite_master WHERE type='table' UNION SELECT name FROM sqlite_temp_master WHERE type='table'")
				.Select(r => (string)r[0]).Where(IsUserTable), StringComparer.OrdinalIgnoreCase);
			Tables.RemoveAll(t => !names.Contains(t.Name));
			foreach (var n in names)
				if (Table(n) == null) Tables.Add(new TableData(this, n, false).LoadFields());
			foreach (var t in Tables) t.LoadFields();
		}

		//--- links -------------------------------------------------------------------
		public LinkData Link(string inName) =>
			Links.FirstOrDefault(l => string.Equals(l.Name, inName, StringComparison.OrdinalIgnoreCase));

		public LinkData Link(uint inIndex) =>
			inIndex >= 1 && inIndex <= Links.Count ? Links[(int)inIndex - 1] : throw VStatus.Fail(VStatus.kNotFound, "No link " + inIndex);

		public LinkData AddLink(LinkData inLink)
		{
			if (Link(inLink.Name) != null)
				throw VStatus.Fail(VStatus.kAlreadyExists, "Link " + inLink.Name + " already exists");
			inLink.Create();
			Links.Add(inLink);
			return inLink;
		}

		public void DropLink(LinkData inLink)
		{
			inLink.Drop();
			Links.Remove(inLink);
		}

		//--- index styles ------------------------------------------------------------
		public IndexStyleData CreateIndexStyle(string inName)
		{
			if (IndexStyle(inName) != null)
				throw VStatus.Fail(VStatus.kAlreadyExists, "Index style " + inName + " already exists");
			var s = new IndexStyleData(this, inName);
			Styles.Add(s);
			s.Save();
			return s;
		}

		public IndexStyleData IndexStyle(string inName) =>
			Styles.FirstOrDefault(s => string.Equals(s.Name, inName, StringComparison.OrdinalIgnoreCase));

		public void DropIndexStyle(IndexStyleData inStyle)
		{
			Db.Exec("DELETE FROM _v4_styles WHERE name=?", inStyle.Name);
			Styles.Remove(inStyle);
		}

		//--- copies, dumps, checks ---------------------------------------------------
		public void CloneTo(string inPath, bool inLoadRecords)
		{
			if (File.Exists(inPath)) File.Delete(inPath);
			Db.Exec("VACUUM INTO ?", inPath);
			if (!inLoadRecords)
			{
				using (var copy = new SqlDb(inPath, false))
				{
					foreach (var r in copy.Query("SELECT name FROM sqlite_master WHERE type='table'"))
						if (IsUserTable((string)r[0]) || ((string)r[0]).StartsWith("_lnk_"))
							copy.Exec("DELETE FROM " + SqlDb.Q((string)r[0]));
				}
			}
		}

		public void Dump(string inPath, EVDumpType inType, EVDataKind inData, bool inFormat, string inEncoding, IEnumerable<TableData> inTables)
		{
			bool structure = inData != EVDataKind.kRecordsOnly, records = inData != EVDataKind.kStructureOnly;
			Encoding enc = inEncoding == null ? new UTF8Encoding(false) : Encoding.GetEncoding(inEncoding);
			if (inType == EVDumpType.kSQL)
			{
				var sb = new StringBuilder();
				foreach (var t in inTables)
				{
					if (structure)
					{
						sb.Append((string)Db.Scalar("SELECT sql FROM sqlite_master WHERE name=?", t.Name)).Append(";\n");
						foreach (var m in Db.Query("SELECT * FROM _v4_fields WHERE tbl=?", t.Name))
							sb.Append("INSERT OR REPLACE INTO _v4_fields VALUES(").Append(string.Join(", ", m.Select(SqlLiteral))).Append(");\n");
					}
					string cols = string.Join(", ", new[] { "RecID" }.Concat(t.Fields.Where(f => !f.IsMethod).Select(f => SqlDb.Q(f.Name))));
					if (records)
						foreach (var row in Db.Query("SELECT " + cols + " FROM " + SqlDb.Q(t.Name)))
							sb.Append("INSERT INTO ").Append(SqlDb.Q(t.Name)).Append("(").Append(cols).Append(") VALUES(")
							  .Append(string.Join(", ", row.Select(SqlLiteral))).Append(");\n");
				}
				File.WriteAllText(inPath, sb.ToString(), enc);
			}
			else
			{
				var root = new XElement("database", new XAttribute("name", Name ?? ""));
				foreach (var t in inTables)
				{
					var xt = new XElement("table", new XAttribute("name", t.Name));
					if (structure)
						foreach (var f in t.Fields)
							xt.Add(new XElement("field", new XAttribute("name", f.Name), new XAttribute("type", (int)f.Type),
								new XAttribute("param", f.Param), new XAttribute("flags", (int)f.Flags), f.Method == null ? null : new XAttribute("method", f.Method)));
					if (records)
						foreach (uint id in t.AllIds())
						{
							t.Load(id);
							var xr = new XElement("record");
							foreach (var f in t.Fields.Where(f => !f.IsMethod))
								xr.Add(new XElement("value", new XAttribute("field", f.Name), f.IsNullNow ? null : new XAttribute("v", f.GetString())));
							xt.Add(xr);
						}
					root.Add(xt);
				}
				using (var w = new StreamWriter(inPath, false, enc))
					new XDocument(root).Save(w, inFormat ? SaveOptions.None : SaveOptions.DisableFormatting);
			}
		}

		static string SqlLiteral(object inValue)
		{
			switch (inValue)
			{
				case null: return "NULL";
				case string s: return "'" + s.Replace("'", "''") + "'";
				case byte[] b: return "X'" + BitConverter.ToString(b).Replace("-", "") + "'";
				case double d: return d.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
				default: return Convert.ToString(inValue, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		/// <summary>Loads a dump written by Dump into this (open) database.</summary>
		public void LoadDump(string inPath, EVDumpType inType, string inEncoding, TableData inOnly)
		{
			Encoding enc = inEncoding == null ? Encoding.UTF8 : Encoding.GetEncoding(inEncoding);
			if (inType == EVDumpType.kSQL)
			{
				Db.Exec(File.ReadAllText(inPath, enc));
				Refresh();
				return;
			}
			XElement root = XDocument.Load(new StreamReader(inPath, enc)).Root;
			foreach (var xt in root.Elements("table"))
			{
				string name = (string)xt.Attribute("name");
				if (inOnly != null && !string.Equals(inOnly.Name, name, StringComparison.OrdinalIgnoreCase)) continue;
				TableData t = inOnly ?? Table(name) ?? CreateTable(name, EVTableKind.kTblPermanent, EVStorageType.kDefault);
				foreach (var xf in xt.Elements("field"))
					if (t.Field((string)xf.Attribute("name")) == null)
						t.AddField((string)xf.Attribute("name"), (EVFieldType)(int)xf.Attribute("type"), (int)xf.Attribute("param"),
							(EVFlag)(int)xf.Attribute("flags"), (string)xf.Attribute("method"), 0, 0, null);
				foreach (var xr in xt.Elements("record"))
				{
					t.SetBlank();
					foreach (var xv in xr.Elements("value"))
					{
						FieldData f = t.Field((string)xv.Attribute("field"));
						if (f == null) continue;
						if (xv.Attribute("v") == null) f.SetValue(null); else f.SetString((string)xv.Attribute("v"));
					}
					t.AddRecord();
				}
			}
		}

		public int Diagnose(EVVerboseLevel inLevel, string inPath)
		{
			var lines = Db.Query("PRAGMA integrity_check").Select(r => Convert.ToString(r[0])).ToList();
			int errors = lines.Count == 1 && lines[0] == "ok" ? 0 : lines.Count;
			if (inPath != null)
			{
				var sb = new StringBuilder();
				sb.AppendLine("Database " + Path + ": " + (errors == 0 ? "ok" : errors + " problem(s)"));
				if (inLevel >= EVVerboseLevel.kNormal)
					foreach (var t in Tables) sb.AppendLine("  table " + t.Name + ": " + t.RecordCount + " record(s), " + t.Fields.Count + " field(s)");
				if (inLevel >= EVVerboseLevel.kHigh || errors > 0)
					foreach (var l in lines) sb.AppendLine("  " + l);
				File.WriteAllText(inPath, sb.ToString());
			}
			return errors;
		}

		//--- encryption key ----------------------------------------------------------
		// SQLite's e_sqlite3 build has no cipher: the key is kept as a hash, given before Open and checked there; the pages stay plain.
		static string Hash(string inKey)
		{
			using (var sha = SHA256.Create())
				return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(inKey ?? "")));
		}

		string KeyProp(EVDataKind inKind) => inKind == EVDataKind.kStructureOnly ? "skey" : "key";
		public bool IsEncrypted => GetProp("key") != null;
		public bool IsStructureEncrypted => GetProp("skey") != null;
		public bool RequiresKey => (IsEncrypted || IsStructureEncrypted) && mKey == null;

		void Check(string inKey, EVDataKind inKind)
		{
			string stored = GetProp(KeyProp(inKind));
			if (stored != null && stored != Hash(inKey))
				throw VStatus.Fail(VStatus.kWrongKey, "Wrong encryption key");
		}

		public void UseKey(string inKey, EVDataKind inKind) { if (IsOpen) Check(inKey, inKind); mKey = inKey; }

		public void Encrypt(string inKey, EVDataKind inKind)
		{
			if (GetProp(KeyProp(inKind)) != null)
				throw VStatus.Fail(VStatus.kAlreadyExists, "The database is already encrypted");
			SetProp(KeyProp(inKind), Hash(inKey));
			if (inKind == EVDataKind.kStructureAndRecords) SetProp("skey", Hash(inKey));
			mKey = inKey;
		}

		public void Decrypt(string inKey, EVDataKind inKind)
		{
			Check(inKey, inKind);
			SetProp(KeyProp(inKind), null);
			if (inKind == EVDataKind.kStructureAndRecords) SetProp("skey", null);
			mKey = null;
		}

		public void ChangeKey(string inOld, string inNew, EVDataKind inKind)
		{
			Check(inOld, inKind);
			SetProp(KeyProp(inKind), Hash(inNew));
			if (inKind == EVDataKind.kStructureAndRecords && IsStructureEncrypted) SetProp("skey", Hash(inNew));
			mKey = inNew;
		}
	}

	internal sealed unsafe class IndexStyleData
	{
		public readonly I_IndexStyle* Ptr;
		public object Wrapper;
		readonly DbData mDb;
		public string Name;
		public uint IgnoreLength;
		public string IgnoreWords = "";

		public IndexStyleData(DbData inDb, string inName) { mDb = inDb; Name = inName; Ptr = Handles.New<I_IndexStyle>(this); }

		public void Save() => mDb.Db.Exec("INSERT OR REPLACE INTO _v4_styles(name, ignlen, ignwords) VALUES(?, ?, ?)", Name, (long)IgnoreLength, IgnoreWords);

		public void Rename(string inName)
		{
			mDb.Db.Exec("UPDATE _v4_styles SET name=? WHERE name=?", inName, Name);
			Name = inName;
		}
	}
}
