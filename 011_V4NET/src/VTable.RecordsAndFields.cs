using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using fbl;
using FBL;

namespace V4NET
{
	public unsafe partial class VTable
	{
		internal TableData D => Wrap.Bound(mpTable)->D;

		public virtual void __setInternalPointer(I_Table* inTable)
		{
			mpTable = inTable;
			// The table data points back at this wrapper, and a null pointer only clears mpTable.
			if (inTable != null) inTable->D.Wrapper = this;
		}

		/// <summary>
		/// This returns the wrapper registered on the database data. If that wrapper is not an
		/// IVDatabase, the cast throws InvalidCastException.
		/// </summary>
		public virtual IVDatabase Database => (IVDatabase)D.Db.Wrapper;
		/// <summary>
		/// The count is cast to ushort, so more than 65535 fields would wrap around.
		/// </summary>
		public virtual ushort FieldCount => (ushort)D.Fields.Count;
		public virtual int ID => D.ID;
		public virtual bool IndexChanges { get => D.IndexChanges; set => D.IndexChanges = value; }
		public virtual bool IsEncrypted => D.Db.IsEncrypted;
		/// <summary>
		/// LinkCount is recounted on each call, and Link(uint) uses it as its upper bound.
		/// </summary>
		public virtual uint LinkCount => (uint)D.Links.Count();
		/// <summary>
		/// An unset table locale falls back to the database's locale.
		/// </summary>
		public virtual string LocaleName { get => D.LocaleName ?? D.Db.LocaleName; set => D.LocaleName = value; }
		public virtual uint MaxRecordCount { get => D.MaxRecordCount; set => D.MaxRecordCount = value; }
		public virtual bool RecordExists(uint inRecID) => D.RecordExists(inRecID);

		/// <summary>Setting RecID loads that record into the fields; VException when there is none.</summary>
		public virtual uint RecID
		{
			get => D.RecID;
			set { if (!D.Load(value)) throw new VException(VStatus.kNotFound, "No record " + value + " in " + D.Name); }
		}

		public virtual uint RecordCount => D.RecordCount;
		/// <summary>
		/// This reports D.MaxRecID rather than the count of stored records that RecordCount gives.
		/// </summary>
		public virtual uint PhysicalRecordCount => D.MaxRecID;
		public virtual string Name { get => D.Name; set => D.Rename(value); }
		public virtual string StorageEncoding { get => D.StorageEncoding ?? D.Db.StorageEncoding; set => D.StorageEncoding = value; }

		public virtual void CollationAttribute(EVColAttribute inAttr, EVColAttributeValue inAttrValue) => D.Collation[inAttr] = inAttrValue;
		/// <summary>
		/// The lookup order is the table's own attribute, then the database's attribute, then
		/// kDefault.
		/// </summary>
		public virtual EVColAttributeValue CollationAttribute(EVColAttribute inAttr) =>
			D.Collation.TryGetValue(inAttr, out var v) ? v : D.Db.Collation.TryGetValue(inAttr, out v) ? v : EVColAttributeValue.kDefault;

		public virtual IVBitSet SelectAllRecords() => Wrap.BitSet(D.SelectAll());
		/// <summary>
		/// This builds an empty bit set without touching the table's records.
		/// </summary>
		public virtual IVBitSet SelectNoneRecords() => Wrap.BitSet(new SetData(true, new uint[0]));

		/// <summary>Each entry is a sort key: an IVField (ascending), or a DictionaryEntry / KeyValuePair of IVField and bool ascending.</summary>
		public virtual IVArraySet Sort(IVSet inSet, ArrayList inPairs)
		{
			var keys = new List<KeyValuePair<FieldData, bool>>();
			// A bare field sorts ascending. A DictionaryEntry value goes through
			// Convert.ToBoolean, so "true" or 1 also work, and its key must be an IVField or the
			// cast throws. A KeyValuePair must be typed exactly as IVField and bool; any other
			// entry throws kWrongArgument.
			foreach (object o in inPairs)
			{
				if (o is IVField f) keys.Add(new KeyValuePair<FieldData, bool>(Wrap.Of(f), true));
				else if (o is DictionaryEntry de) keys.Add(new KeyValuePair<FieldData, bool>(Wrap.Of((IVField)de.Key), Convert.ToBoolean(de.Value)));
				else if (o is KeyValuePair<IVField, bool> kv) keys.Add(new KeyValuePair<FieldData, bool>(Wrap.Of(kv.Key), kv.Value));
				else throw new VException(VStatus.kWrongArgument, "A sort key must be a field or a field/ascending pair");
			}
			return Wrap.ArraySet(D.Sort(Wrap.Of(inSet), keys));
		}

