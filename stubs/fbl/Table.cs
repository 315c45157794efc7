// Stand-in for the native fbl engine's I_Table and I_Field: a table is a SQLite table with a RecID primary key,
// a field is one of its columns; the current record is held in each field's Value buffer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using V4NET;
using FBL;

namespace fbl
{
	internal sealed unsafe class TableData
	{
		public readonly I_Table* Ptr;
		public object Wrapper;
		public readonly DbData Db;
		public string Name;
		public readonly bool Temporary;
		public readonly List<FieldData> Fields = new List<FieldData>();
		public uint RecID;
		public uint MaxRecordCount = uint.MaxValue;
		public bool IndexChanges = true;
		public string LocaleName, StorageEncoding;
		public readonly Dictionary<EVColAttribute, EVColAttributeValue> Collation = new Dictionary<EVColAttribute, EVColAttributeValue>();

		public TableData(DbData inDb, string inName, bool inTemporary)
		{
			Db = inDb; Name = inName; Temporary = inTemporary;
			Ptr = Handles.New<I_Table>(this);
		}

		SqlDb S => Db.Db;
		string QN => SqlDb.Q(Name);
		public int ID => Db.Tables.IndexOf(this) + 1;
		public IEnumerable<LinkData> Links => Db.Links.Where(l => l.Left == this || l.Right == this);

		public TableData LoadFields()
		{
			var meta = S.Query("SELECT fld, type, param, flags, method, prec, scale, target FROM _v4_fields WHERE tbl=?", Name)
				.ToDictionary(r => (string)r[0], StringComparer.OrdinalIgnoreCase);
			foreach (var c in S.Query("PRAGMA table_xinfo(" + QN + ")"))
			{
				string col = (string)c[1];
				if (string.Equals(col, "RecID", StringComparison.OrdinalIgnoreCase) || Field(col) != null) continue;
				FieldData f;
				if (meta.TryGetValue(col, out object[] m))
					f = new FieldData(this, col, (EVFieldType)(long)m[1], (int)(long)m[2], (EVFlag)(long)m[3], (string)m[4])
					{ Precision = (short)(long)m[5], Scale = (short)(long)m[6], TargetName = (string)m[7] };
				else
					f = new FieldData(this, col, FieldData.TypeOfDecl((string)c[2]), 0, (long)c[3] == 0 ? EVFlag.fNullable : EVFlag.fNone, null);
				Fields.Add(f);
			}
			return this;
		}

		public FieldData Field(string inName) =>
			Fields.FirstOrDefault(f => string.Equals(f.Name, inName, StringComparison.OrdinalIgnoreCase));

		public FieldData Field(uint inIndex) =>
			inIndex >= 1 && inIndex <= Fields.Count ? Fields[(int)inIndex - 1] : throw VStatus.Fail(VStatus.kNotFound, "No field " + inIndex + " in " + Name);

		public FieldData AddField(string inName, EVFieldType inType, int inParam, EVFlag inFlags, string inMethod,
			short inPrecision, short inScale, TableData inTarget)
		{
			if (Field(inName) != null)
				throw VStatus.Fail(VStatus.kAlreadyExists, "Field " + inName + " already exists in " + Name);
			inFlags = string.IsNullOrEmpty(inMethod) ? inFlags & ~EVFlag.fMethod : inFlags | EVFlag.fMethod;
			var f = new FieldData(this, inName, inType, inParam, inFlags, inMethod)
			{ Precision = inPrecision, Scale = inScale, TargetName = inTarget?.Name };
			S.Exec("ALTER TABLE " + QN + " ADD COLUMN " + SqlDb.Q(inName) + " " + f.SqlType +
				(f.IsMethod ? " GENERATED ALWAYS AS (" + inMethod + ") VIRTUAL" : ""));
			Fields.Add(f);
			f.SaveMeta();
			if ((inFlags & (EVFlag.fIndexed | EVFlag.fUnique)) != 0) f.UpdateIndex();
			f.Value = f.BlankValue();
			return f;
		}

