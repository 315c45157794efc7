/*
 * Result kinds 0 to 4, numbered like EVQueryType, with kEmpty at 0.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVQueryResult
	{
		kString = 4,
		kULong = 3,
		kBoolean = 2,
		kCursor = 1,
		kEmpty = 0
	}
}