		public virtual IVArraySet Sort(IVSet inSet, IVField inField) => Sort(inSet, inField, true);
		public virtual IVArraySet Sort(IVSet inSet, IVField inField, bool inAscending) =>
			Wrap.ArraySet(D.Sort(Wrap.Of(inSet), new[] { new KeyValuePair<FieldData, bool>(Wrap.Of(inField), inAscending) }));

		/// <summary>
		/// Names match without regard to case, so "orders" finds a link named "Orders". The first
		/// match wins.
		/// </summary>
		public virtual IVLink Link(string inName) =>
			Wrap.Link(D.Links.FirstOrDefault(l => string.Equals(l.Name, inName, StringComparison.OrdinalIgnoreCase)))
			?? throw new VException(VStatus.kNotFound, "No link " + inName + " at table " + D.Name);
		/// <summary>
		/// The index is 1-based: 1 is the first link, and 0 or values past LinkCount throw
		/// kNotFound.
		/// </summary>
		public virtual IVLink Link(uint inIndex) =>
			inIndex >= 1 && inIndex <= LinkCount ? Wrap.Link(D.Links.ElementAt((int)inIndex - 1)) : throw new VException(VStatus.kNotFound, "No link " + inIndex + " at table " + D.Name);

		public virtual IVField Field(string inName) =>
			Wrap.Field(D.Field(inName)) ?? throw new VException(VStatus.kNotFound, "No field " + inName + " in table " + D.Name);
		public virtual IVField Field(uint inIndex) => Wrap.Field(D.Field(inIndex));

		public virtual void SetBlank() => D.SetBlank();
		public virtual void SetBlank(EVValueAccess inAccess) => D.SetBlank();
		public virtual uint AddRecord() => D.AddRecord();
		public virtual void UpdateRecord() => D.UpdateRecord();
		public virtual void DeleteRecord() => D.DeleteRecord();
		/// <summary>
		/// Passing null here means no set was given, as opposed to the overload that takes a set.
		/// </summary>
		public virtual void DeleteAllRecords() => D.DeleteAll(null);
		public virtual void DeleteAllRecords(IVSet inSet) => D.DeleteAll(Wrap.Of(inSet));
		public virtual void UpdateAllRecords() => D.UpdateAll(null);
		public virtual void UpdateAllRecords(IVSet inSet) => D.UpdateAll(Wrap.Of(inSet));
		public virtual bool FirstRecord() => D.First();
		public virtual bool LastRecord() => D.Last();
		public virtual bool NextRecord() => D.Next();
		public virtual bool PrevRecord() => D.Prev();

		/// <summary>SQLite writes each change at once: nothing is held back to flush.</summary>
		public virtual void Flush() { }

		// The stand-in engine keeps one key per database: the table's key calls act on its database.
		public virtual void UseEncryptionKey(string inKey) => D.Db.UseKey(inKey, EVDataKind.kRecordsOnly);
		public virtual bool RequiresEncryptionKey() => D.Db.RequiresKey;
		public virtual void Encrypt(string inKey) => D.Db.Encrypt(inKey, EVDataKind.kRecordsOnly);
		public virtual void Decrypt(string inKey) => D.Db.Decrypt(inKey, EVDataKind.kRecordsOnly);
		public virtual void ChangeEncryptionKey(string inKey1, string inKey2) => D.Db.ChangeKey(inKey1, inKey2, EVDataKind.kRecordsOnly);

		public virtual void Dump(string inPath, EVDumpType inType, EVDataKind inDumpData) => Dump(inPath, inType, inDumpData, false, null);
		public virtual void Dump(string inPath, EVDumpType inType, EVDataKind inDumpData, bool inFormatDump) => Dump(inPath, inType, inDumpData, inFormatDump, null);
		/// <summary>
		/// The dump goes through the database but is limited to this one table.
		/// </summary>
		public virtual void Dump(string inPath, EVDumpType inType, EVDataKind inDumpData, bool inFormatDump, string inEncoding) =>
			D.Db.Dump(inPath, inType, inDumpData, inFormatDump, inEncoding, new[] { D });
		public virtual void LoadDump(string inPath, EVDumpType inType) => LoadDump(inPath, inType, null);
		/// <summary>
		/// The database loads the dump with this table as its target.
		/// </summary>
		public virtual void LoadDump(string inPath, EVDumpType inType, string inEncoding) => D.Db.LoadDump(inPath, inType, inEncoding, D);

