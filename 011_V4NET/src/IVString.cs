/*
 * Declares a string field's extra members: its maximum length, whether it is indexed by words, and
 * how a given string splits into words.
 */
using System;
using FBL;
using System.Runtime.InteropServices;

namespace V4NET
{
	/// <summary>
	/// Summary description for String.
	/// </summary>
	public unsafe interface IVString : IDisposable
	{
		uint MaxLength {get;}

		bool IndexByWords {[return:MarshalAs(UnmanagedType.U1)] get; [param:MarshalAs(UnmanagedType.U1)] set;}

		string SplitToWords(string inStr);
	}
}
