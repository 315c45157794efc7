/*
 * kPreferIndexed is 0 and the default; kPreferNonIndexed is 1.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVSearch
	{
		kPreferNonIndexed = 1,
		kPreferIndexed = 0
	}
}
