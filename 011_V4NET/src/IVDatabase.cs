/*
 * Disposable database contract. It covers the lifecycle through Create, Open, Close, ThrowOut,
 * Clone and Flush, and schema objects through tables, links and index styles. It also has SQL
 * entry points shaped like IVConnection's, encryption, dump and load, collation and connection
 * variables, and diagnostics. The Connection property returns an IVConnection, and the native
 * I_Database pointer can be read or replaced.
 */
using fbl;
using fbl.vsql;
using System;
using System.Runtime.InteropServices;
using V4NET;

namespace V4NET
{
	public interface IVDatabase : IDisposable
	{
		uint CenturyBound
		{
			get;
			set;
		}

		IVConnection Connection
		{
			get;
		}

		EVDateFormat DateFormat
		{
			get;
			set;
		}

		/// <summary>
		/// DateSep and TimeSep are strings, so a separator is not limited to one character.
		/// </summary>
		string DateSep
		{
			get;
			set;
		}

		uint IndexCount
		{
			get;
		}

		string IOEncoding
		{
			get;
			set;
		}

		bool IsEncrypted
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		bool IsOpen
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		bool IsReadOnly
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		bool IsRemote
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		bool IsStructureEncrypted
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		uint LastInsertedRecID
		{
			get;
		}

		uint LinkCount
		{
			get;
		}

		string LocaleName
		{
			get;
			set;
		}

		/// <summary>
		/// Mode has no setter; the Create overload taking an EVDbMode is the only member here that
		/// accepts one.
		/// </summary>
		EVDbMode Mode
		{
			get;
		}

		string Name
		{
			get;
		}

		string Path
		{
			get;
		}

		uint ResponseTimeout
		{
			get;
			set;
		}

		/// <summary>
		/// SegmentSize has no setter; the three-argument Create is the only member here that takes
		/// a segment size.
		/// </summary>
		uint SegmentSize
		{
			get;
		}

		uint SchemaVersion
		{
			get;
			set;
		}

		string StorageEncoding
		{
			get;
			set;
		}

		uint TableCount
		{
			get;
		}

		string TimeSep
		{
			get;
			set;
		}


		/// <summary>
		/// The setter takes an attribute and a value, and the getter returns the value for one
		/// attribute. kAttributeCount, 8, is the number of attributes, not an attribute itself.
		/// </summary>
		void CollationAttribute(EVColAttribute inAttr, EVColAttributeValue inAttrValue);

		EVColAttributeValue CollationAttribute(EVColAttribute inAttr);

		/// <summary>
		/// Create overloads add a mode and then a segment size, in that order.
		/// </summary>
		void Create(string inPath);

		void Create(string inPath, EVDbMode inMode);

		void Create(string inPath, EVDbMode inMode, uint inSegmentSize);

		void Open(string inPath);

		void Close();

		void ThrowOut();

		/// <summary>
		/// Clone takes the target as an IVDatabase or as a string, each with an optional
		/// inLoadRecords flag.
		/// </summary>
		void Clone(IVDatabase inTargetDb);

		void Clone(IVDatabase inTargetDb, [MarshalAs(UnmanagedType.U1)] bool inLoadRecords);

		void Clone(string inTargetDb);

		void Clone(string inTargetDb, [MarshalAs(UnmanagedType.U1)] bool inLoadRecords);

		/// <summary>
		/// CreateTable overloads add a table kind and then a storage type.
		/// </summary>
		IVTable CreateTable(string inName);

		IVTable CreateTable(string inName, EVTableKind inTableKind);

		IVTable CreateTable(string inName, EVTableKind inTableKind, EVStorageType inStorageType);

		void DropTable(IVTable inTable);

		/// <summary>
		/// CreateBinaryLink overloads append left power, right power, delete rule, storage and a
		/// temporary flag, in that order. To choose storage, a caller must also pass both powers
		/// and the delete rule.
		/// </summary>
		IVLink CreateBinaryLink(string inLinkName, IVTable inLeftTable, IVTable inRightTable);

		IVLink CreateBinaryLink(string inLinkName, IVTable inLeftTable, IVTable inRightTable, EVLinkType inLeftPower);

		IVLink CreateBinaryLink(string inLinkName, IVTable inLeftTable, IVTable inRightTable, EVLinkType inLeftPower, EVLinkType inRightPower);

		IVLink CreateBinaryLink(string inLinkName, IVTable inLeftTable, IVTable inRightTable, EVLinkType inLeftPower, EVLinkType inRightPower, EVOnDelete inOnDelete);

		IVLink CreateBinaryLink(string inLinkName, IVTable inLeftTable, IVTable inRightTable, EVLinkType inLeftPower, EVLinkType inRightPower, EVOnDelete inOnDelete, EVStorageType inStorage);

