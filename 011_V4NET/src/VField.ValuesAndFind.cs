using System;
using System.Linq;
using System.Text.RegularExpressions;
using fbl;
using FBL;

namespace V4NET
{
	public unsafe partial class VField
	{
		public VField(I_Field* inField)
		{
			__setInternalPointer(inField);
		}

		internal FieldData D => Wrap.Bound(mpField)->D;

		public virtual void __setInternalPointer(I_Field* inField)
		{
			mpField = inField;
			// The field data points back at this wrapper. A null pointer only clears mpField and
			// leaves the field data as it was.
			if (inField != null) inField->D.Wrapper = this;
		}

		/// <summary>
		/// A non-null default is converted to the field's type before it is stored, and null clears
		/// the default without any conversion.
		/// </summary>
		public virtual object DefaultValue { get => D.DefaultValue; set => D.DefaultValue = value == null ? null : D.Convert(value); }
		public virtual int ID => D.ID;
		public virtual IVIndexStyle IndexStyle
		{
			get => Wrap.Style(D.Style);
			// A null style clears the field's style. Otherwise the style data is reached through
			// the given style's internal pointer.
			set => D.Style = value == null ? null : Wrap.Bound(value.__getInternalPointer_FBL_IndexStyle())->D;
		}
		/// <summary>
		/// A field with no table, such as a cursor field, never reports itself as encrypted.
		/// Otherwise the answer comes from the table's database.
		/// </summary>
		public virtual bool IsEncrypted => D.Table != null && D.Table.Db.IsEncrypted;
		public virtual bool IsMethod => D.IsMethod;
		public virtual bool IsNullable { get => D.Nullable; set => D.SetFlag(EVFlag.fNullable, value); }
		public virtual bool IsIndexed { get => (D.Flags & EVFlag.fIndexed) != 0; set => D.SetFlag(EVFlag.fIndexed, value); }
		public virtual bool IsUnique { get => (D.Flags & EVFlag.fUnique) != 0; set => D.SetFlag(EVFlag.fUnique, value); }
		/// <summary>
		/// An unset locale falls back to the database's locale. A field with no table and no locale
		/// of its own yields null.
		/// </summary>
		public virtual string LocaleName { get => D.LocaleName ?? D.Table?.Db.LocaleName; set => D.LocaleName = value; }
		/// <summary>
		/// This uses the same fallback as LocaleName, applied to the storage encoding.
		/// </summary>
		public virtual string StorageEncoding { get => D.StorageEncoding ?? D.Table?.Db.StorageEncoding; set => D.StorageEncoding = value; }
		public virtual string Name { get => D.Name; set => D.Rename(value); }
		public virtual IVTable Table => Wrap.Table(D.Table);
		public virtual EVFieldType Type => D.Type;
		/// <summary>
		/// This cuts the "kType" prefix from the enum name, so kTypeString gives "String". It
		/// relies on every EVFieldType name beginning with that prefix.
		/// </summary>
		public virtual string TypeString => D.Type.ToString().Substring("kType".Length);

		/// <summary>Setting the expression rebuilds the computed column; the field keeps its wrapper.</summary>
		public virtual string MethodText
		{
			get => D.Method;
			set
			{
				// The old data is kept because its name, type, flags, precision, scale and target
				// are read again to build the new field.
				FieldData old = D;
				// The new field reuses the old name, so the old field is dropped before the new
				// one is added.
				old.Table.DropField(old);
				// fMethod is removed from the copied flags, and the new expression is passed on
				// its own. The same VField is repointed at the new field data.
				__setInternalPointer(old.Table.AddField(old.Name, old.Type, old.Param, old.Flags & ~EVFlag.fMethod, value, old.Precision, old.Scale, old.Target).Ptr);
			}
		}

