using System;
using System.Linq;
using fbl;
using FBL;
using fbl.vsql;

namespace V4NET
{
	unsafe public partial class VDatabase
	{
		internal DbData D => Wrap.Bound(mpFblDatabase)->D;

		void InitLocal(EVStorageType inStorageType)
		{
			// Only databases set up here are local; IsRemote is true for every other one.
			mLocal = true;
			__setInternalPointer(new DbData(inStorageType).Ptr);
		}

		public virtual void __setInternalPointer(I_Database* inDB)
		{
			mpFblDatabase = inDB;
			// The SQL pointer is set and cleared together with the main pointer, so the two never
			// refer to different databases.
			mpSqlDatabase = inDB == null ? null : inDB->D.SqlPtr;
			if (inDB != null) inDB->D.Wrapper = this;
		}

		public virtual void Dispose()
		{
			// Closes only when the database is bound and open; otherwise Dispose does nothing.
			if (mpFblDatabase != null && D.IsOpen) D.Close();
		}

		public virtual uint CenturyBound { get => D.CenturyBound; set => D.CenturyBound = value; }
		public virtual IVConnection Connection => (IVConnection)D.Connection?.Wrapper;
		public virtual EVDateFormat DateFormat { get => D.DateFormat; set => D.DateFormat = value; }
		public virtual string DateSep { get => D.DateSep; set => D.DateSep = value; }
		public virtual string TimeSep { get => D.TimeSep; set => D.TimeSep = value; }
		/// <summary>
		/// Counts fields flagged indexed or unique; a field with both flags counts once. Example:
		/// one indexed and one unique field give 2.
		/// </summary>
		public virtual uint IndexCount => (uint)D.Tables.Sum(t => t.Fields.Count(f => (f.Flags & (EVFlag.fIndexed | EVFlag.fUnique)) != 0));
		public virtual string IOEncoding { get => D.IOEncoding; set => D.IOEncoding = value; }
		public virtual bool IsEncrypted => D.IsEncrypted;
		public virtual bool IsStructureEncrypted => D.IsStructureEncrypted;
		public virtual bool IsOpen => D.IsOpen;
		/// <summary>
		/// A RAM database, one with no path, or one whose file is missing reports false.
		/// </summary>
		public virtual bool IsReadOnly => D.Path != null && !D.Ram && System.IO.File.Exists(D.Path) && new System.IO.FileInfo(D.Path).IsReadOnly;
		public virtual bool IsRemote => !mLocal;
		public virtual uint LastInsertedRecID => D.LastInserted;
		public virtual uint LinkCount => (uint)D.Links.Count;
		public virtual string LocaleName { get => D.LocaleName; set => D.LocaleName = value; }
		public virtual EVDbMode Mode => D.Mode;
		public virtual string Name => D.Name;
		public virtual string Path => D.Path;
		public virtual uint ResponseTimeout { get => D.ResponseTimeout; set => D.ResponseTimeout = value; }
		public virtual uint SegmentSize => D.SegmentSize;
		public virtual uint SchemaVersion { get => D.SchemaVersion; set => D.SchemaVersion = value; }
		public virtual string StorageEncoding { get => D.StorageEncoding; set => D.StorageEncoding = value; }
		public virtual uint TableCount => (uint)D.Tables.Count;

		public virtual void CollationAttribute(EVColAttribute inAttr, EVColAttributeValue inAttrValue) => D.Collation[inAttr] = inAttrValue;
		public virtual EVColAttributeValue CollationAttribute(EVColAttribute inAttr) =>
			D.Collation.TryGetValue(inAttr, out var v) ? v : EVColAttributeValue.kDefault;

