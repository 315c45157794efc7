/*
 * Declares the same word-index switch and word splitting as IVString, without a maximum length.
 */
using System;
using FBL;
using System.Runtime.InteropServices;

namespace V4NET
{
	/// <summary>
	/// Summary description for IVText.
	/// </summary>
	public unsafe interface IVText : IDisposable
	{
		bool IndexByWords {[return:MarshalAs(UnmanagedType.U1)] get; [param:MarshalAs(UnmanagedType.U1)] set;}

		string SplitToWords(string inStr);
	}
}
