/*
 * Three members numbered 1 to 3; the default, 0, has no name.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVDataKind
	{
		kRecordsOnly = 3,
		kStructureAndRecords = 2,
		kStructureOnly = 1
	}
}
