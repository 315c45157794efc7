/*
 * Declares a database table: its schema (fields, links, name, encoding, collation), a current
 * record that the navigation calls move, selection and sorting of record sets, encryption, dumping
 * and loading, and the creation, type change and removal of fields. UpdateRecord and DeleteRecord
 * take no record ID, so they act on state the table holds, such as RecID. The field creators come
 * in families whose longer overloads add flags and a method text. String-like and binary fields
 * also need a maximum length, and BLOB-like fields need a segment size.
 */
using System;
using FBL;
using System.Collections;
using System.Runtime.InteropServices;

namespace V4NET
{
	/// <summary>
	/// Summary description for Table.
	/// </summary>
	public unsafe interface IVTable : IDisposable
	{
		IVDatabase Database {get;}

		ushort FieldCount {get;}
		int ID {get;} 
		bool IndexChanges {[return:MarshalAs(UnmanagedType.U1)] get; [param:MarshalAs(UnmanagedType.U1)] set;}
		bool IsEncrypted {[return:MarshalAs(UnmanagedType.U1)] get;}
		uint LinkCount {get;}
		string LocaleName{get;set;}
		uint MaxRecordCount {get;set;}
		[return:MarshalAs(UnmanagedType.U1)]
		bool RecordExists(uint inRecID);
		/// <summary>
		/// RecID is settable, so a caller can position the table directly instead of stepping with
		/// FirstRecord and NextRecord.
		/// </summary>
		uint RecID {get;set;}
		uint RecordCount {get;}
		uint PhysicalRecordCount {get;}
		string Name{get;set;}
		string StorageEncoding{get;set;}

		/// <summary>
		/// CollationAttribute is overloaded as a setter (attribute plus value) and a getter
		/// (attribute only), as on IVField.
		/// </summary>
		void CollationAttribute(EVColAttribute inAttr, EVColAttributeValue inAttrValue);
		EVColAttributeValue CollationAttribute(EVColAttribute inAttr);

		/// <summary>
		/// The IVBitSet results can be passed as the inSelection argument of IVField's find
		/// methods.
		/// </summary>
		IVBitSet SelectAllRecords();
		IVBitSet SelectNoneRecords();

		/// <summary>
		/// inPairs is an untyped ArrayList, so the compiler checks nothing about its elements; the
		/// field overloads sort by a single field instead.
		/// </summary>
		IVArraySet Sort(IVSet inSet, ArrayList inPairs);
		IVArraySet Sort(IVSet inSet, IVField inField);
		IVArraySet Sort(IVSet inSet, IVField inField, [MarshalAs(UnmanagedType.U1)] bool inAscending);

		/// <summary>
		/// Link and Field each look up by name or by index; Field indexes are bounded by FieldCount
		/// and Link indexes by LinkCount.
		/// </summary>
		IVLink Link(string inName);
		IVLink Link(uint inIndex);

		IVField Field(string inName);
		IVField Field(uint inIndex);

		void SetBlank();
		void SetBlank(EVValueAccess inAccess);

		/// <summary>
		/// AddRecord returns the new record's ID as a uint, the same type that RecID and
		/// RecordExists use.
		/// </summary>
		uint AddRecord();
		void UpdateRecord();
		void DeleteRecord();
		/// <summary>
		/// The overloads that take an IVSet limit the operation to the records that set holds.
		/// </summary>
		void DeleteAllRecords();
		void DeleteAllRecords(IVSet inSet);
		void UpdateAllRecords();
		void UpdateAllRecords(IVSet inSet);

		/// <summary>
		/// Each navigation call returns a bool marshalled as one byte, the usual form for a loop
		/// that stops once the call returns false.
		/// </summary>
		[return:MarshalAs(UnmanagedType.U1)] 
		bool FirstRecord();	
		[return:MarshalAs(UnmanagedType.U1)] 
		bool LastRecord(); 
		[return:MarshalAs(UnmanagedType.U1)] 
		bool NextRecord();	
		[return:MarshalAs(UnmanagedType.U1)] 
		bool PrevRecord();

