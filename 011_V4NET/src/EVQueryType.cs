/*
 * Uses the same numbers as EVQueryResult, with kUnknown where that enum has kEmpty.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVQueryType
	{
		kString = 4,
		kULong = 3,
		kBoolean = 2,
		kCursor = 1,
		kUnknown = 0
	}
}
