/*
 * Disposable link contract exposing a MaxLength that can be read and set.
 */
using fbl;
using System;
using V4NET;

namespace V4NET
{
	public interface IVBinaryLink : IDisposable
	{
		uint MaxLength
		{
			get;
			set;
		}
	}
}
