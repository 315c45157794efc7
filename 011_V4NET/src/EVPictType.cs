/*
 * Picture type codes with gaps: 0, 1, 10, 20 and 21.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVPictType
	{
		kTIFF = 21,
		kJPG = 20,
		kWinDIB = 10,
		kMacPict = 1,
		kUnknown = 0
	}
}