		void Flush();
				
		void UseEncryptionKey(string inKey); // helper
		[return:MarshalAs(UnmanagedType.U1)] 
		bool RequiresEncryptionKey();
		void Encrypt(string inKey);
		void Decrypt(string inKey);
		void ChangeEncryptionKey(string inKey1, string inKey2); // change database encryption key. Re-encrypts database with new encryption key

		/// <summary>
		/// The longer Dump overloads add a format flag and then a text encoding; LoadDump reads a
		/// dump of the given EVDumpType back, with an optional encoding.
		/// </summary>
		void Dump(string inPath, EVDumpType inType, EVDataKind inDumpData);
		void Dump(string inPath, EVDumpType inType, EVDataKind inDumpData, [MarshalAs(UnmanagedType.U1)] bool inFormatDump);
		void Dump(string inPath, EVDumpType inType, EVDataKind inDumpData, [MarshalAs(UnmanagedType.U1)] bool inFormatDump, string inEncoding);
		
		void LoadDump(string inPath, EVDumpType inType);	
		void LoadDump(string inPath, EVDumpType inType, string inEncoding);

		/* Alter Field */
		void DropField(IVField inFld);

		/// <summary>
		/// ChangeType returns a field object for the changed column; inParam carries an extra int
		/// value alongside the new type.
		/// </summary>
		IVField ChangeType(IVField inFld, EVFieldType inNewType, int inParam);

		/// <summary>
		/// Each integer, date and time creator has three overloads: the name only, the name with
		/// EVFlag flags, and both of those plus a method text, which ties to IVField.MethodText and
		/// IsMethod.
		/// </summary>
		IVField CreateBooleanField(string inName);
		IVField CreateBooleanField(string inName, EVFlag inFlags);
		IVField CreateBooleanField(string inName, EVFlag inFlags, string inMethod);

		IVField CreateByteField(string inName);
		IVField CreateByteField(string inName, EVFlag inFlags);
		IVField CreateByteField(string inName, EVFlag inFlags, string inMethod);

		IVField CreateShortField(string inName);
		IVField CreateShortField(string inName, EVFlag inFlags);
		IVField CreateShortField(string inName, EVFlag inFlags, string inMethod);

		IVField CreateUShortField(string inName);
		IVField CreateUShortField(string inName, EVFlag inFlags);
		IVField CreateUShortField(string inName, EVFlag inFlags, string inMethod);

		IVField CreateMediumField(string inName);
		IVField CreateMediumField(string inName, EVFlag inFlags);
		IVField CreateMediumField(string inName, EVFlag inFlags, string inMethod);

		IVField CreateUMediumField(string inName);
		IVField CreateUMediumField(string inName, EVFlag inFlags);
		IVField CreateUMediumField(string inName, EVFlag inFlags, string inMethod);

		IVField CreateLongField(string inName);
		IVField CreateLongField(string inName, EVFlag inFlags);
		IVField CreateLongField(string inName, EVFlag inFlags, string inMethod);

		IVField CreateULongField(string inName);
		IVField CreateULongField(string inName, EVFlag inFlags);
		IVField CreateULongField(string inName, EVFlag inFlags, string inMethod);

		IVField CreateLLongField(string inName);
		IVField CreateLLongField(string inName, EVFlag inFlags);
		IVField CreateLLongField(string inName, EVFlag inFlags, string inMethod);

		IVField CreateULLongField(string inName);
		IVField CreateULLongField(string inName, EVFlag inFlags);
		IVField CreateULLongField(string inName, EVFlag inFlags, string inMethod);

		IVField CreateDateField(string inName);
		IVField CreateDateField(string inName, EVFlag inFlags);
		IVField CreateDateField(string inName, EVFlag inFlags, string inMethod);

		IVField CreateTimeField(string inName);
		IVField CreateTimeField(string inName, EVFlag inFlags);
		IVField CreateTimeField(string inName, EVFlag inFlags, string inMethod);