		public virtual void CollationAttribute(EVColAttribute inAttr, EVColAttributeValue inAttrValue) => D.Collation[inAttr] = inAttrValue;
		/// <summary>
		/// The lookup order is the field's own attribute, then the table's attribute, then kDefault
		/// for a field with no table.
		/// </summary>
		public virtual EVColAttributeValue CollationAttribute(EVColAttribute inAttr) =>
			D.Collation.TryGetValue(inAttr, out var v) ? v : D.Table != null ? ((VTable)Table).CollationAttribute(inAttr) : EVColAttributeValue.kDefault;

		public virtual bool IsNull
		{
			get => D.Value == null;
			// Setting true stores null. Setting false fills a null field with its type's zero
			// value and leaves a field that already holds a value unchanged.
			set { if (value) D.SetValue(null); else if (D.Value == null) D.SetValue(D.Zero()); }
		}

		public virtual object Value { get => D.Value; set => D.SetValue(value); }
		public virtual void SetBlank() => D.Value = D.BlankValue();
		public virtual string GetString() => D.GetString();
		public virtual void SetString(string inStr) => D.SetString(inStr);

		// The stand-in engine keeps one key per database: the field's key calls act on its table's database.
		DbData Db => D.Table?.Db ?? throw new VException(VStatus.kNotSupported, "Cursor fields have no encryption key");
		/// <summary>
		/// A field with no table throws kNotSupported from Db, so all five key calls fail the same
		/// way. Each call uses kRecordsOnly.
		/// </summary>
		public virtual void UseEncryptionKey(string inKey) => Db.UseKey(inKey, EVDataKind.kRecordsOnly);
		public virtual bool RequiresEncryptionKey() => Db.RequiresKey;
		public virtual void Encrypt(string inKey) => Db.Encrypt(inKey, EVDataKind.kRecordsOnly);
		public virtual void Decrypt(string inKey) => Db.Decrypt(inKey, EVDataKind.kRecordsOnly);
		public virtual void ChangeEncryptionKey(string inKey1, string inKey2) => Db.ChangeKey(inKey1, inKey2, EVDataKind.kRecordsOnly);

		//--- Find functions --------------------------------------------------------------
		public virtual bool ValueExists(object inValue, ref uint outCount) => ValueExists(inValue, ref outCount, null, EVSearch.kPreferIndexed);
		public virtual bool ValueExists(object inValue, ref uint outCount, IVBitSet inSelection) => ValueExists(inValue, ref outCount, inSelection, EVSearch.kPreferIndexed);
		public virtual bool ValueExists(object inValue, ref uint outCount, IVBitSet inSelection, EVSearch inSearchPref)
		{
			// outCount is overwritten with the number of matches in the selection, not added to.
			outCount = (uint)D.Find(D.Equal(inValue), Wrap.Of(inSelection)).Items.Count;
			return outCount > 0;
		}
		public virtual bool ValueExists(object inValue) => ValueExists(inValue, null, EVSearch.kPreferIndexed);
		public virtual bool ValueExists(object inValue, IVBitSet inSelection) => ValueExists(inValue, inSelection, EVSearch.kPreferIndexed);
		public virtual bool ValueExists(object inValue, IVBitSet inSelection, EVSearch inSearchPref)
		{
			// The count is computed and thrown away; only whether it is above zero is returned.
			uint n = 0;
			return ValueExists(inValue, ref n, inSelection, inSearchPref);
		}

