/*
 * kMany is 0, which makes it the default, and kOne is 1.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVLinkType
	{
		kOne = 1,
		kMany = 0
	}
}
