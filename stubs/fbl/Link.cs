// Stand-in for the native fbl engine's I_Link: a binary link is a SQLite link table of (left, right) RecID pairs,
// an ObjectPtr link is the pointer column of its owner table, a foreign-key (RDB) link joins key and pointer columns.
using System.Collections.Generic;
using System.Linq;
using V4NET;
using FBL;

namespace fbl
{
	internal sealed unsafe class LinkData
	{
		public readonly I_Link* Ptr;
		public object Wrapper;
		public readonly DbData Db;
		public string Name;
		public readonly EVLinkKind Kind;
		public readonly TableData Left, Right;
		public EVLinkType LeftType = EVLinkType.kOne, RightType = EVLinkType.kMany;
		public EVOnDelete OnDelete = EVOnDelete.kSetNull;
		public EVOnUpdate OnUpdate = EVOnUpdate.kNoAction;
		public bool Temporary;
		public FieldData KeyField, PtrField;
		public TableData Owner;

		public LinkData(DbData inDb, string inName, EVLinkKind inKind, TableData inLeft, TableData inRight)
		{
			Db = inDb; Name = inName; Kind = inKind; Left = inLeft; Right = inRight; Owner = inLeft;
			Ptr = Handles.New<I_Link>(this);
		}

		SqlDb S => Db.Db;
		string LinkTable => SqlDb.Q("_lnk_" + Name);
		public int ID => Db.Links.IndexOf(this) + 1;

		public static void Load(DbData inDb, object[] inRow)
		{
			TableData lt = inDb.Table((string)inRow[2]), rt = inDb.Table((string)inRow[3]);
			if (lt == null || rt == null) return;
			var l = new LinkData(inDb, (string)inRow[0], (EVLinkKind)(long)inRow[1], lt, rt)
			{
				LeftType = (EVLinkType)(long)inRow[4], RightType = (EVLinkType)(long)inRow[5],
				OnDelete = (EVOnDelete)(long)inRow[6], OnUpdate = (EVOnUpdate)(long)inRow[7],
			};
			l.KeyField = inRow[8] == null ? null : lt.Field((string)inRow[8]);
			l.PtrField = inRow[9] == null ? null : rt.Field((string)inRow[9]);
			inDb.Links.Add(l);
		}

		public void Create()
		{
			if (Kind == EVLinkKind.kBinaryRelation)
				S.Exec("CREATE " + (Temporary ? "TEMP " : "") + "TABLE " + LinkTable + "(l INTEGER, r INTEGER, PRIMARY KEY(l, r))");
			Save();
		}

		public void Save()
		{
			if (Temporary) return;
			S.Exec("INSERT OR REPLACE INTO _v4_links(name, kind, lt, rt, ltype, rtype, ondel, onupd, keyfld, ptrfld) VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
				Name, (long)Kind, Left.Name, Right.Name, (long)LeftType, (long)RightType, (long)OnDelete, (long)OnUpdate, KeyField?.Name, PtrField?.Name);
		}

		public void Rename(string inName)
		{
			S.Exec("DELETE FROM _v4_links WHERE name=?", Name);
			if (Kind == EVLinkKind.kBinaryRelation)
				S.Exec("ALTER TABLE " + LinkTable + " RENAME TO " + SqlDb.Q("_lnk_" + inName));
			Name = inName;
			Save();
		}

		public void Drop()
		{
			if (Kind == EVLinkKind.kBinaryRelation) S.Exec("DROP TABLE IF EXISTS " + LinkTable);
			S.Exec("DELETE FROM _v4_links WHERE name=?", Name);
		}

		/// <summary>All linked (left RecID, right RecID) pairs.</summary>
		public List<KeyValuePair<uint, uint>> Pairs()
		{
			string sql;
			if (Kind == EVLinkKind.kBinaryRelation) sql = "SELECT l, r FROM " + LinkTable;
			else if (Kind == EVLinkKind.kRdbRelation)
				sql = "SELECT a.RecID, b.RecID FROM " + SqlDb.Q(Left.Name) + " a JOIN " + SqlDb.Q(Right.Name) + " b ON a." +
					SqlDb.Q(KeyField.Name) + " = b." + SqlDb.Q(PtrField.Name);
			else sql = "SELECT " + SqlDb.Q(PtrField.Name) + ", RecID FROM " + SqlDb.Q(Right.Name) + " WHERE " + SqlDb.Q(PtrField.Name) + " IS NOT NULL";
			return S.Query(sql).Select(r => new KeyValuePair<uint, uint>((uint)(long)r[0], (uint)(long)r[1])).ToList();
		}

		public bool IsBetween(TableData inA, TableData inB) => (inA == Left && inB == Right) || (inA == Right && inB == Left);

