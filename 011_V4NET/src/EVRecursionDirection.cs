/*
 * Two directions; kFromParentToChild is 0 and is therefore the default.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVRecursionDirection
	{
		kFromChildToParent = 1,
		kFromParentToChild = 0
	}
}
