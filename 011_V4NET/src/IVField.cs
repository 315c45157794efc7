using System;
using System.Runtime.InteropServices;
using FBL;
using FBL.vsql;

namespace V4NET
{
	/// <summary>
	/// Summary description for Field.
	/// </summary>
	/// 

	public unsafe interface IVField : IDisposable
	{
		/// <summary>
		/// DefaultValue is untyped; the object must suit the field's Type.
		/// </summary>
		object DefaultValue {get; set;}

		int ID {get;}
		/// <summary>
		/// IndexStyle controls how the field's index is built; see IVIndexStyle.
		/// </summary>
		IVIndexStyle IndexStyle {get;set;}

		bool IsEncrypted {[return: MarshalAs(UnmanagedType.U1)] get;}
		/// <summary>
		/// IsMethod is true for fields created with an inMethod expression.
		/// </summary>
		bool IsMethod {[return: MarshalAs(UnmanagedType.U1)] get;}
		bool IsNullable {[return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set;}	
		bool IsIndexed {[return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set;}
		/// <summary>
		/// IsUnique is a separate flag from IsIndexed.
		/// </summary>
		bool IsUnique {[return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set;}
		string LocaleName{get;set;}
		/// <summary>
		/// MethodText holds the expression of a method field.
		/// </summary>
		string MethodText{get;set;}
		string Name{get;set;}
		string StorageEncoding{get;set;}
		IVTable Table {get;}
		EVFieldType Type {get;}
		/// <summary>
		/// TypeString is the readable name for Type.
		/// </summary>
		string TypeString{get;}

		void CollationAttribute(EVColAttribute inAttr, EVColAttributeValue inAttrValue);
		EVColAttributeValue CollationAttribute(EVColAttribute inAttr);

		/// <summary>
		/// IsNull applies to the current record's value, unlike IsNullable, which is a field
		/// property.
		/// </summary>
		bool IsNull {[return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set;}

		/// <summary>
		/// Value is untyped; GetString and SetString give text access to the same value.
		/// </summary>
		object Value {get;set;}
		
		void SetBlank();

		string GetString();
		void SetString(string inStr);

		#region Encryption Functions
		/// <summary>
		/// The key must be supplied before reading an encrypted field; RequiresEncryptionKey tells
		/// whether one is needed.
		/// </summary>
		void UseEncryptionKey(string inKey);
		[return: MarshalAs(UnmanagedType.U1)]
		bool RequiresEncryptionKey();
		void Encrypt(string inKey);
		void Decrypt(string inKey);
		/// <summary>
		/// inKey1 is the current key and inKey2 the new one, as on IVTable.
		/// </summary>
		void ChangeEncryptionKey(string inKey1, string inKey2);
		#endregion

		#region Find Functions
		/// <param name="inValue">A field initialized to the value that is to be found. If an array field, inValue  must be fully initialized.</param>
		/// <param name="outCount">the number of values found</param>
		[return: MarshalAs(UnmanagedType.U1)]
		bool ValueExists(object inValue, ref uint  outCount);

		/// <summary>
		/// Same like ValueExists. Selection is set of records where will be field searching.
		/// </summary>
		/// <param name="inSelection"> Search criteria (the set of records where search is)</param>
		[return: MarshalAs(UnmanagedType.U1)]
		bool ValueExists(object inValue, ref uint outCount, IVBitSet inSelection);

		/// <summary>
		/// inSearchPref chooses how the search is carried out; overloads without it use the native
		/// default.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool ValueExists(object inValue, ref uint outCount, IVBitSet inSelection, EVSearch inSearchPref);


		/// <param name="inValue">A field initialized to the value that is to be found. If an array field, inValue  must be fully initialized.</param>
		[return: MarshalAs(UnmanagedType.U1)]
		bool ValueExists(object inValue);

		/// <summary>
		/// These ValueExists overloads skip the count and return only whether a match exists.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool ValueExists(object inValue, IVBitSet inSelection);

		[return: MarshalAs(UnmanagedType.U1)]
		bool ValueExists(object inValue, IVBitSet inSelection, EVSearch inSearchPref);


		/// <summary>
		/// FindValue returns a set of records that contain values in the supplied  field that match the supplied value. 
		/// For instance, calling FindValue on a String field, inValue  “smith” could return a set containing records where the field value is smith, Smith, Smithe, Smythe, and smithy. 
		/// </summary>
		/// <param name="inValue">Find value</param>		
		/// <returns>Returns set of found values</returns>
		IVBitSet FindValue(object inValue);

		/// <summary>
		/// Same like FindValue. Selection is set of records where will be field searching.
		/// </summary>
		/// <param name="inValue">Find value</param>		
		/// <param name="inSelection">Search criteria (set of records where search the inValue)</param>
		IVBitSet FindValue(object inValue, IVBitSet inSelection);

		/// <summary>
		/// Find value "inValue" with preference in searching "inSearchPref"
		/// </summary>
		/// <param name="inValue">Find value</param>
		/// <param name="inSelection">Search criteria (set of records where search the inValue)</param>
		/// <param name="inSearchPref">Search preference</param>
		IVBitSet FindValue(object inValue, IVBitSet inSelection, EVSearch inSearchPref);

		/// <summary>
		/// FindValue returns a set of records that contain values in the supplied  field that match the supplied value. 
		/// This method allows you see how many records match the value to be found. 
		/// </summary>
		/// <param name="inValue">A field initialized to the value that is to be found. If an array field, inValue  must be fully initialized.</param>
		/// <returns>An array set containing occurrence-numbers of one-to-many joined rows identified by records where inValue was found.</returns>
		IVArraySet FindValueAsArraySet(object inValue);

		/// <summary>
		/// Find value and result is ArraySet
		/// </summary>
		/// <param name="inValue">A field initialized to the value that is to be found. If an array field, inValue  must be fully initialized.</param>
		/// <param name="inSelection">Search criteria (set of records where search the inValue)</param>
		/// <returns>An array set containing occurrence-numbers of one-to-many joined rows identified by records where inValue was found.</returns>
		IVArraySet FindValueAsArraySet(object inValue, IVBitSet inSelection);
		
		/// <summary>
		/// Find value and result is ArraySet
		/// </summary>
		/// <param name="inValue">A field initialized to the value that is to be found. If an array field, inValue  must be fully initialized.</param>
		/// <param name="inSelection">Search criteria (set of records where search the inValue)</param>
		/// <param name="inMaxCount">Max number of occurrence-numbers of one-to-many joined rows identified by records where inValue was found.</param>
		/// <returns>An array set containing occurrence-numbers of one-to-many joined rows identified by records where inValue was found.</returns>
		IVArraySet FindValueAsArraySet(object inValue, IVBitSet inSelection, uint inMaxCount);

		/// <summary>
		/// Find value with search preference and result is ArraySet
		/// </summary>
		/// <param name="inValue">A field initialized to the value that is to be found. If an array field, inValue  must be fully initialized.</param>
		/// <param name="inSelection">Search criteria (set of records where search the inValue)</param>
		/// <param name="inMaxCount">Max number of occurrence-numbers of one-to-many joined rows identified by records where inValue was found.</param>
		/// <param name="inSearchPref">Preference in searching</param>
		/// <returns>An array set containing occurrence-numbers of one-to-many joined rows identified by records where inValue was found.</returns>
		IVArraySet FindValueAsArraySet(object inValue, IVBitSet inSelection, uint inMaxCount, EVSearch inSearchPref);
		
		/// <summary>
		///	FindNotValue returns a set of records that do not contain values in the supplied field that match the supplied value.
		/// </summary>
		/// <param name="inValue">Find value</param>	
		/// <param name="inSelection">Search criteria (set of records where search the inValue)</param>
		/// <param name="inSearchPref">Search preference</param>
		IVBitSet FindNotValue(object inValue, IVBitSet inSelection, EVSearch inSearchPref);
				
		/// <summary>
		/// FindSingleValue returns the single record found that contains a value in the supplied field that match the supplied value.
		/// </summary>
		/// <param name="inValue">Find value</param>
		/// <returns>Returns the single record found that contains a value in the supplied field that match the supplied value</returns>
		uint FindSingleValue(object inValue); 

		/// <summary>
		/// FindSingleValue returns the single record found that contains a value in the supplied field that match the supplied value.
		/// </summary>
		/// <param name="inValue">Find value</param>
		/// <param name="inSelection">Search criteria (set of records where search the inValue)</param>
		/// <returns>Returns the single record found that contains a value in the supplied field that match the supplied value</returns>
		uint FindSingleValue(object inValue, IVBitSet inSelection);

		/// <summary>
		/// FindSingleValue returns the single record found that contains a value in the supplied field that match the supplied value.
		/// </summary>
		/// <param name="inValue">Find value</param>
		/// <param name="inSelection">Search criteria (set of records where search the inValue)</param>
		/// <param name="inSearchPref">Search preference</param>
		/// <returns>Returns the single record found that contains a value in the supplied field that match the supplied value</returns>
		uint FindSingleValue(object inValue, IVBitSet inSelection, EVSearch inSearchPref);

		/// <returns>Returns a set of records that contain values within a specified range.</returns>
		IVBitSet FindRange([MarshalAs(UnmanagedType.U1)] bool inLeftInclude, object inLeftValue, object inRightValue, [MarshalAs(UnmanagedType.U1)] bool inRightInclude);
		
		/// <returns>Returns a set of records that contain values within a specified range.</returns>
		IVBitSet FindRange([MarshalAs(UnmanagedType.U1)] bool inLeftInclude, object inLeftValue, object inRightValue, [MarshalAs(UnmanagedType.U1)] bool inRightInclude, IVBitSet inSelection);
		
		/// <returns>Returns a set of records that contain values within a specified range.</returns>
		IVBitSet FindRange([MarshalAs(UnmanagedType.U1)] bool inLeftInclude, object inLeftValue, object inRightValue, [MarshalAs(UnmanagedType.U1)] bool inRightInclude, IVBitSet inSelection, EVSearch inSearchPref);


		/// <returns>An array set containing occurrence-numbers of one-to-many joined rows identified by records where values were found.</returns>
		IVArraySet FindRangeAsArraySet([MarshalAs(UnmanagedType.U1)] bool inLeftInclude, object inLeftValue, object inRightValue, [MarshalAs(UnmanagedType.U1)] bool inRightInclude);
		
		/// <returns>An array set containing occurrence-numbers of one-to-many joined rows identified by records where values were found.</returns>
		IVArraySet FindRangeAsArraySet([MarshalAs(UnmanagedType.U1)] bool inLeftInclude, object inLeftValue, object inRightValue, [MarshalAs(UnmanagedType.U1)] bool inRightInclude, IVBitSet inSelection);
	
		/// <returns>An array set containing occurrence-numbers of one-to-many joined rows identified by records where values were found.</returns>
		IVArraySet FindRangeAsArraySet([MarshalAs(UnmanagedType.U1)] bool inLeftInclude, object inLeftValue, object inRightValue, [MarshalAs(UnmanagedType.U1)] bool inRightInclude, IVBitSet inSelection, uint inMaxCount);
	
		/// <returns>An array set containing occurrence-numbers of one-to-many joined rows identified by records where values were found.</returns>
		IVArraySet FindRangeAsArraySet([MarshalAs(UnmanagedType.U1)] bool inLeftInclude, object inLeftValue, object inRightValue, [MarshalAs(UnmanagedType.U1)] bool inRightInclude, IVBitSet inSelection, uint inMaxCount, EVSearch inSearchPref);
			

		/// <summary>
		/// inValues lists several values; records matching any of them are returned.
		/// </summary>
		IVBitSet FindValues(object[] inValues, IVBitSet inSelection, EVSearch inSearchPref);
		IVBitSet FindValues(object[] inValues, IVBitSet inSelection);
		IVBitSet FindValues(object[] inValues);

		/// <summary>
		/// FindDistinct returns one record for each distinct value in the field.
		/// </summary>
		IVBitSet FindDistinct();
		IVBitSet FindDistinct(IVBitSet inSelection);
		IVBitSet FindDistinct(IVBitSet inSelection, EVSearch inSearchPref);
		
		/// <summary>
		/// FindNulls and FindNotNulls split a selection by the IsNull state of this field.
		/// </summary>
		IVBitSet FindNulls(); 
		IVBitSet FindNulls(IVBitSet inSelection);
		IVBitSet FindNulls(IVBitSet inSelection, EVSearch inSearchPref);
		
		IVBitSet FindNotNulls(); 
		IVBitSet FindNotNulls(IVBitSet inSelection);
		IVBitSet FindNotNulls(IVBitSet inSelection, EVSearch inSearchPref);
		
		IVBitSet FindLike(string inValue); 
		/// <summary>
		/// inEscape is marshalled as a two-byte char, so it carries one UTF-16 unit.
		/// </summary>
		IVBitSet FindLike(string inValue, [MarshalAs(UnmanagedType.U2)] char inEscape);
		IVBitSet FindLike(string inValue, [MarshalAs(UnmanagedType.U2)] char inEscape, IVBitSet inSelection);
		IVBitSet FindLike(string inValue, [MarshalAs(UnmanagedType.U2)] char inEscape, IVBitSet inSelection, EVSearch inSearchPref);
		
		/// <summary>
		/// FindRegEx takes a regular expression pattern in inValue.
		/// </summary>
		IVBitSet FindRegEx(string inValue);
		IVBitSet FindRegEx(string inValue, IVBitSet inSelection);
		IVBitSet FindRegEx(string inValue, IVBitSet inSelection, EVSearch inSearchPref);

		/// <summary>
		/// The StartsWith, EndsWith and Contains searches take text, so they apply to string-like
		/// fields.
		/// </summary>
		IVBitSet FindStartsWith(string inValue);
		IVBitSet FindStartsWith(string inValue, IVBitSet inSelection);
		IVBitSet FindStartsWith(string inValue, IVBitSet inSelection, EVSearch inSearchPref);
		
		IVBitSet FindEndsWith(string inValue); 
		IVBitSet FindEndsWith(string inValue, IVBitSet inSelection);
		IVBitSet FindEndsWith(string inValue, IVBitSet inSelection, EVSearch inSearchPref);
		
		IVBitSet FindContains(string inValue);
		IVBitSet FindContains(string inValue, IVBitSet inSelection);
		IVBitSet FindContains(string inValue, IVBitSet inSelection, EVSearch inSearchPref);
		#endregion

		#region Hidden interface
		/// <summary>
		/// These accessors expose and replace the native field pointer the wrapper holds.
		/// </summary>
		unsafe fbl.I_Field * __getInternalPointer();
		unsafe void __setInternalPointer(fbl.I_Field * inField);
		#endregion 
	}
}