		bool Forward(TableData inFrom, EVRecursionDirection inDir) =>
			inFrom == Left && (inFrom != Right || inDir == EVRecursionDirection.kFromParentToChild);

		public List<uint> Linked(uint inRecID, TableData inFrom, EVRecursionDirection inDir)
		{
			bool fwd = Forward(inFrom, inDir);
			return Pairs().Where(p => (fwd ? p.Key : p.Value) == inRecID).Select(p => fwd ? p.Value : p.Key).Distinct().ToList();
		}

		public List<uint> LinkedToSet(IEnumerable<uint> inRecIDs, TableData inFrom, EVRecursionDirection inDir)
		{
			var set = new HashSet<uint>(inRecIDs);
			bool fwd = Forward(inFrom, inDir);
			return Pairs().Where(p => set.Contains(fwd ? p.Key : p.Value)).Select(p => fwd ? p.Value : p.Key).Distinct().ToList();
		}

		public List<uint> Exclusively(uint inRecID, TableData inFrom, EVRecursionDirection inDir)
		{
			bool fwd = Forward(inFrom, inDir);
			var pairs = Pairs();
			return Linked(inRecID, inFrom, inDir)
				.Where(o => pairs.All(p => (fwd ? p.Value : p.Key) != o || (fwd ? p.Key : p.Value) == inRecID)).ToList();
		}

		public void Link(uint inLeft, uint inRight)
		{
			if (!Left.RecordExists(inLeft) || !Right.RecordExists(inRight))
				throw VStatus.Fail(VStatus.kNotFound, "No such record to link in " + Name);
			if (Kind == EVLinkKind.kBinaryRelation)
			{
				if (LeftType == EVLinkType.kOne) S.Exec("DELETE FROM " + LinkTable + " WHERE r=?", (long)inRight);
				if (RightType == EVLinkType.kOne) S.Exec("DELETE FROM " + LinkTable + " WHERE l=?", (long)inLeft);
				S.Exec("INSERT OR IGNORE INTO " + LinkTable + "(l, r) VALUES(?, ?)", (long)inLeft, (long)inRight);
			}
			else if (Kind == EVLinkKind.kRdbRelation)
				S.Exec("UPDATE " + SqlDb.Q(Right.Name) + " SET " + SqlDb.Q(PtrField.Name) + "=(SELECT " + SqlDb.Q(KeyField.Name) +
					" FROM " + SqlDb.Q(Left.Name) + " WHERE RecID=?) WHERE RecID=?", (long)inLeft, (long)inRight);
			else
				S.Exec("UPDATE " + SqlDb.Q(Right.Name) + " SET " + SqlDb.Q(PtrField.Name) + "=? WHERE RecID=?", (long)inLeft, (long)inRight);
		}

		public void Unlink(uint inLeft, uint inRight)
		{
			if (Kind == EVLinkKind.kBinaryRelation)
				S.Exec("DELETE FROM " + LinkTable + " WHERE l=? AND r=?", (long)inLeft, (long)inRight);
			else if (Pairs().Any(p => p.Key == inLeft && p.Value == inRight))
				S.Exec("UPDATE " + SqlDb.Q(Right.Name) + " SET " + SqlDb.Q(PtrField.Name) + "=NULL WHERE RecID=?", (long)inRight);
		}

		public void UnlinkAll(uint inRecID, TableData inFrom, EVRecursionDirection inDir)
		{
			bool fwd = Forward(inFrom, inDir);
			foreach (uint o in Linked(inRecID, inFrom, inDir))
				if (fwd) Unlink(inRecID, o); else Unlink(o, inRecID);
		}

		/// <summary>Applies the link's delete rule before a record of one of its tables goes.</summary>
		public void BeforeDelete(TableData inTable, uint inRecID)
		{
			if (inTable == Left)
			{
				var children = Linked(inRecID, Left, EVRecursionDirection.kFromParentToChild);
				if (children.Count > 0 && OnDelete == EVOnDelete.kRestrict)
					throw VStatus.Fail(VStatus.kRestricted, "Record " + inRecID + " of " + Left.Name + " still has linked records (" + Name + ")");
				UnlinkAll(inRecID, Left, EVRecursionDirection.kFromParentToChild);
				if (OnDelete == EVOnDelete.kCascade) Right.DeleteIds(children.Where(Right.RecordExists));
			}
			if (inTable == Right && Kind == EVLinkKind.kBinaryRelation)
				S.Exec("DELETE FROM " + LinkTable + " WHERE r=?", (long)inRecID);
		}

		public void CopyFrom(LinkData inSource)
		{
			foreach (var p in inSource.Pairs())
				if (Left.RecordExists(p.Key) && Right.RecordExists(p.Value)) Link(p.Key, p.Value);
		}
	}
}
