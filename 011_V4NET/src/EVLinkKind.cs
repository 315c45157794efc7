/*
 * Four link kinds numbered 0 to 3; kObjectPtr is the default.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVLinkKind
	{
		kRdbRelation = 3,
		kBinaryRelation = 2,
		kObjectsPtr = 1,
		kObjectPtr = 0
	}
}