		public virtual void DropField(IVField inFld)
		{
			FieldData f = Wrap.Of(inFld);
			// The field data is dropped first, and then its registered wrapper is detached so that
			// VField no longer points at the dropped field. A field without a wrapper skips that
			// step.
			D.DropField(f);
			((VField)f.Wrapper)?.__setInternalPointer(null);
		}

		public virtual IVField ChangeType(IVField inFld, EVFieldType inNewType, int inParam)
		{
			FieldData f = Wrap.Of(inFld);
			// The new field data comes back as a different IVField, and the old wrapper is
			// detached. Callers must switch to the returned field, unlike with MethodText, which
			// keeps the same wrapper.
			FieldData n = D.ChangeType(f, inNewType, inParam);
			((VField)f.Wrapper)?.__setInternalPointer(null);
			return Wrap.Field(n);
		}

		/// <summary>
		/// Precision, scale and target default to 0, 0 and null. Only the float, double and
		/// ObjectPtr creators pass other values.
		/// </summary>
		IVField NewField(string inName, EVFieldType inType, int inParam, EVFlag inFlags, string inMethod, short inPrecision = 0, short inScale = 0, TableData inTarget = null) =>
			Wrap.Field(D.AddField(inName, inType, inParam, inFlags, inMethod, inPrecision, inScale, inTarget));

		public virtual IVField CreateBooleanField(string inName) => CreateBooleanField(inName, EVFlag.fNone, null);
		public virtual IVField CreateBooleanField(string inName, EVFlag inFlags) => CreateBooleanField(inName, inFlags, null);
		public virtual IVField CreateBooleanField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeBoolean, 0, inFlags, inMethod);

