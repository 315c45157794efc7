/*
 * Five update rules with the same names and values as EVOnDelete.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVOnUpdate
	{
		kDefault = 4,
		kRestrict = 3,
		kCascade = 2,
		kSetNull = 1,
		kNoAction = 0
	}
}
