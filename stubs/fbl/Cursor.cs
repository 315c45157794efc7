// Stand-in for the native fbl engine's I_Cursor and QueryResult: a cursor holds the rows of a SQLite query; a
// writable cursor over one table keeps each row's RecID and writes changes back to that table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using V4NET;
using FBL;

namespace fbl
{
	internal sealed unsafe class CursorData
	{
		public readonly I_Cursor* Ptr;
		public object Wrapper;
		public readonly DbData Db;
		public readonly string Query;
		public readonly bool ReadOnly;
		public readonly List<FieldData> Fields = new List<FieldData>();
		public readonly List<object[]> Rows = new List<object[]>();
		readonly List<uint> mRecIDs = new List<uint>();
		readonly TableData mSource;
		public int Pos = -1;

		static readonly Regex sSingleTable = new Regex(@"^\s*SELECT\s+(?!DISTINCT\b)(?<cols>.+?)\s+FROM\s+""?(?<tbl>\w+)""?(?<rest>\s+(WHERE|ORDER|LIMIT)\b.*)?\s*;?\s*$",
			RegexOptions.IgnoreCase | RegexOptions.Singleline);

		public CursorData(DbData inDb, SqlDb inSql, string inQuery, object[] inBinds, bool inReadOnly)
		{
			Db = inDb; Query = inQuery; ReadOnly = inReadOnly;
			Ptr = Handles.New<I_Cursor>(this);
			string sql = inQuery;
			Match m = sSingleTable.Match(inQuery);
			if (inDb != null && m.Success && inDb.Table(m.Groups["tbl"].Value) != null)
			{
				mSource = inDb.Table(m.Groups["tbl"].Value);
				sql = "SELECT RecID AS _v4_rid, " + inQuery.Substring(m.Groups["cols"].Index);
			}
			var rows = inSql.Query(sql, out string[] cols, out string[] decl, inBinds);
			int first = mSource != null ? 1 : 0;
			for (int i = first; i < cols.Length; i++)
			{
				FieldData src = mSource?.Field(cols[i]);
				EVFieldType type = src?.Type ?? (decl[i] != null ? FieldData.TypeOfDecl(decl[i])
					: TypeOfValue(rows.Select(r => r[i]).FirstOrDefault(v => v != null)));
				Fields.Add(new FieldData(this, cols[i], type) { Param = src?.Param ?? 0 });
			}
			foreach (var r in rows)
			{
				if (mSource != null) mRecIDs.Add((uint)(long)r[0]);
				Rows.Add(Fields.Select((f, i) => f.FromStore(r[i + first])).ToArray());
			}
			if (Rows.Count > 0) Load(0);
		}

		static EVFieldType TypeOfValue(object inValue) =>
			inValue is long ? EVFieldType.kTypeLLong : inValue is double ? EVFieldType.kTypeDouble : inValue is byte[] ? EVFieldType.kTypeBLOB : EVFieldType.kTypeString;

		public FieldData Field(string inName) =>
			Fields.FirstOrDefault(f => string.Equals(f.Name, inName, StringComparison.OrdinalIgnoreCase));

		public bool BOF => Rows.Count == 0 || Pos < 0;
		public bool EOF => Rows.Count == 0 || Pos >= Rows.Count;
		public uint RecID => mSource != null && Pos >= 0 && Pos < mRecIDs.Count ? mRecIDs[Pos] : 0;

		public bool Load(int inPos)
		{
			if (inPos < 0 || inPos >= Rows.Count) return false;
			Pos = inPos;
			for (int i = 0; i < Fields.Count; i++) { Fields[i].Value = Rows[Pos][i]; Fields[i].Changed = false; }
			return true;
		}

		/// <summary>Moves to inPos; with inPastEnds the cursor may stand before the first or after the last row.</summary>
		public bool Move(int inPos, bool inPastEnds)
		{
			if (Load(inPos)) return true;
			if (inPastEnds) Pos = inPos < 0 ? -1 : Rows.Count;
			return false;
		}

		public void Truncate(uint inCount)
		{
			if (inCount < Rows.Count) { Rows.RemoveRange((int)inCount, Rows.Count - (int)inCount); if (mSource != null) mRecIDs.RemoveRange((int)inCount, mRecIDs.Count - (int)inCount); }
			if (Pos >= Rows.Count) Pos = Rows.Count - 1;
		}

		TableData Writable()
		{
			if (ReadOnly) throw VStatus.Fail(VStatus.kReadOnly, "The cursor is read-only");
			return mSource ?? throw VStatus.Fail(VStatus.kReadOnly, "The cursor's query does not select from one table");
		}

		void CopyTo(TableData inTable, bool inChangedOnly)
		{
			foreach (var f in Fields)
			{
				FieldData tf = inTable.Field(f.Name);
				if (tf != null && !tf.IsMethod && (!inChangedOnly || f.Changed)) tf.SetValue(f.Value);
			}
		}

		void Reread(int inPos, uint inRecID)
		{
			mSource.Load(inRecID);
			Rows[inPos] = Fields.Select(f => mSource.Field(f.Name)?.Value ?? Rows[inPos][Fields.IndexOf(f)]).ToArray();
		}

		public void SetBlank()
		{
			foreach (var f in Fields) { f.Value = f.BlankValue(); f.Changed = false; }
		}