		/// <summary>
		/// The defaults are mode kDscDatBlbInd with a 32768-byte segment; LoadDump uses the same
		/// values.
		/// </summary>
		public virtual void Create(string inPath) => Create(inPath, EVDbMode.kDscDatBlbInd, 32768);
		public virtual void Create(string inPath, EVDbMode inMode) => Create(inPath, inMode, 32768);
		public virtual void Create(string inPath, EVDbMode inMode, uint inSegmentSize) => D.Create(inPath, inMode, inSegmentSize);
		public virtual void Open(string inPath) => D.Open(inPath);
		public virtual void Close() => D.Close();
		public virtual void ThrowOut() => D.ThrowOut();

		public virtual void Clone(IVDatabase inTargetDb) => Clone(inTargetDb, true);
		/// <summary>The target is rewritten at its path with this database's structure (and records), then opened.</summary>
		public virtual void Clone(IVDatabase inTargetDb, bool inLoadRecords)
		{
			// The path is checked before the target is touched, so a target with no path is left
			// as it was.
			string path = inTargetDb.Path ?? throw new VException(VStatus.kWrongArgument, "The target database has no path");
			// The target is closed so its file can be rewritten, then opened again afterwards.
			if (inTargetDb.IsOpen) inTargetDb.Close();
			D.CloneTo(path, inLoadRecords);
			inTargetDb.Open(path);
		}
		public virtual void Clone(string inTargetDb) => Clone(inTargetDb, true);
		/// <summary>
		/// The path overloads write the copy but open nothing.
		/// </summary>
		public virtual void Clone(string inTargetDb, bool inLoadRecords) => D.CloneTo(inTargetDb, inLoadRecords);

		public virtual IVTable CreateTable(string inName, EVTableKind inTableKind, EVStorageType inStorageType) =>
			Wrap.Table(D.CreateTable(inName, inTableKind, inStorageType));

		public virtual void DropTable(IVTable inTable)
		{
			TableData t = Wrap.Of(inTable);
			// After the drop, the table's wrapper, if any, is unbound so it can no longer reach
			// the dropped data.
			D.DropTable(t);
			((VTable)t.Wrapper)?.__setInternalPointer(null);
		}

		public virtual IVLink CreateBinaryLink(string inLinkName, IVTable inLeftTable, IVTable inRightTable) =>
			CreateBinaryLink(inLinkName, inLeftTable, inRightTable, EVLinkType.kOne, EVLinkType.kMany, EVOnDelete.kSetNull, EVStorageType.kDefault, false);
		public virtual IVLink CreateBinaryLink(string inLinkName, IVTable inLeftTable, IVTable inRightTable, EVLinkType inLeftPower) =>
			CreateBinaryLink(inLinkName, inLeftTable, inRightTable, inLeftPower, EVLinkType.kMany, EVOnDelete.kSetNull, EVStorageType.kDefault, false);
		public virtual IVLink CreateBinaryLink(string inLinkName, IVTable inLeftTable, IVTable inRightTable, EVLinkType inLeftPower, EVLinkType inRightPower) =>
			CreateBinaryLink(inLinkName, inLeftTable, inRightTable, inLeftPower, inRightPower, EVOnDelete.kSetNull, EVStorageType.kDefault, false);
		public virtual IVLink CreateBinaryLink(string inLinkName, IVTable inLeftTable, IVTable inRightTable, EVLinkType inLeftPower, EVLinkType inRightPower, EVOnDelete inOnDelete) =>
			CreateBinaryLink(inLinkName, inLeftTable, inRightTable, inLeftPower, inRightPower, inOnDelete, EVStorageType.kDefault, false);
		public virtual IVLink CreateBinaryLink(string inLinkName, IVTable inLeftTable, IVTable inRightTable, EVLinkType inLeftPower, EVLinkType inRightPower, EVOnDelete inOnDelete, EVStorageType inStorage) =>
			CreateBinaryLink(inLinkName, inLeftTable, inRightTable, inLeftPower, inRightPower, inOnDelete, inStorage, false);
		/// <summary>
		/// The defaults are one-to-many, set-null on delete and default storage; RAM storage always
		/// makes the link temporary.
		/// </summary>
		public virtual IVLink CreateBinaryLink(string inLinkName, IVTable inLeftTable, IVTable inRightTable, EVLinkType inLeftPower, EVLinkType inRightPower, EVOnDelete inOnDelete, EVStorageType inStorage, bool inTemporary) =>
			Wrap.Link(D.AddLink(new LinkData(D, inLinkName, EVLinkKind.kBinaryRelation, Wrap.Of(inLeftTable), Wrap.Of(inRightTable))
			{ LeftType = inLeftPower, RightType = inRightPower, OnDelete = inOnDelete, Temporary = inTemporary || inStorage == EVStorageType.kRAM }));