		IVLink CreateBinaryLink(string inLinkName, IVTable inLeftTable, IVTable inRightTable, EVLinkType inLeftPower, EVLinkType inRightPower, EVOnDelete inOnDelete, EVStorageType inStorage, [MarshalAs(UnmanagedType.U1)] bool inTemporary);

		/// <summary>
		/// CreateForeignKeyLink takes the key field before the pointer field; its overloads add a
		/// delete rule, an update rule and a temporary flag.
		/// </summary>
		IVLink CreateForeignKeyLink(string inLinkName, IVField inKeyFiled, IVField inPtrField);

		IVLink CreateForeignKeyLink(string inLinkName, IVField inKeyFiled, IVField inPtrField, EVOnDelete inOnDelete);

		IVLink CreateForeignKeyLink(string inLinkName, IVField inKeyFiled, IVField inPtrField, EVOnDelete inOnDelete, EVOnUpdate inOnUpdate);

		IVLink CreateForeignKeyLink(string inLinkName, IVField inKeyFiled, IVField inPtrField, EVOnDelete inOnDelete, EVOnUpdate inOnUpdate, [MarshalAs(UnmanagedType.U1)] bool inTemporary);

		/// <summary>
		/// Tables and links are looked up by name or by uint index; TableCount and LinkCount give
		/// how many of each there are.
		/// </summary>
		IVTable Table(string name);

		IVTable Table(uint inIndex);

		IVLink Link(string name);

		IVLink Link(uint inIndex);

		void DropLink(IVLink inLink);

		/// <summary>
		/// These SQL overloads match IVConnection's in name, parameter order and return type.
		/// </summary>
		IVCursor SqlSelect(string inQuery);

		IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation);

		IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType);

		IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection);

		IVCursor SqlSelect(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection, object[] inBinds);

		uint SqlExecute(string inQuery);

		uint SqlExecute(string inQuery, object[] inBinds);

		IVQueryResult SqlQuery(string inQuery);

		IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation);

		IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType);

		IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection);

		IVQueryResult SqlQuery(string inQuery, EVCursorLocation inCursorLocation, EVLockType inLockType, EVCursorDirection inDirection, object[] inBinds);

		void Flush();

		/// <summary>
		/// UseEncryptionKey, Encrypt, Decrypt and ChangeEncryptionKey each have an overload that
		/// adds an EVDataKind as the last argument.
		/// </summary>
		void UseEncryptionKey(string inKey);

		void UseEncryptionKey(string inKey, EVDataKind inForData);

		[return: MarshalAs(UnmanagedType.U1)]
		bool RequiresEncryptionKey();

		void Encrypt(string inKey);

		void Encrypt(string inKey, EVDataKind inForData);

		void Decrypt(string inKey);

		void Decrypt(string inKey, EVDataKind inForData);

		void ChangeEncryptionKey(string inKey1, string inKey2);

		void ChangeEncryptionKey(string inKey1, string inKey2, EVDataKind inForData);

		/// <summary>
		/// Dump overloads add a data kind, a format flag and an encoding. LoadDump takes a path, a
		/// string inNewDB and the dump type, with an optional encoding.
		/// </summary>
		void Dump(string inPath, EVDumpType inType);

		void Dump(string inPath, EVDumpType inType, EVDataKind inDumpData);

		void Dump(string inPath, EVDumpType inType, EVDataKind inDumpData, [MarshalAs(UnmanagedType.U1)] bool inFormatDump);

		void Dump(string inPath, EVDumpType inType, EVDataKind inDumpData, [MarshalAs(UnmanagedType.U1)] bool inFormatDump, string inEncoding);

		void LoadDump(string inPath, string inNewDB, EVDumpType inType);

		void LoadDump(string inPath, string inNewDB, EVDumpType inType, string inEncoding);

		/// <summary>
		/// Index styles are created and fetched by name and dropped by object.
		/// </summary>
		IVIndexStyle CreateIndexStyle(string inStyleName);

		void DropIndexStyle(IVIndexStyle inIndexStyle);

		IVIndexStyle IndexStyle(string inStyleName);

		/// <summary>
		/// ConnectionVariable takes plain ints, so enum members need a cast. For example,
		/// (int)EVConnectionVariable.kFilesTransferMode is 0 and
		/// (int)EVConnectionVariableValue.kLocal is 1.
		/// </summary>
		void ConnectionVariable(int inAttr, int inAttrValue);

		int ConnectionVariable(int inAttr);

		/// <summary>
		/// Diagnose returns an int; its overloads add a verbosity level and then a path string.
		/// </summary>
		int Diagnose();

		int Diagnose(EVVerboseLevel inVerboseLevel);

		int Diagnose(EVVerboseLevel inVerboseLevel, string inPath);

		/// <summary>
		/// The getter and setter for the native I_Database pointer need an unsafe context.
		/// </summary>
		unsafe I_Database* __getInternalPointer();

		unsafe void __setInternalPointer(I_Database* inDB);
	}
}