		public virtual IVBitSet FindValue(object inValue) => FindValue(inValue, null, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindValue(object inValue, IVBitSet inSelection) => FindValue(inValue, inSelection, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindValue(object inValue, IVBitSet inSelection, EVSearch inSearchPref) =>
			Wrap.BitSet(D.Find(D.Equal(inValue), Wrap.Of(inSelection)));

		public virtual IVArraySet FindValueAsArraySet(object inValue) => FindValueAsArraySet(inValue, null, 0, EVSearch.kPreferIndexed);
		public virtual IVArraySet FindValueAsArraySet(object inValue, IVBitSet inSelection) => FindValueAsArraySet(inValue, inSelection, 0, EVSearch.kPreferIndexed);
		public virtual IVArraySet FindValueAsArraySet(object inValue, IVBitSet inSelection, uint inMaxCount) => FindValueAsArraySet(inValue, inSelection, inMaxCount, EVSearch.kPreferIndexed);
		public virtual IVArraySet FindValueAsArraySet(object inValue, IVBitSet inSelection, uint inMaxCount, EVSearch inSearchPref) =>
			Wrap.ArraySet(D.Find(D.Equal(inValue), Wrap.Of(inSelection), true, inMaxCount));

		public virtual IVBitSet FindNotValue(object inValue, IVBitSet inSelection, EVSearch inSearchPref)
		{
			var eq = D.Equal(inValue);
			// The equality test is built once, outside the lambda, and is negated for each value.
			return Wrap.BitSet(D.Find(x => !eq(x), Wrap.Of(inSelection)));
		}

		public virtual uint FindSingleValue(object inValue) => FindSingleValue(inValue, null, EVSearch.kPreferIndexed);
		public virtual uint FindSingleValue(object inValue, IVBitSet inSelection) => FindSingleValue(inValue, inSelection, EVSearch.kPreferIndexed);
		/// <summary>The RecID of the first record holding the value, 0 when none does.</summary>
		public virtual uint FindSingleValue(object inValue, IVBitSet inSelection, EVSearch inSearchPref) =>
			D.Find(D.Equal(inValue), Wrap.Of(inSelection), true, 1).Items.FirstOrDefault();

		public virtual IVBitSet FindRange(bool inLeftInclude, object inLeftValue, object inRightValue, bool inRightInclude) =>
			FindRange(inLeftInclude, inLeftValue, inRightValue, inRightInclude, null, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindRange(bool inLeftInclude, object inLeftValue, object inRightValue, bool inRightInclude, IVBitSet inSelection) =>
			FindRange(inLeftInclude, inLeftValue, inRightValue, inRightInclude, inSelection, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindRange(bool inLeftInclude, object inLeftValue, object inRightValue, bool inRightInclude, IVBitSet inSelection, EVSearch inSearchPref) =>
			Wrap.BitSet(D.Find(D.InRange(inLeftInclude, inLeftValue, inRightValue, inRightInclude), Wrap.Of(inSelection)));

		public virtual IVArraySet FindRangeAsArraySet(bool inLeftInclude, object inLeftValue, object inRightValue, bool inRightInclude) =>
			FindRangeAsArraySet(inLeftInclude, inLeftValue, inRightValue, inRightInclude, null, 0, EVSearch.kPreferIndexed);
		public virtual IVArraySet FindRangeAsArraySet(bool inLeftInclude, object inLeftValue, object inRightValue, bool inRightInclude, IVBitSet inSelection) =>
			FindRangeAsArraySet(inLeftInclude, inLeftValue, inRightValue, inRightInclude, inSelection, 0, EVSearch.kPreferIndexed);
		public virtual IVArraySet FindRangeAsArraySet(bool inLeftInclude, object inLeftValue, object inRightValue, bool inRightInclude, IVBitSet inSelection, uint inMaxCount) =>
			FindRangeAsArraySet(inLeftInclude, inLeftValue, inRightValue, inRightInclude, inSelection, inMaxCount, EVSearch.kPreferIndexed);
		public virtual IVArraySet FindRangeAsArraySet(bool inLeftInclude, object inLeftValue, object inRightValue, bool inRightInclude, IVBitSet inSelection, uint inMaxCount, EVSearch inSearchPref) =>
			Wrap.ArraySet(D.Find(D.InRange(inLeftInclude, inLeftValue, inRightValue, inRightInclude), Wrap.Of(inSelection), true, inMaxCount));

		public virtual IVBitSet FindValues(object[] inValues) => FindValues(inValues, null, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindValues(object[] inValues, IVBitSet inSelection) => FindValues(inValues, inSelection, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindValues(object[] inValues, IVBitSet inSelection, EVSearch inSearchPref)
		{
			// One equality test is built per value before the search starts, and a record matches
			// if any test holds. An empty array matches nothing, and a null array makes Select
			// throw ArgumentNullException.
			var tests = inValues.Select(D.Equal).ToList();
			return Wrap.BitSet(D.Find(x => tests.Any(t => t(x)), Wrap.Of(inSelection)));
		}

		public virtual IVBitSet FindDistinct() => FindDistinct(null, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindDistinct(IVBitSet inSelection) => FindDistinct(inSelection, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindDistinct(IVBitSet inSelection, EVSearch inSearchPref) => Wrap.BitSet(D.FindDistinct(Wrap.Of(inSelection)));

		public virtual IVBitSet FindNulls() => FindNulls(null, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindNulls(IVBitSet inSelection) => FindNulls(inSelection, EVSearch.kPreferIndexed);
		/// <summary>
		/// Here a record counts when its stored value is null.
		/// </summary>
		public virtual IVBitSet FindNulls(IVBitSet inSelection, EVSearch inSearchPref) => Wrap.BitSet(D.Find(x => x == null, Wrap.Of(inSelection)));

		public virtual IVBitSet FindNotNulls() => FindNotNulls(null, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindNotNulls(IVBitSet inSelection) => FindNotNulls(inSelection, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindNotNulls(IVBitSet inSelection, EVSearch inSearchPref) => Wrap.BitSet(D.Find(x => x != null, Wrap.Of(inSelection)));

		public virtual IVBitSet FindLike(string inValue, char inEscape, IVBitSet inSelection, EVSearch inSearchPref) =>
			Wrap.BitSet(D.Find(FieldData.Text(FieldData.LikeRegex(inValue, inEscape)), Wrap.Of(inSelection)));

		public virtual IVBitSet FindRegEx(string inValue, IVBitSet inSelection, EVSearch inSearchPref) =>
			Wrap.BitSet(D.Find(FieldData.Text(new Regex(inValue)), Wrap.Of(inSelection)));

		IVBitSet FindText(string inPattern, IVBitSet inSelection) =>
			Wrap.BitSet(D.Find(FieldData.Text(new Regex(inPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline)), Wrap.Of(inSelection)));

		public virtual IVBitSet FindStartsWith(string inValue) => FindStartsWith(inValue, null, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindStartsWith(string inValue, IVBitSet inSelection) => FindStartsWith(inValue, inSelection, EVSearch.kPreferIndexed);
		/// <summary>
		/// Regex.Escape keeps characters such as '.' or '*' in inValue literal, so "a.b" does not
		/// match "axb".
		/// </summary>
		public virtual IVBitSet FindStartsWith(string inValue, IVBitSet inSelection, EVSearch inSearchPref) => FindText("^" + Regex.Escape(inValue), inSelection);

		public virtual IVBitSet FindEndsWith(string inValue) => FindEndsWith(inValue, null, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindEndsWith(string inValue, IVBitSet inSelection) => FindEndsWith(inValue, inSelection, EVSearch.kPreferIndexed);
		/// <summary>
		/// Without Multiline, "$" also matches before a final newline, so a value "ax\n" counts as
		/// ending with "x".
		/// </summary>
		public virtual IVBitSet FindEndsWith(string inValue, IVBitSet inSelection, EVSearch inSearchPref) => FindText(Regex.Escape(inValue) + "$", inSelection);

		public virtual IVBitSet FindContains(string inValue) => FindContains(inValue, null, EVSearch.kPreferIndexed);
		public virtual IVBitSet FindContains(string inValue, IVBitSet inSelection) => FindContains(inValue, inSelection, EVSearch.kPreferIndexed);
		/// <summary>
		/// The pattern has no anchors, so a match anywhere in the text counts. An empty inValue
		/// matches any text value.
		/// </summary>
		public virtual IVBitSet FindContains(string inValue, IVBitSet inSelection, EVSearch inSearchPref) => FindText(Regex.Escape(inValue), inSelection);
	}
}