		public virtual IVLink CreateForeignKeyLink(string inLinkName, IVField inKeyFiled, IVField inPtrField) =>
			CreateForeignKeyLink(inLinkName, inKeyFiled, inPtrField, EVOnDelete.kSetNull, EVOnUpdate.kCascade, false);
		public virtual IVLink CreateForeignKeyLink(string inLinkName, IVField inKeyFiled, IVField inPtrField, EVOnDelete inOnDelete) =>
			CreateForeignKeyLink(inLinkName, inKeyFiled, inPtrField, inOnDelete, EVOnUpdate.kCascade, false);
		public virtual IVLink CreateForeignKeyLink(string inLinkName, IVField inKeyFiled, IVField inPtrField, EVOnDelete inOnDelete, EVOnUpdate inOnUpdate) =>
			CreateForeignKeyLink(inLinkName, inKeyFiled, inPtrField, inOnDelete, inOnUpdate, false);
		public virtual IVLink CreateForeignKeyLink(string inLinkName, IVField inKeyFiled, IVField inPtrField, EVOnDelete inOnDelete, EVOnUpdate inOnUpdate, bool inTemporary)
		{
			FieldData key = Wrap.Of(inKeyFiled), ptr = Wrap.Of(inPtrField);
			// The link runs from the key field's table to the pointer field's table.
			return Wrap.Link(D.AddLink(new LinkData(D, inLinkName, EVLinkKind.kRdbRelation, key.Table, ptr.Table)
			{ KeyField = key, PtrField = ptr, OnDelete = inOnDelete, OnUpdate = inOnUpdate, Temporary = inTemporary }));
		}

		public virtual IVTable Table(string name) => Wrap.Table(D.Table(name)) ?? throw new VException(VStatus.kNotFound, "No table " + name);
		/// <summary>
		/// Unlike the name overloads, the index overloads add no not-found check here.
		/// </summary>
		public virtual IVTable Table(uint inIndex) => Wrap.Table(D.Table(inIndex));
		public virtual IVLink Link(string name) => Wrap.Link(D.Link(name)) ?? throw new VException(VStatus.kNotFound, "No link " + name);
		public virtual IVLink Link(uint inIndex) => Wrap.Link(D.Link(inIndex));

		public virtual void DropLink(IVLink inLink)
		{
			LinkData l = Wrap.Of(inLink);
			// An ObjectPtr link is removed by dropping its pointer field from the right table, not
			// through DropLink.
			if (l.Kind == EVLinkKind.kObjectPtr) l.Right.DropField(l.PtrField);
			else D.DropLink(l);
		}

		public virtual IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection, object[] inBinds) =>
			Wrap.Cursor(new CursorData(D, D.Db, inQuery, inBinds, inLockType == EVLockType.kReadOnly));

		public virtual uint SqlExecute(string inQuery, object[] inBinds) =>
			QueryResultData.Run(D, D.Db, inQuery, inBinds, false).ULong;

