/*
 * kOsDefault is 0, then kOsMac is 1, kOsWindows 2 and kOsUnix 3.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVOs
	{
		kOsUnix = 3,
		kOsWindows = 2,
		kOsMac = 1,
		kOsDefault = 0
	}
}
