/*
 * Declares a set of uint values, sortable by record ID, with count, emptiness, membership, append
 * and remove, cloning, iteration, and get and set access to the native set pointer.
 */
using System;
using FBL;
using System.Runtime.InteropServices;

namespace V4NET
{
	/// <summary>
	/// Summary description for Set.
	/// </summary>
	public unsafe interface IVSet : IDisposable
	{
		uint Count {get;}

		bool IsSortedByRecID {[return:MarshalAs(UnmanagedType.U1)] get; [param:MarshalAs(UnmanagedType.U1)] set;}

		bool IsEmpty {[return:MarshalAs(UnmanagedType.U1)] get;}

		IVSet Clone();

		void Append(uint inValue);
		void Remove(uint inValue);
		[return:MarshalAs(UnmanagedType.U1)]
		bool Include(uint inValue);

		VSetIterator MakeNewIterator();

		void SortByRecID();


		#region Hidden interface
		unsafe fbl.Set * __getInternalPointer();
		unsafe void __setInternalPointer(fbl.Set * inSet);
		#endregion
	}
}
