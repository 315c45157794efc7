/*
 * kClientSide is 1 and kServerSide is 2; the default, 0, has no name.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVCursorLocation
	{
		kServerSide = 2,
		kClientSide = 1
	}
}
