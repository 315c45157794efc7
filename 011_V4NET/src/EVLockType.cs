/*
 * Three lock types numbered 1 to 3; the default, 0, has no name.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVLockType
	{
		kReadWrite = 3,
		kReadOnly = 2,
		kNoLocks = 1
	}
}
