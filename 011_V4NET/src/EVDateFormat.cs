/*
 * Three date orders; kMDY is 0, so it is the default value.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVDateFormat
	{
		kYMD = 2,
		kDMY = 1,
		kMDY = 0
	}
}
