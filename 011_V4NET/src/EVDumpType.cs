/*
 * kSQL is 1 and kXML is 2; the default, 0, has no name.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVDumpType
	{
		kXML = 2,
		kSQL = 1
	}
}