		public void DropField(FieldData inField)
		{
			foreach (var l in Db.Links.Where(l => l.PtrField == inField || l.KeyField == inField).ToList())
				Db.DropLink(l);
			S.Exec("DROP INDEX IF EXISTS " + SqlDb.Q(inField.IndexName));
			S.Exec("ALTER TABLE " + QN + " DROP COLUMN " + SqlDb.Q(inField.Name));
			S.Exec("DELETE FROM _v4_fields WHERE tbl=? AND fld=?", Name, inField.Name);
			Fields.Remove(inField);
		}

		/// <summary>Retypes a field: its values are carried over through the new type's conversion.</summary>
		public FieldData ChangeType(FieldData inField, EVFieldType inType, int inParam)
		{
			var values = AllIds().ToDictionary(id => id, id => { Load(id); return inField.IsNullNow ? null : inField.GetString(); });
			string name = inField.Name;
			EVFlag flags = inField.Flags & ~EVFlag.fMethod;
			DropField(inField);
			FieldData f = AddField(name, inType, inParam, flags | EVFlag.fNullable, null, 0, 0, null);
			foreach (var kv in values)
			{
				f.SetString(kv.Value);
				S.Exec("UPDATE " + QN + " SET " + SqlDb.Q(name) + "=? WHERE RecID=?", f.ToStore(), (long)kv.Key);
			}
			f.Flags = flags;
			f.SaveMeta();
			return f;
		}

		public void Rename(string inName)
		{
			S.Exec("ALTER TABLE " + QN + " RENAME TO " + SqlDb.Q(inName));
			S.Exec("UPDATE _v4_fields SET tbl=? WHERE tbl=?", inName, Name);
			S.Exec("UPDATE _v4_fields SET target=? WHERE target=?", inName, Name);
			S.Exec("UPDATE _v4_links SET lt=? WHERE lt=?", inName, Name);
			S.Exec("UPDATE _v4_links SET rt=? WHERE rt=?", inName, Name);
			Name = inName;
		}

		//--- records -------------------------------------------------------------------
		public uint RecordCount => (uint)(long)S.Scalar("SELECT COUNT(*) FROM " + QN);
		public uint MaxRecID => (uint)(long)(S.Scalar("SELECT MAX(RecID) FROM " + QN) ?? 0L);
		public bool RecordExists(uint inRecID) => S.Scalar("SELECT 1 FROM " + QN + " WHERE RecID=?", (long)inRecID) != null;
		public List<uint> AllIds() => S.Query("SELECT RecID FROM " + QN + " ORDER BY RecID").Select(r => (uint)(long)r[0]).ToList();

		string ColList => string.Join(", ", Fields.Select(f => SqlDb.Q(f.Name)));
		IEnumerable<FieldData> Stored => Fields.Where(f => !f.IsMethod);

		public bool Load(uint inRecID)
		{
			if (Fields.Count == 0)
			{
				if (!RecordExists(inRecID)) return false;
				RecID = inRecID;
				return true;
			}
			var rows = S.Query("SELECT " + ColList + " FROM " + QN + " WHERE RecID=?", (long)inRecID);
			if (rows.Count == 0) return false;
			for (int i = 0; i < Fields.Count; i++)
			{
				Fields[i].Value = Fields[i].FromStore(rows[0][i]);
				Fields[i].Changed = false;
			}
			RecID = inRecID;
			return true;
		}

		bool Move(string inAggregate, string inWhere)
		{
			object id = S.Scalar("SELECT " + inAggregate + "(RecID) FROM " + QN + inWhere, (long)RecID);
			return id != null && Load((uint)(long)id);
		}

		public bool First() => Move("MIN", "");
		public bool Last() => Move("MAX", "");
		public bool Next() => Move("MIN", " WHERE RecID > ?");
		public bool Prev() => Move("MAX", " WHERE RecID < ?");

		public void SetBlank()
		{
			foreach (var f in Fields) { f.Value = f.BlankValue(); f.Changed = false; }
		}

