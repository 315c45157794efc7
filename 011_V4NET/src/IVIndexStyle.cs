/*
 * Declares an index style: a named setting with an ignore length and an ignore-word list, plus get
 * and set access to the native index style pointer.
 */
using System;
using FBL;
using FBL.vsql;


namespace V4NET
{
	/// <summary>
	/// Summary description for IndexStyle.
	/// </summary>
	public unsafe interface IVIndexStyle : IDisposable
	{
		string Name { get; set;}

		uint IgnoreLength { get; set;}
		string IgnoreWords { get; set;}

		#region Hidden interface
		unsafe fbl.I_IndexStyle * __getInternalPointer_FBL_IndexStyle();
		unsafe void __setInternalPointer(fbl.I_IndexStyle * IndexStyle);
		#endregion
	}
}
