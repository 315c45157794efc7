/*
 * Disposable contract with a short Precision and Scale, both settable.
 */
using fbl;
using System;
using V4NET;

namespace V4NET
{
	public interface IVDouble : IDisposable
	{
		short Precision
		{
			get;
			set;
		}

		short Scale
		{
			get;
			set;
		}
	}
}