		public uint AddRecord()
		{
			TableData t = Writable();
			t.SetBlank();
			CopyTo(t, false);
			uint id = t.AddRecord();
			Rows.Add(new object[Fields.Count]);
			mRecIDs.Add(id);
			Reread(Rows.Count - 1, id);
			Load(Rows.Count - 1);
			return id;
		}

		void RequireCurrent()
		{
			if (Pos < 0 || Pos >= Rows.Count) throw VStatus.Fail(VStatus.kNoCurrentRecord, "The cursor has no current record");
		}

		public void UpdateRecord()
		{
			TableData t = Writable();
			RequireCurrent();
			t.Load(mRecIDs[Pos]);
			CopyTo(t, true);
			t.UpdateRecord();
			Reread(Pos, mRecIDs[Pos]);
			Load(Pos);
		}

		public void UpdateAllRecords()
		{
			TableData t = Writable();
			var changed = Fields.Where(f => f.Changed).Select(f => new { f.Name, f.Value }).ToList();
			for (int i = 0; i < Rows.Count; i++)
			{
				t.Load(mRecIDs[i]);
				foreach (var c in changed) t.Field(c.Name)?.SetValue(c.Value);
				t.UpdateRecord();
				Reread(i, mRecIDs[i]);
			}
			if (Rows.Count > 0) Load(Math.Max(Pos, 0));
		}

		public void DeleteRecord()
		{
			TableData t = Writable();
			RequireCurrent();
			t.DeleteIds(new[] { mRecIDs[Pos] });
			DropRecord();
		}

		public void DeleteAllRecords()
		{
			Writable().DeleteIds(mRecIDs);
			Rows.Clear(); mRecIDs.Clear(); Pos = -1;
		}

		/// <summary>Removes the current row from the cursor only.</summary>
		public void DropRecord()
		{
			RequireCurrent();
			Rows.RemoveAt(Pos);
			if (mSource != null) mRecIDs.RemoveAt(Pos);
			if (!Load(Math.Min(Pos, Rows.Count - 1))) Pos = -1;
		}

		public SetData ToArraySet() => new SetData(false, mRecIDs);

		public void ImportText(string inFile, string inFieldDelim, string inLineDelim, string inEncoding, bool inHeader, uint inMax)
		{
			string text = File.ReadAllText(inFile, inEncoding == null ? Encoding.UTF8 : Encoding.GetEncoding(inEncoding));
			var lines = text.Split(new[] { inLineDelim }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToList();
			List<FieldData> order = Fields;
			if (inHeader && lines.Count > 0)
			{
				order = lines[0].Split(new[] { inFieldDelim }, StringSplitOptions.None).Select(Field).ToList();
				lines.RemoveAt(0);
			}
			uint n = 0;
			foreach (string line in lines)
			{
				if (inMax > 0 && n++ >= inMax) break;
				SetBlank();
				string[] cells = line.Split(new[] { inFieldDelim }, StringSplitOptions.None);
				for (int i = 0; i < cells.Length && i < order.Count; i++) order[i]?.SetString(cells[i]);
				AddRecord();
			}
		}

		public void ExportText(string inFile, string inFieldDelim, string inLineDelim, string inEncoding, bool inHeader)
		{
			var sb = new StringBuilder();
			if (inHeader) sb.Append(string.Join(inFieldDelim, Fields.Select(f => f.Name))).Append(inLineDelim);
			int keep = Pos;
			for (int i = 0; i < Rows.Count; i++)
			{
				Load(i);
				sb.Append(string.Join(inFieldDelim, Fields.Select(f => f.GetString()))).Append(inLineDelim);
			}
			if (keep >= 0) Load(keep);
			File.WriteAllText(inFile, sb.ToString(), inEncoding == null ? new UTF8Encoding(false) : Encoding.GetEncoding(inEncoding));
		}
	}

	internal sealed unsafe class QueryResultData
	{
		public readonly QueryResult* Ptr;
		public readonly EVQueryResult Type;
		public readonly EVQueryFlags Flags;
		public readonly CursorData Cursor;
		public readonly uint ULong;

		public QueryResultData(CursorData inCursor, uint inCount, EVQueryFlags inFlags)
		{
			Cursor = inCursor; ULong = inCount; Flags = inFlags;
			Type = inCursor != null ? EVQueryResult.kCursor : EVQueryResult.kULong;
			Ptr = Handles.New<QueryResult>(this);
		}

		/// <summary>Runs any SQL statement: a SELECT (or PRAGMA) gives a cursor, any other the count of changed rows.</summary>
		public static QueryResultData Run(DbData inDb, SqlDb inSql, string inQuery, object[] inBinds, bool inReadOnly)
		{
			string head = inQuery.TrimStart().Split(' ', '\t', '\r', '\n')[0].ToUpperInvariant();
			if (head == "SELECT" || head == "PRAGMA" || head == "WITH" || head == "VALUES")
				return new QueryResultData(new CursorData(inDb, inSql, inQuery, inBinds, inReadOnly), 0, EVQueryFlags.kNone);
			uint n = (uint)inSql.Exec(inQuery, inBinds);
			bool schema = head == "CREATE" || head == "DROP" || head == "ALTER";
			if (schema) inDb?.Refresh();
			return new QueryResultData(null, n, schema ? EVQueryFlags.kSchemaWasModified : EVQueryFlags.kDatabaseWasChanged);
		}
	}
}
