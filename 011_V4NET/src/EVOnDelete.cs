/*
 * Five delete rules numbered 0 to 4, with the same names and values as EVOnUpdate.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVOnDelete
	{
		kDefault = 4,
		kRestrict = 3,
		kCascade = 2,
		kSetNull = 1,
		kNoAction = 0
	}
}
