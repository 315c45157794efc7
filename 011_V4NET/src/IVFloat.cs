using System;

namespace V4NET
{
	/// <summary>
	/// Summary description for Float.
	/// </summary>
	public unsafe interface IVFloat : IDisposable
	{
		/// <summary>
		/// Precision and Scale are both short, the same type CreateFloatField and CreateDoubleField
		/// take for them.
		/// </summary>
		short Precision { get; set; }
		short Scale { get; set; } 
	}
}
