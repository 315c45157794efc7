/*
 * kLandscape is 0, so the default is kLandscape rather than kUnknown, which is 2.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVPaperOrientation
	{
		kUnknown = 2,
		kPortrait = 1,
		kLandscape = 0
	}
}
