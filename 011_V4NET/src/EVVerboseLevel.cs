/*
 * Levels rise numerically from kNone, 0, to kVeryHigh, 4, though members are declared out of
 * order.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVVerboseLevel
	{
		kNone = 0,
		kVeryHigh = 4,
		kHigh = 3,
		kNormal = 2,
		kLow = 1
	}
}
