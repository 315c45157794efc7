/*
 * kA5 is 0 and is the default; kUnknown is the highest value, 4.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVPaperSize
	{
		kUnknown = 4,
		kLetter = 3,
		kA3 = 2,
		kA4 = 1,
		kA5 = 0
	}
}