		public virtual IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection, object[] inBinds) =>
			new VQueryResult(QueryResultData.Run(D, D.Db, inQuery, inBinds, inLockType == EVLockType.kReadOnly).Ptr);

		/// <summary>SQLite writes each change at once: nothing is held back to flush.</summary>
		public virtual void Flush() { }

		/// <summary>
		/// The default here is records only, while Encrypt, Decrypt and ChangeEncryptionKey default
		/// to structure and records.
		/// </summary>
		public virtual void UseEncryptionKey(string inKey) => UseEncryptionKey(inKey, EVDataKind.kRecordsOnly);
		public virtual void UseEncryptionKey(string inKey, EVDataKind inForData) => D.UseKey(inKey, inForData);
		public virtual bool RequiresEncryptionKey() => D.RequiresKey;
		public virtual void Encrypt(string inKey) => Encrypt(inKey, EVDataKind.kStructureAndRecords);
		public virtual void Encrypt(string inKey, EVDataKind inForData) => D.Encrypt(inKey, inForData);
		public virtual void Decrypt(string inKey) => Decrypt(inKey, EVDataKind.kStructureAndRecords);
		public virtual void Decrypt(string inKey, EVDataKind inForData) => D.Decrypt(inKey, inForData);
		public virtual void ChangeEncryptionKey(string inKey1, string inKey2) => ChangeEncryptionKey(inKey1, inKey2, EVDataKind.kStructureAndRecords);
		public virtual void ChangeEncryptionKey(string inKey1, string inKey2, EVDataKind inForData) => D.ChangeKey(inKey1, inKey2, inForData);

		public virtual void Dump(string inPath, EVDumpType inType) => Dump(inPath, inType, EVDataKind.kStructureAndRecords, false, null);
		public virtual void Dump(string inPath, EVDumpType inType, EVDataKind inDumpData) => Dump(inPath, inType, inDumpData, false, null);
		public virtual void Dump(string inPath, EVDumpType inType, EVDataKind inDumpData, bool inFormatDump) => Dump(inPath, inType, inDumpData, inFormatDump, null);
		public virtual void Dump(string inPath, EVDumpType inType, EVDataKind inDumpData, bool inFormatDump, string inEncoding) =>
			D.Dump(inPath, inType, inDumpData, inFormatDump, inEncoding, D.Tables.Where(t => !t.Temporary).ToList());

		public virtual void LoadDump(string inPath, string inNewDB, EVDumpType inType) => LoadDump(inPath, inNewDB, inType, null);
		public virtual void LoadDump(string inPath, string inNewDB, EVDumpType inType, string inEncoding)
		{
			// Closes this database and creates a new one at inNewDB, with the default mode and
			// segment size, before loading the dump into it.
			if (D.IsOpen) D.Close();
			D.Create(inNewDB, EVDbMode.kDscDatBlbInd, 32768);
			D.LoadDump(inPath, inType, inEncoding, null);
		}

		public virtual IVIndexStyle CreateIndexStyle(string inStyleName) => Wrap.Style(D.CreateIndexStyle(inStyleName));
		public virtual void DropIndexStyle(IVIndexStyle inIndexStyle) => D.DropIndexStyle(Wrap.Bound(inIndexStyle.__getInternalPointer_FBL_IndexStyle())->D);
		public virtual IVIndexStyle IndexStyle(string inStyleName) => Wrap.Style(D.IndexStyle(inStyleName));

		public virtual void ConnectionVariable(int inAttr, int inAttrValue) => D.Variables[inAttr] = inAttrValue;
		/// <summary>
		/// A variable never set reads as 0.
		/// </summary>
		public virtual int ConnectionVariable(int inAttr) => D.Variables.TryGetValue(inAttr, out int v) ? v : 0;

		public virtual int Diagnose() => Diagnose(EVVerboseLevel.kNormal, null);
		public virtual int Diagnose(EVVerboseLevel inVerboseLevel) => Diagnose(inVerboseLevel, null);
		public virtual int Diagnose(EVVerboseLevel inVerboseLevel, string inPath) => D.Diagnose(inVerboseLevel, inPath);
	}
}
