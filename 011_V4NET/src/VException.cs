/*
 * Exposes the exception's HResult under two names that return the same value.
 */
using System;
using fbl;
using fbl.vsql;

namespace V4NET
{
	public partial class VException : Exception
	{
		public int ErrorCode
		{
			get { return HResult; }
		}

		public int ErrorNumber
		{
			get { return HResult; }
		}
	}
}
