using System;
using System.Runtime.InteropServices;
using FBL;

namespace V4NET
{
	/// <summary>
	/// Summary description for ObjectPointer.
	/// </summary>
	public unsafe interface IVObjectPtr : IDisposable
	{
		/// <summary>
		/// Target is the table the object pointer refers to.
		/// </summary>
		IVTable Target { get; set; }

		/// <summary>
		/// Converts pointers stored in Database URL into V_OBJECT_PTRs
		/// Typical usage: read, assign Link.Owner, ConvertFromRDB
		/// </summary>
		/// <param name="inPrimaryKey">Primary Key</param>
		/// <param name="inForeignKey">FK Field to build object pointers</param>
		void ConvertFromRDB(IVField inPrimaryKey, IVField inForeignKey);


		#region Hidden interface
		/// <summary>
		/// An object pointer is backed by the same native link type as IVLink.
		/// </summary>
		unsafe fbl.I_Link * __getInternalPointer_Link();
		/// <summary>
		/// inBeRegistered has the same meaning here as on IVLink.
		/// </summary>
		unsafe void __setInternalPointer_Link(fbl.I_Link * inLink, [MarshalAs(UnmanagedType.U1)]bool inBeRegistered);
		#endregion
	}
}
