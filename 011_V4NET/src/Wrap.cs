using fbl;
using FBL;

namespace V4NET
{
	/// <summary>
	/// Finds or makes the one wrapper object of an engine object, and reaches the engine object behind a wrapper.
	/// </summary>
	internal static unsafe class Wrap
	{
		/// <summary>
		/// Null in gives null. The result is read back from Wrapper rather than t, so it is null if
		/// binding the new wrapper does not record it there.
		/// </summary>
		public static VTable Table(TableData inTable)
		{
			if (inTable == null) return null;
			if (inTable.Wrapper == null) { var t = new VTable(); t.__setInternalPointer(inTable.Ptr); }
			return (VTable)inTable.Wrapper;
		}

		/// <summary>
		/// Unlike Table, Link and Style, a new wrapper is returned directly. The field type picks
		/// the subclass: sound and movie share VBLOB, long double and decimal share VDouble, and an
		/// unlisted type gets a plain VField.
		/// </summary>
		public static VField Field(FieldData inField)
		{
			if (inField == null) return null;
			if (inField.Wrapper != null) return (VField)inField.Wrapper;
			I_Field* p = inField.Ptr;
			VField f;
			switch (inField.Type)
			{
				case EVFieldType.kTypeString: case EVFieldType.kTypeVarChar: f = new VString(); break;
				case EVFieldType.kTypeText: f = new VText(); break;
				case EVFieldType.kTypeBLOB: case EVFieldType.kTypeSound: case EVFieldType.kTypeMovie: f = new VBLOB(); break;
				case EVFieldType.kTypePicture: f = new VPicture(); break;
				case EVFieldType.kTypeFixedBinary: case EVFieldType.kTypeVarBinary: f = new VBinaryLink(); break;
				case EVFieldType.kTypeDate: f = new VDate(); break;
				case EVFieldType.kTypeTime: f = new VTime(); break;
				case EVFieldType.kTypeDateTime: case EVFieldType.kTypeTimeStamp: f = new VDateTime(); break;
				case EVFieldType.kTypeFloat: f = new VFloat(); break;
				case EVFieldType.kTypeDouble: case EVFieldType.kTypeLDouble: case EVFieldType.kTypeDecimal: f = new VDouble(); break;
				case EVFieldType.kTypeObjectPtr: f = new VObjectPtr(); break;
				default: f = new VField(); break;
			}
			f.__setInternalPointer(p);
			return f;
		}

		public static VLink Link(LinkData inLink)
		{
			if (inLink == null) return null;
			if (inLink.Wrapper == null)
			{
				// Only the kRdbRelation kind gets a plain VLink; every other kind gets VLink2.
				VLink l = inLink.Kind != EVLinkKind.kRdbRelation ? new VLink2() : new VLink();
				l.__setInternalPointer_Link(inLink.Ptr, true);
			}
			return (VLink)inLink.Wrapper;
		}

		/// <summary>
		/// Each call makes a new wrapper; sets are not looked up through Wrapper.
		/// </summary>
		public static VBitSet BitSet(SetData inSet) => inSet == null ? null : new VBitSet(inSet.BitPtr);
		public static VArraySet ArraySet(SetData inSet) => inSet == null ? null : new VArraySet(inSet.ArrayPtr);

		/// <summary>
		/// There is no null check, so a null inCursor throws NullReferenceException. Each call
		/// makes a new VCursor.
		/// </summary>
		public static VCursor Cursor(CursorData inCursor)
		{
			var c = new VCursor();
			c.__setInternalPointer(inCursor.Ptr);
			return c;
		}

		public static VIndexStyle Style(IndexStyleData inStyle)
		{
			if (inStyle == null) return null;
			if (inStyle.Wrapper == null) { var s = new VIndexStyle(); s.__setInternalPointer(inStyle.Ptr); }
			return (VIndexStyle)inStyle.Wrapper;
		}

		/// <summary>
		/// A null wrapper gives null; a wrapper whose pointer is null throws VException with
		/// kNotOpen.
		/// </summary>
		public static TableData Of(IVTable inTable) => inTable == null ? null : Bound(inTable.__getInternalPointer())->D;
		public static FieldData Of(IVField inField) => inField == null ? null : Bound(inField.__getInternalPointer())->D;
		public static SetData Of(IVSet inSet) => inSet == null ? null : Bound(inSet.__getInternalPointer())->D;
		public static SetData Of(IVBitSet inSet) => inSet == null ? null : Bound(inSet.__getInternalPointer_VBitSet())->D;
		public static SetData Of(IVArraySet inSet) => inSet == null ? null : Bound(inSet.__getInternalPointer_VArraySet())->D;
		public static DbData Of(IVDatabase inDb) => inDb == null ? null : Bound(inDb.__getInternalPointer())->D;
		public static LinkData Of(IVLink inLink) => inLink == null ? null : Bound(inLink.__getInternalPointer_Link())->D;
		/// <summary>
		/// If inLink does not also implement IVLink, the as cast yields null, and so does the
		/// result.
		/// </summary>
		public static LinkData Of(IVLink2 inLink) => Of(inLink as IVLink);

		/// <summary>A wrapper whose engine object is gone (closed or dropped) has a null pointer.</summary>
		public static T* Bound<T>(T* inPtr) where T : unmanaged =>
			inPtr != null ? inPtr : throw new VException(VStatus.kNotOpen, "The object is not bound to the engine");
	}
}
