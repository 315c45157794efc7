/*
 * Disposable record-cursor contract. Navigation uses FirstRecord, LastRecord, NextRecord,
 * PrevRecord and their _ODBC twins, each returning a one-byte bool, along with BOF, EOF, Position
 * and RecordCount. Fields are found by name or by ushort index. The contract also covers record
 * edits, text import and export, and conversion to an IVArraySet, and the native I_Cursor pointer
 * can be read or replaced.
 */
using fbl;
using fbl.vsql;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using V4NET;

namespace V4NET
{
	public interface IVCursor : IDisposable
	{
		bool BOF
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		IVDatabase Database
		{
			get;
		}

		bool EOF
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		/// <summary>
		/// FieldCount is a ushort, the same type Field takes as an index.
		/// </summary>
		ushort FieldCount
		{
			get;
		}

		bool IsReadOnly
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		/// <summary>
		/// Position and RecordCount both have setters as well as getters.
		/// </summary>
		uint Position
		{
			get;
			set;
		}

		uint RecordCount
		{
			get;
			set;
		}

		string Query
		{
			get;
		}


		[return: MarshalAs(UnmanagedType.U1)]
		bool FirstRecord();

		[return: MarshalAs(UnmanagedType.U1)]
		bool LastRecord();

		[return: MarshalAs(UnmanagedType.U1)]
		bool NextRecord();

		[return: MarshalAs(UnmanagedType.U1)]
		bool PrevRecord();

		[return: MarshalAs(UnmanagedType.U1)]
		bool FirstRecord_ODBC();

		[return: MarshalAs(UnmanagedType.U1)]
		bool LastRecord_ODBC();

		[return: MarshalAs(UnmanagedType.U1)]
		bool NextRecord_ODBC();

		[return: MarshalAs(UnmanagedType.U1)]
		bool PrevRecord_ODBC();

		IVField Field(string inName);

		IVField Field(ushort inIndex);

		void SetBlank();

		uint AddRecord();

		void DeleteRecord();

		void DeleteAllRecords();

		void DropRecord();

		void UpdateRecord();

		void UpdateAllRecords();

		void ImportText(string inFile);

		void ImportText(string inFile, string inFieldDelimiter);

		void ImportText(string inFile, string inFieldDelimiter, string inLineDelimiter);

		void ImportText(string inFile, string inFieldDelimiter, string inLineDelimiter, string inEncoding);

		/// <summary>
		/// Each ImportText overload adds one argument to the one before it: field delimiter, line
		/// delimiter, encoding, header flag, then a uint record limit.
		/// </summary>
		void ImportText(string inFile, string inFieldDelimiter, string inLineDelimiter, string inEncoding, [MarshalAs(UnmanagedType.U1)] bool inHasColumHeader);

		void ImportText(string inFile, string inFieldDelimiter, string inLineDelimiter, string inEncoding, [MarshalAs(UnmanagedType.U1)] bool inHasColumHeader, uint inMaxRecordsToImport);

		void ExportText(string inFile);

		void ExportText(string inFile, string inFieldDelimiter);

		void ExportText(string inFile, string inFieldDelimiter, string inLineDelimiter);

		void ExportText(string inFile, string inFieldDelimiter, string inLineDelimiter, string inEncoding);

		/// <summary>
		/// ExportText repeats the ImportText argument order but has no record-limit overload.
		/// </summary>
		void ExportText(string inFile, string inFieldDelimiter, string inLineDelimiter, string inEncoding, [MarshalAs(UnmanagedType.U1)] bool inHasColumHeader);

		IVArraySet ToArraySet();

		/// <summary>
		/// The getter and setter for the native I_Cursor pointer need an unsafe context.
		/// </summary>
		unsafe I_Cursor* __getInternalPointer();

		unsafe void __setInternalPointer(I_Cursor* inCursor);
	}
}