		public uint AddRecord()
		{
			if (RecordCount >= MaxRecordCount)
				throw VStatus.Fail(VStatus.kRestricted, "Table " + Name + " is full (" + MaxRecordCount + " records)");
			var cols = Stored.ToList();
			S.Exec("INSERT INTO " + QN + (cols.Count == 0 ? " DEFAULT VALUES" :
				"(" + string.Join(", ", cols.Select(f => SqlDb.Q(f.Name))) + ") VALUES(" + string.Join(", ", cols.Select(f => "?")) + ")"),
				cols.Select(f => f.ToStore()).ToArray());
			uint id = (uint)S.LastRowId;
			Db.LastInserted = id;
			Load(id);
			return id;
		}

		void RequireCurrent()
		{
			if (RecID == 0 || !RecordExists(RecID))
				throw VStatus.Fail(VStatus.kNoCurrentRecord, "Table " + Name + " has no current record");
		}

		public void UpdateRecord()
		{
			RequireCurrent();
			var cols = Stored.ToList();
			if (cols.Count > 0)
				S.Exec("UPDATE " + QN + " SET " + string.Join(", ", cols.Select(f => SqlDb.Q(f.Name) + "=?")) + " WHERE RecID=?",
					cols.Select(f => f.ToStore()).Concat(new object[] { (long)RecID }).ToArray());
			Load(RecID);
		}

		public void DeleteRecord()
		{
			RequireCurrent();
			DeleteIds(new[] { RecID });
			if (!Next() && !Prev()) RecID = 0;
		}

		public void DeleteIds(IEnumerable<uint> inIds)
		{
			foreach (uint id in inIds.ToList())
			{
				foreach (var l in Links.ToList()) l.BeforeDelete(this, id);
				S.Exec("DELETE FROM " + QN + " WHERE RecID=?", (long)id);
			}
		}

		public void DeleteAll(SetData inSet)
		{
			DeleteIds(inSet != null ? inSet.Items : AllIds());
			RecID = 0;
		}

		/// <summary>Writes the fields changed in the buffer into every record of the set (all records without one).</summary>
		public void UpdateAll(SetData inSet)
		{
			var cols = Stored.Where(f => f.Changed).ToList();
			if (cols.Count == 0) return;
			foreach (uint id in inSet != null ? inSet.Items : AllIds())
				S.Exec("UPDATE " + QN + " SET " + string.Join(", ", cols.Select(f => SqlDb.Q(f.Name) + "=?")) + " WHERE RecID=?",
					cols.Select(f => f.ToStore()).Concat(new object[] { (long)id }).ToArray());
		}

		public SetData SelectAll() => new SetData(true, AllIds());

		public SetData Sort(SetData inSet, IList<KeyValuePair<FieldData, bool>> inKeys)
		{
			string order = string.Join(", ", inKeys.Select(k => SqlDb.Q(k.Key.Name) + (k.Value ? " ASC" : " DESC")));
			var ids = S.Query("SELECT RecID FROM " + QN + " ORDER BY " + order + ", RecID").Select(r => (uint)(long)r[0]);
			if (inSet != null) ids = ids.Where(inSet.Include);
			return new SetData(false, ids);
		}
	}

	internal sealed unsafe class FieldData
	{
		public readonly I_Field* Ptr;
		public object Wrapper;
		public readonly TableData Table;
		public readonly CursorData Cursor;
		public string Name;
		public readonly EVFieldType Type;
		public int Param;
		public EVFlag Flags;
		public string Method;
		public short Precision, Scale;
		public string TargetName;
		public object Value, DefaultValue;
		public bool Changed, IndexByWords;
		public IndexStyleData Style;
		public string LocaleName, StorageEncoding;
		public readonly Dictionary<EVColAttribute, EVColAttributeValue> Collation = new Dictionary<EVColAttribute, EVColAttributeValue>();

		public FieldData(TableData inTable, string inName, EVFieldType inType, int inParam, EVFlag inFlags, string inMethod)
		{
			Table = inTable; Name = inName; Type = inType; Param = inParam; Flags = inFlags; Method = inMethod;
			IndexByWords = (inFlags & EVFlag.fIndexByWords) != 0;
			Ptr = Handles.New<I_Field>(this);
		}

