using System;
using fbl;
using FBL;

namespace V4NET
{
	unsafe public partial class VCursor
	{
		internal CursorData D => Wrap.Bound(mpCursor)->D;

		public virtual void __setInternalPointer(I_Cursor* inCursor)
		{
			mpCursor = inCursor;
			// The back-pointer lets the data find this wrapper again.
			if (inCursor != null) inCursor->D.Wrapper = this;
		}

		public virtual void Dispose() => mpCursor = null;

		public virtual bool BOF => D.BOF;
		/// <summary>
		/// A cursor without a database gives null.
		/// </summary>
		public virtual IVDatabase Database => (IVDatabase)D.Db?.Wrapper;
		public virtual bool EOF => D.EOF;
		public virtual ushort FieldCount => (ushort)D.Fields.Count;
		public virtual bool IsReadOnly => D.ReadOnly;

		/// <summary>1-based position of the current record (0 when there is none); setting it loads that record.</summary>
		public virtual uint Position
		{
			// D.Pos is 0-based, so Pos 0 reads as 1; -1 or a position past the end reads as 0.
			get => D.Pos >= 0 && D.Pos < D.Rows.Count ? (uint)D.Pos + 1 : 0;
			// Setting 0 asks for row -1, which throws kNotFound whenever Load fails.
			set { if (!D.Load((int)value - 1)) throw new VException(VStatus.kNotFound, "No record at position " + value); }
		}

		/// <summary>Setting a smaller count drops the rows past it from the cursor.</summary>
		public virtual uint RecordCount { get => (uint)D.Rows.Count; set => D.Truncate(value); }
		public virtual string Query => D.Query;

		public virtual bool FirstRecord() => D.Move(0, false);
		/// <summary>
		/// On an empty cursor this asks for row -1.
		/// </summary>
		public virtual bool LastRecord() => D.Move(D.Rows.Count - 1, false);
		/// <summary>
		/// Next and previous step from the current position, whatever it is.
		/// </summary>
		public virtual bool NextRecord() => D.Move(D.Pos + 1, false);
		public virtual bool PrevRecord() => D.Move(D.Pos - 1, false);
		// ODBC style: moving past either end leaves the cursor at BOF or EOF.
		public virtual bool FirstRecord_ODBC() => D.Move(0, true);
		public virtual bool LastRecord_ODBC() => D.Move(D.Rows.Count - 1, true);
		public virtual bool NextRecord_ODBC() => D.Move(D.Pos + 1, true);
		public virtual bool PrevRecord_ODBC() => D.Move(D.Pos - 1, true);

		public virtual IVField Field(string inName) =>
			Wrap.Field(D.Field(inName)) ?? throw new VException(VStatus.kNotFound, "No field " + inName + " in the cursor");
		/// <summary>
		/// The index is 1-based; 0 or any value past the count throws kNotFound.
		/// </summary>
		public virtual IVField Field(ushort inIndex) =>
			inIndex >= 1 && inIndex <= D.Fields.Count ? Wrap.Field(D.Fields[inIndex - 1]) : throw new VException(VStatus.kNotFound, "No field " + inIndex + " in the cursor");

		public virtual void SetBlank() => D.SetBlank();
		public virtual uint AddRecord() => D.AddRecord();
		public virtual void DeleteRecord() => D.DeleteRecord();
		public virtual void DeleteAllRecords() => D.DeleteAllRecords();
		public virtual void DropRecord() => D.DropRecord();
		public virtual void UpdateRecord() => D.UpdateRecord();
		public virtual void UpdateAllRecords() => D.UpdateAllRecords();

		/// <summary>
		/// Defaults are a tab between fields, "\n" between lines, a null encoding, no header row
		/// and a record limit of 0.
		/// </summary>
		public virtual void ImportText(string inFile) => ImportText(inFile, "\t", "\n", null, false, 0);
		public virtual void ImportText(string inFile, string inFieldDelimiter) => ImportText(inFile, inFieldDelimiter, "\n", null, false, 0);
		public virtual void ImportText(string inFile, string inFieldDelimiter, string inLineDelimiter) => ImportText(inFile, inFieldDelimiter, inLineDelimiter, null, false, 0);
		public virtual void ImportText(string inFile, string inFieldDelimiter, string inLineDelimiter, string inEncoding) => ImportText(inFile, inFieldDelimiter, inLineDelimiter, inEncoding, false, 0);
		public virtual void ImportText(string inFile, string inFieldDelimiter, string inLineDelimiter, string inEncoding, bool inHasColumHeader) =>
			ImportText(inFile, inFieldDelimiter, inLineDelimiter, inEncoding, inHasColumHeader, 0);
		public virtual void ImportText(string inFile, string inFieldDelimiter, string inLineDelimiter, string inEncoding, bool inHasColumHeader, uint inMaxRecordsToImport) =>
			D.ImportText(inFile, inFieldDelimiter, inLineDelimiter, inEncoding, inHasColumHeader, inMaxRecordsToImport);

		/// <summary>
		/// Defaults are a tab between fields, "\n" between lines, a null encoding and no header
		/// row.
		/// </summary>
		public virtual void ExportText(string inFile) => ExportText(inFile, "\t", "\n", null, false);
		public virtual void ExportText(string inFile, string inFieldDelimiter) => ExportText(inFile, inFieldDelimiter, "\n", null, false);
		public virtual void ExportText(string inFile, string inFieldDelimiter, string inLineDelimiter) => ExportText(inFile, inFieldDelimiter, inLineDelimiter, null, false);
		public virtual void ExportText(string inFile, string inFieldDelimiter, string inLineDelimiter, string inEncoding) => ExportText(inFile, inFieldDelimiter, inLineDelimiter, inEncoding, false);
		public virtual void ExportText(string inFile, string inFieldDelimiter, string inLineDelimiter, string inEncoding, bool inHasColumHeader) =>
			D.ExportText(inFile, inFieldDelimiter, inLineDelimiter, inEncoding, inHasColumHeader);

		/// <summary>The RecIDs of the cursor's rows, for a cursor over one table.</summary>
		public virtual IVArraySet ToArraySet() => Wrap.ArraySet(D.ToArraySet());
	}
}