		IVField CreateDateTimeField(string inName);
		IVField CreateDateTimeField(string inName, EVFlag inFlags);
		IVField CreateDateTimeField(string inName, EVFlag inFlags, string inMethod);

		/// <summary>
		/// The binary, string and varchar creators take an int maximum length, and only the string
		/// and varchar ones add flags and a method text.
		/// </summary>
		IVField CreateFixedBinaryField(string inName, int inMaxLength);

		IVField CreateVarBinaryField(string inName, int inMaxLength);
		IVField CreateStringField(string inName, int inMaxLength);
		IVField CreateStringField(string inName, int inMaxLength, EVFlag inFlags);
		IVField CreateStringField(string inName, int inMaxLength, EVFlag inFlags, string inMethod);
		IVField CreateVarCharField(string inName, int inMaxLength);
		IVField CreateVarCharField(string inName, int inMaxLength, EVFlag inFlags);
		IVField CreateVarCharField(string inName, int inMaxLength, EVFlag inFlags, string inMethod);

		/// <summary>
		/// BLOB and picture creators take a uint segment size and an optional compression flag,
		/// while text creators pair the segment size with flags and a method text.
		/// </summary>
		IVField CreateBLOBField(string inName, uint inSegmentSize, [MarshalAs(UnmanagedType.U1)] bool inCompressed);
		IVField CreateBLOBField(string inName, uint inSegmentSize);

		IVField CreatePictureField(string inName, uint inSegmentSize, [MarshalAs(UnmanagedType.U1)] bool inCompressed);
		IVField CreatePictureField(string inName, uint inSegmentSize);

		IVField CreateTextField(string inName, uint inSegmentSize);
		IVField CreateTextField(string inName, uint inSegmentSize, EVFlag inFlags);
		IVField CreateTextField(string inName, uint inSegmentSize, EVFlag inFlags, string inMethod);

		// Inverse links are always created, names of the inverse links are computed automaticly as target table name + s, 
		IVField CreateObjectPtrField(string inName, IVTable inTarget);
		/// <summary>
		/// These overloads add, in order, the EVOnDelete rule and the flags for a field that points
		/// at records of inTarget.
		/// </summary>
		IVField CreateObjectPtrField(string inName, IVTable inTarget, EVOnDelete inOnDeletion);
		IVField CreateObjectPtrField(string inName, IVTable inTarget, EVOnDelete inOnDeletion, EVFlag inFlags);

		//these are equvalent to previous methods except they let you specify the inverse link name
		// don't use the "" (empty string inLinkName) to mean that inverse links are not created anymore
		IVField CreateObjectPtrField(string inName, string inLinkName, IVTable inTarget, EVOnDelete inOnDeletion, EVFlag inFlags);

		/// <summary>
		/// Float and double creators extend the usual three overloads with a precision and then a
		/// scale, the same short pair that IVFloat exposes.
		/// </summary>
		IVField CreateFloatField(string inName);
		IVField CreateFloatField(string inName, EVFlag inFlags);
		IVField CreateFloatField(string inName, EVFlag inFlags, string inMethod);
		IVField CreateFloatField(string inName, EVFlag inFlags, string inMethod, short inPrecision);
		IVField CreateFloatField(string inName, EVFlag inFlags, string inMethod, short inPrecision, short inScale);
		
		IVField CreateDoubleField(string inName);
		IVField CreateDoubleField(string inName, EVFlag inFlags);
		IVField CreateDoubleField(string inName, EVFlag inFlags, string inMethod);
		IVField CreateDoubleField(string inName, EVFlag inFlags, string inMethod, short inPrecision);
		IVField CreateDoubleField(string inName, EVFlag inFlags, string inMethod, short inPrecision, short inScale);


		#region Hidden interface
		/// <summary>
		/// The hidden pair exposes and replaces the raw native table pointer behind this object.
		/// </summary>
		unsafe fbl.I_Table * __getInternalPointer();
		unsafe void __setInternalPointer(fbl.I_Table * inTable);
		#endregion
	}
}