		public virtual IVField CreateByteField(string inName) => CreateByteField(inName, EVFlag.fNone, null);
		public virtual IVField CreateByteField(string inName, EVFlag inFlags) => CreateByteField(inName, inFlags, null);
		public virtual IVField CreateByteField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeByte, 0, inFlags, inMethod);

		public virtual IVField CreateShortField(string inName) => CreateShortField(inName, EVFlag.fNone, null);
		public virtual IVField CreateShortField(string inName, EVFlag inFlags) => CreateShortField(inName, inFlags, null);
		public virtual IVField CreateShortField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeShort, 0, inFlags, inMethod);

		public virtual IVField CreateUShortField(string inName) => CreateUShortField(inName, EVFlag.fNone, null);
		public virtual IVField CreateUShortField(string inName, EVFlag inFlags) => CreateUShortField(inName, inFlags, null);
		public virtual IVField CreateUShortField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeUShort, 0, inFlags, inMethod);

		public virtual IVField CreateMediumField(string inName) => CreateMediumField(inName, EVFlag.fNone, null);
		public virtual IVField CreateMediumField(string inName, EVFlag inFlags) => CreateMediumField(inName, inFlags, null);
		public virtual IVField CreateMediumField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeMedium, 0, inFlags, inMethod);

		public virtual IVField CreateUMediumField(string inName) => CreateUMediumField(inName, EVFlag.fNone, null);
		public virtual IVField CreateUMediumField(string inName, EVFlag inFlags) => CreateUMediumField(inName, inFlags, null);
		public virtual IVField CreateUMediumField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeUMedium, 0, inFlags, inMethod);

		public virtual IVField CreateLongField(string inName) => CreateLongField(inName, EVFlag.fNone, null);
		public virtual IVField CreateLongField(string inName, EVFlag inFlags) => CreateLongField(inName, inFlags, null);
		public virtual IVField CreateLongField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeLong, 0, inFlags, inMethod);

		public virtual IVField CreateULongField(string inName) => CreateULongField(inName, EVFlag.fNone, null);
		public virtual IVField CreateULongField(string inName, EVFlag inFlags) => CreateULongField(inName, inFlags, null);
		public virtual IVField CreateULongField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeULong, 0, inFlags, inMethod);

		public virtual IVField CreateLLongField(string inName) => CreateLLongField(inName, EVFlag.fNone, null);
		public virtual IVField CreateLLongField(string inName, EVFlag inFlags) => CreateLLongField(inName, inFlags, null);
		public virtual IVField CreateLLongField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeLLong, 0, inFlags, inMethod);

		public virtual IVField CreateULLongField(string inName) => CreateULLongField(inName, EVFlag.fNone, null);
		public virtual IVField CreateULLongField(string inName, EVFlag inFlags) => CreateULLongField(inName, inFlags, null);
		public virtual IVField CreateULLongField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeULLong, 0, inFlags, inMethod);

		public virtual IVField CreateDateField(string inName) => CreateDateField(inName, EVFlag.fNone, null);
		public virtual IVField CreateDateField(string inName, EVFlag inFlags) => CreateDateField(inName, inFlags, null);
		public virtual IVField CreateDateField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeDate, 0, inFlags, inMethod);

		public virtual IVField CreateTimeField(string inName) => CreateTimeField(inName, EVFlag.fNone, null);
		public virtual IVField CreateTimeField(string inName, EVFlag inFlags) => CreateTimeField(inName, inFlags, null);
		public virtual IVField CreateTimeField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeTime, 0, inFlags, inMethod);

		public virtual IVField CreateDateTimeField(string inName) => CreateDateTimeField(inName, EVFlag.fNone, null);
		public virtual IVField CreateDateTimeField(string inName, EVFlag inFlags) => CreateDateTimeField(inName, inFlags, null);
		public virtual IVField CreateDateTimeField(string inName, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeDateTime, 0, inFlags, inMethod);
		/// <summary>
		/// Binary fields always get fNone and no method expression. inMaxLength goes in as the type
		/// parameter.
		/// </summary>
		public virtual IVField CreateFixedBinaryField(string inName, int inMaxLength) => NewField(inName, EVFieldType.kTypeFixedBinary, inMaxLength, EVFlag.fNone, null);
		public virtual IVField CreateVarBinaryField(string inName, int inMaxLength) => NewField(inName, EVFieldType.kTypeVarBinary, inMaxLength, EVFlag.fNone, null);
		public virtual IVField CreateStringField(string inName, int inMaxLength, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeString, inMaxLength, inFlags, inMethod);
		public virtual IVField CreateVarCharField(string inName, int inMaxLength, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeVarChar, inMaxLength, inFlags, inMethod);
		/// <summary>
		/// BLOB and Picture fields are always nullable. The segment size is cast to int, so values
		/// above int.MaxValue turn negative.
		/// </summary>
		public virtual IVField CreateBLOBField(string inName, uint inSegmentSize, bool inCompressed) =>
			NewField(inName, EVFieldType.kTypeBLOB, (int)inSegmentSize, EVFlag.fNullable | (inCompressed ? EVFlag.fCompressed : EVFlag.fNone), null);
		public virtual IVField CreatePictureField(string inName, uint inSegmentSize, bool inCompressed) =>
			NewField(inName, EVFieldType.kTypePicture, (int)inSegmentSize, EVFlag.fNullable | (inCompressed ? EVFlag.fCompressed : EVFlag.fNone), null);
		public virtual IVField CreateTextField(string inName, uint inSegmentSize, EVFlag inFlags, string inMethod) => NewField(inName, EVFieldType.kTypeText, (int)inSegmentSize, inFlags, inMethod);

		public virtual IVField CreateObjectPtrField(string inName, IVTable inTarget, EVOnDelete inOnDeletion, EVFlag inFlags) =>
			CreateObjectPtrField(inName, inTarget.Name + "s", inTarget, inOnDeletion, inFlags);

		/// <summary>The field is the link: its values are RecIDs of the target table; the link carries the field's name.</summary>
		public virtual IVField CreateObjectPtrField(string inName, string inLinkName, IVTable inTarget, EVOnDelete inOnDeletion, EVFlag inFlags)
		{
			TableData target = Wrap.Of(inTarget);
			// fNullable is always added, so a pointer may be empty whatever flags are passed. The
			// target table is stored on the field.
			FieldData f = D.AddField(inName, EVFieldType.kTypeObjectPtr, 0, inFlags | EVFlag.fNullable, null, 0, 0, target);
			// PtrField ties the link to this field, and this table is set as its owner.
			D.Db.AddLink(new LinkData(D.Db, inName, EVLinkKind.kObjectPtr, target, D) { PtrField = f, OnDelete = inOnDeletion, Owner = D });
			return Wrap.Field(f);
		}

		/// <summary>
		/// Precision and scale are passed through only for float and double fields.
		/// </summary>
		public virtual IVField CreateFloatField(string inName, EVFlag inFlags, string inMethod, short inPrecision, short inScale) =>
			NewField(inName, EVFieldType.kTypeFloat, 0, inFlags, inMethod, inPrecision, inScale);
		public virtual IVField CreateDoubleField(string inName, EVFlag inFlags, string inMethod, short inPrecision, short inScale) =>
			NewField(inName, EVFieldType.kTypeDouble, 0, inFlags, inMethod, inPrecision, inScale);
	}
}