		public FieldData(CursorData inCursor, string inName, EVFieldType inType) : this(null, inName, inType, 0, EVFlag.fNullable, null)
		{
			Cursor = inCursor;
		}

		DbData Db => Table?.Db ?? Cursor.Db;
		public bool IsMethod => (Flags & EVFlag.fMethod) != 0;
		public bool Nullable => (Flags & EVFlag.fNullable) != 0;
		public bool IsNullNow => Value == null;
		public string IndexName => "_v4_ix_" + Table?.Name + "_" + Name;
		public int ID => Table != null ? Table.Fields.IndexOf(this) + 1 : Cursor.Fields.IndexOf(this) + 1;
		public TableData Target => TargetName == null ? null : Db.Table(TargetName);

		public static EVFieldType TypeOfDecl(string inDecl)
		{
			string d = (inDecl ?? "").ToUpperInvariant();
			if (d.Contains("INT")) return EVFieldType.kTypeLLong;
			if (d.Contains("CHAR") || d.Contains("TEXT") || d.Contains("CLOB")) return EVFieldType.kTypeString;
			if (d.Contains("BLOB")) return EVFieldType.kTypeBLOB;
			if (d.Contains("REAL") || d.Contains("FLOA") || d.Contains("DOUB")) return EVFieldType.kTypeDouble;
			if (d == "DATE") return EVFieldType.kTypeDate;
			if (d == "TIME") return EVFieldType.kTypeTime;
			if (d.Contains("DATETIME") || d.Contains("TIMESTAMP")) return EVFieldType.kTypeDateTime;
			if (d.Contains("BOOL")) return EVFieldType.kTypeBoolean;
			return d.Length == 0 ? EVFieldType.kTypeString : EVFieldType.kTypeDouble;
		}

		public string SqlType
		{
			get
			{
				switch (Type)
				{
					case EVFieldType.kTypeFloat: case EVFieldType.kTypeDouble: case EVFieldType.kTypeLDouble: case EVFieldType.kTypeDecimal: return "REAL";
					case EVFieldType.kTypeDate: return "DATE";
					case EVFieldType.kTypeTime: return "TIME";
					case EVFieldType.kTypeDateTime: case EVFieldType.kTypeTimeStamp: return "DATETIME";
					case EVFieldType.kTypeString: case EVFieldType.kTypeVarChar: case EVFieldType.kTypeText: return "TEXT";
					case EVFieldType.kTypeFixedBinary: case EVFieldType.kTypeVarBinary: case EVFieldType.kTypeBLOB:
					case EVFieldType.kTypePicture: case EVFieldType.kTypeSound: case EVFieldType.kTypeMovie: return "BLOB";
					default: return "INTEGER";
				}
			}
		}

		public Type ClrType
		{
			get
			{
				switch (Type)
				{
					case EVFieldType.kTypeBoolean: return typeof(bool);
					case EVFieldType.kTypeByte: return typeof(byte);
					case EVFieldType.kTypeShort: return typeof(short);
					case EVFieldType.kTypeUShort: return typeof(ushort);
					case EVFieldType.kTypeMedium: case EVFieldType.kTypeLong: case EVFieldType.kTypeEnum: return typeof(int);
					case EVFieldType.kTypeUMedium: case EVFieldType.kTypeULong: case EVFieldType.kTypeObjectPtr:
					case EVFieldType.kTypeRecID: case EVFieldType.kTypeOID: return typeof(uint);
					case EVFieldType.kTypeLLong: return typeof(long);
					case EVFieldType.kTypeULLong: return typeof(ulong);
					case EVFieldType.kTypeFloat: return typeof(float);
					case EVFieldType.kTypeDouble: case EVFieldType.kTypeLDouble: case EVFieldType.kTypeDecimal: return typeof(double);
					case EVFieldType.kTypeDate: case EVFieldType.kTypeTime: case EVFieldType.kTypeDateTime: case EVFieldType.kTypeTimeStamp: return typeof(DateTime);
					case EVFieldType.kTypeString: case EVFieldType.kTypeVarChar: case EVFieldType.kTypeText: return typeof(string);
					default: return typeof(byte[]);
				}
			}
		}

