/*
 * Base wrapper over a native I_Field pointer, from which the typed field classes derive. The
 * parameterless constructor leaves the pointer null. The FindLike and FindRegEx overloads fill
 * default search arguments and forward to the longest form of each.
 */
using System;
using fbl;
using fbl.vsql;
using System.Runtime.InteropServices;

namespace V4NET
{
	public partial class VField : IVField, System.IDisposable
	{
		unsafe protected I_Field* mpField;

		//---------------------------------------------------------------------------
		//   VField
		//---------------------------------------------------------------------------
		public unsafe VField()
		{
			mpField = null;
		}//VField

		//------------------------------------------------------------------------ 
		//   Dispose
		//------------------------------------------------------------------------ 
		public virtual void Dispose()
		{
		}//Dispose

		//------------------------------------------------------------------------
		//   FindLike
		//------------------------------------------------------------------------
		public virtual IVBitSet FindLike(string inValue)
		{
			// Defaults are a backslash as escape character, no selection (null) and kPreferIndexed
			// search.
			return FindLike(inValue, '\\', null, EVSearch.kPreferIndexed);
		}

		/// <summary>
		/// MarshalAs U2 marshals the escape char as a 2-byte unsigned value.
		/// </summary>
		public virtual IVBitSet FindLike(string inValue, [MarshalAs(UnmanagedType.U2)] char inEscape)
		{
			return FindLike(inValue, inEscape, null, EVSearch.kPreferIndexed);
		}

		public virtual IVBitSet FindLike(string inValue, [MarshalAs(UnmanagedType.U2)] char inEscape, IVBitSet inSelection)
		{
			return FindLike(inValue, inEscape, inSelection, EVSearch.kPreferIndexed);
		}

		//---------------------------------------------------------------------------
		//   FindRegEx
		//---------------------------------------------------------------------------
		public virtual IVBitSet FindRegEx(string inValue)
		{
			// Uses no selection and kPreferIndexed, matching the FindLike defaults.
			return FindRegEx(inValue, null, EVSearch.kPreferIndexed);
		}

		public virtual IVBitSet FindRegEx(string inValue, IVBitSet inSelection)
		{
			return FindRegEx(inValue, inSelection, EVSearch.kPreferIndexed);
		}

		public virtual unsafe I_Field* __getInternalPointer()
		{
			return mpField;
		}
	}//VField
}
