/*
 * kForwardOnly is 1 and kRandom is 2; the default, 0, has no name.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVCursorDirection
	{
		kRandom = 2,
		kForwardOnly = 1
	}
}