		public object BlankValue()
		{
			if (DefaultValue != null) return Convert(DefaultValue);
			if (Nullable || Type == EVFieldType.kTypeObjectPtr) return null;
			Type t = ClrType;
			if (t == typeof(string)) return "";
			if (t == typeof(byte[])) return new byte[0];
			if (t == typeof(DateTime)) return DateTime.MinValue;
			return System.Convert.ChangeType(0, t, CultureInfo.InvariantCulture);
		}

		/// <summary>Converts a caller's value to this field's type; VException when it can't be.</summary>
		public object Convert(object inValue)
		{
			if (inValue == null || inValue is DBNull) return Nullable || Type == EVFieldType.kTypeObjectPtr ? null : BlankValueNoDefault();
			Type t = ClrType;
			try
			{
				if (t == typeof(byte[]))
				{
					byte[] b = inValue as byte[] ?? Encoding.UTF8.GetBytes(System.Convert.ToString(inValue, CultureInfo.InvariantCulture));
					if (Type == EVFieldType.kTypeFixedBinary && Param > 0) Array.Resize(ref b, Param);
					else if (Type == EVFieldType.kTypeVarBinary && Param > 0 && b.Length > Param) Array.Resize(ref b, Param);
					return b;
				}
				if (t == typeof(string))
				{
					string s = inValue is DateTime dt ? FormatDate(dt) : System.Convert.ToString(inValue, CultureInfo.InvariantCulture);
					return (Type == EVFieldType.kTypeString || Type == EVFieldType.kTypeVarChar) && Param > 0 && s.Length > Param ? s.Substring(0, Param) : s;
				}
				if (inValue is string str) return Parse(str);
				if (t == typeof(DateTime)) return Trim((DateTime)inValue);
				return System.Convert.ChangeType(inValue, t, CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
			{
				throw VStatus.Fail(VStatus.kBadValue, "Value '" + inValue + "' does not fit field " + Name + " (" + Type + ")");
			}
		}

		object BlankValueNoDefault() { object d = DefaultValue; DefaultValue = null; try { return BlankValue(); } finally { DefaultValue = d; } }

		/// <summary>The type's empty value (0, "", no bytes, DateTime.MinValue), even for a nullable field.</summary>
		public object Zero() { EVFlag f = Flags; Flags &= ~EVFlag.fNullable; try { return BlankValueNoDefault(); } finally { Flags = f; } }

		DateTime Trim(DateTime inValue) =>
			Type == EVFieldType.kTypeDate ? inValue.Date : Type == EVFieldType.kTypeTime ? DateTime.MinValue + inValue.TimeOfDay : inValue;

		object Parse(string inStr)
		{
			Type t = ClrType;
			if (t == typeof(bool))
			{
				string s = inStr.Trim().ToLowerInvariant();
				if (s == "true" || s == "1" || s == "yes") return true;
				if (s == "false" || s == "0" || s == "no" || s == "") return false;
				throw new FormatException();
			}
			if (t == typeof(DateTime)) return ParseDate(inStr.Trim());
			return System.Convert.ChangeType(inStr.Trim(), t, CultureInfo.InvariantCulture);
		}

		string DateOrder => Db.DateFormat == EVDateFormat.kDMY ? "dd{0}MM{0}yyyy" : Db.DateFormat == EVDateFormat.kMDY ? "MM{0}dd{0}yyyy" : "yyyy{0}MM{0}dd";
		string DatePattern => string.Format(DateOrder, Db.DateSep);
		string TimePattern => string.Format("HH{0}mm{0}ss", Db.TimeSep);

		public string FormatDate(DateTime inValue)
		{
			string ms = inValue.Millisecond != 0 ? ".fff" : "";
			string p = Type == EVFieldType.kTypeDate ? DatePattern : Type == EVFieldType.kTypeTime ? TimePattern + ms : DatePattern + " " + TimePattern + ms;
			return inValue.ToString(p, CultureInfo.InvariantCulture);
		}

		DateTime ParseDate(string inStr)
		{
			string[] pats = Type == EVFieldType.kTypeDate ? new[] { DatePattern } : Type == EVFieldType.kTypeTime
				? new[] { TimePattern, TimePattern + ".fff", "HH:mm" }
				: new[] { DatePattern + " " + TimePattern, DatePattern + " " + TimePattern + ".fff", DatePattern };
			return Trim(DateTime.ParseExact(inStr, pats, CultureInfo.InvariantCulture, DateTimeStyles.None));
		}

		public void SetValue(object inValue) { Value = Convert(inValue); Changed = true; }

		public string GetString()
		{
			switch (Value)
			{
				case null: return "";
				case DateTime dt: return FormatDate(dt);
				case bool b: return b ? "TRUE" : "FALSE";
				case byte[] bytes: return Type == EVFieldType.kTypeText ? Encoding.UTF8.GetString(bytes) : BitConverter.ToString(bytes).Replace("-", "");
				default: return System.Convert.ToString(Value, CultureInfo.InvariantCulture);
			}
		}

		public void SetString(string inStr)
		{
			if (inStr == null) { SetValue(null); return; }
			if (ClrType == typeof(byte[]) && Type != EVFieldType.kTypeText)
			{
				try { SetValue(Enumerable.Range(0, inStr.Length / 2).Select(i => System.Convert.ToByte(inStr.Substring(i * 2, 2), 16)).ToArray()); }
				catch (FormatException) { throw VStatus.Fail(VStatus.kBadValue, "'" + inStr + "' is not hex for field " + Name); }
				return;
			}
			SetValue(inStr);
		}

		//--- storage -----------------------------------------------------------------
		public object ToStore()
		{
			switch (Value)
			{
				case null: return null;
				case DateTime dt:
					return Type == EVFieldType.kTypeDate ? dt.ToString("yyyy-MM-dd") : Type == EVFieldType.kTypeTime
						? dt.ToString("HH:mm:ss.fff") : dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
				default: return Value;
			}
		}

		public object FromStore(object inStored)
		{
			if (inStored == null) return null;
			Type t = ClrType;
			if (t == typeof(DateTime))
				return Trim(DateTime.ParseExact((string)inStored, new[] { "yyyy-MM-dd", "HH:mm:ss.fff", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss" },
					CultureInfo.InvariantCulture, DateTimeStyles.None));
			if (t == typeof(byte[])) return inStored as byte[] ?? Encoding.UTF8.GetBytes(System.Convert.ToString(inStored, CultureInfo.InvariantCulture));
			if (t == typeof(string)) return inStored as string ?? (inStored is byte[] b ? Encoding.UTF8.GetString(b) : System.Convert.ToString(inStored, CultureInfo.InvariantCulture));
			if (t == typeof(ulong) && inStored is long l) return unchecked((ulong)l);
			if (t == typeof(bool)) return System.Convert.ToInt64(inStored, CultureInfo.InvariantCulture) != 0;
			return System.Convert.ChangeType(inStored, t, CultureInfo.InvariantCulture);
		}

		public void SaveMeta()
		{
			if (Table == null) return;
			Table.Db.Db.Exec("INSERT OR REPLACE INTO _v4_fields(tbl, fld, type, param, flags, method, prec, scale, target) VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?)",
				Table.Name, Name, (long)Type, (long)Param, (long)Flags, Method, (long)Precision, (long)Scale, TargetName);
		}

		public void Rename(string inName)
		{
			SqlDb s = Table.Db.Db;
			s.Exec("DROP INDEX IF EXISTS " + SqlDb.Q(IndexName));
			s.Exec("ALTER TABLE " + SqlDb.Q(Table.Name) + " RENAME COLUMN " + SqlDb.Q(Name) + " TO " + SqlDb.Q(inName));
			s.Exec("UPDATE _v4_fields SET fld=? WHERE tbl=? AND fld=?", inName, Table.Name, Name);
			Name = inName;
			UpdateIndex();
		}

		public void SetFlag(EVFlag inFlag, bool inOn)
		{
			Flags = inOn ? Flags | inFlag : Flags & ~inFlag;
			SaveMeta();
			if (inFlag == EVFlag.fIndexed || inFlag == EVFlag.fUnique) UpdateIndex();
		}

		public void UpdateIndex()
		{
			SqlDb s = Table.Db.Db;
			s.Exec("DROP INDEX IF EXISTS " + SqlDb.Q(IndexName));
			if ((Flags & (EVFlag.fIndexed | EVFlag.fUnique)) != 0)
				s.Exec("CREATE " + ((Flags & EVFlag.fUnique) != 0 ? "UNIQUE " : "") + "INDEX " + SqlDb.Q(IndexName) +
					" ON " + SqlDb.Q(Table.Name) + "(" + SqlDb.Q(Name) + ")");
		}

		//--- search ------------------------------------------------------------------
		IEnumerable<KeyValuePair<uint, object>> Scan(SetData inSelection)
		{
			if (Table == null) throw VStatus.Fail(VStatus.kNotSupported, "Searches run on table fields only");
			var rows = Table.Db.Db.Query("SELECT RecID, " + SqlDb.Q(Name) + " FROM " + SqlDb.Q(Table.Name) + " ORDER BY RecID");
			foreach (var r in rows)
			{
				uint id = (uint)(long)r[0];
				if (inSelection == null || inSelection.Include(id))
					yield return new KeyValuePair<uint, object>(id, FromStore(r[1]));
			}
		}

		public int Compare(object inA, object inB)
		{
			if (inA == null || inB == null) return inA == null ? (inB == null ? 0 : -1) : 1;
			if (inA is string sa) return string.Compare(sa, (string)inB, StringComparison.InvariantCulture);
			if (inA is byte[] ba)
			{
				byte[] bb = (byte[])inB;
				for (int i = 0; i < Math.Min(ba.Length, bb.Length); i++) if (ba[i] != bb[i]) return ba[i].CompareTo(bb[i]);
				return ba.Length.CompareTo(bb.Length);
			}
			return ((IComparable)inA).CompareTo(inB);
		}

		public SetData Find(Func<object, bool> inMatch, SetData inSelection, bool inAsArray = false, uint inMaxCount = 0)
		{
			var ids = Scan(inSelection).Where(kv => inMatch(kv.Value)).Select(kv => kv.Key);
			if (inMaxCount > 0) ids = ids.Take((int)inMaxCount);
			return new SetData(!inAsArray, ids);
		}

		public Func<object, bool> Equal(object inValue)
		{
			object v = Convert(inValue);
			return x => Compare(x, v) == 0;
		}

		public Func<object, bool> InRange(bool inLeftInclude, object inLeft, object inRight, bool inRightInclude)
		{
			object l = inLeft == null ? null : Convert(inLeft), r = inRight == null ? null : Convert(inRight);
			return x => x != null
				&& (l == null || (inLeftInclude ? Compare(x, l) >= 0 : Compare(x, l) > 0))
				&& (r == null || (inRightInclude ? Compare(x, r) <= 0 : Compare(x, r) < 0));
		}

		public static Func<object, bool> Text(Regex inRegex) => x => x != null && inRegex.IsMatch(x as string ?? System.Convert.ToString(x, CultureInfo.InvariantCulture));

		public static Regex LikeRegex(string inPattern, char inEscape)
		{
			var sb = new StringBuilder("^");
			for (int i = 0; i < inPattern.Length; i++)
			{
				char c = inPattern[i];
				if (c == inEscape && i + 1 < inPattern.Length) sb.Append(Regex.Escape(inPattern[++i].ToString()));
				else if (c == '%') sb.Append(".*");
				else if (c == '_') sb.Append('.');
				else sb.Append(Regex.Escape(c.ToString()));
			}
			return new Regex(sb.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		public SetData FindDistinct(SetData inSelection)
		{
			var seen = new List<object>();
			var ids = new List<uint>();
			foreach (var kv in Scan(inSelection))
				if (!seen.Any(s => Compare(s, kv.Value) == 0)) { seen.Add(kv.Value); ids.Add(kv.Key); }
			return new SetData(true, ids);
		}
	}
}
