/*
 * Bit values 1, 2 and 4 that combine with OR; kNone is 0.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVQueryFlags
	{
		kXMLResult = 4,
		kDatabaseWasChanged = 2,
		kSchemaWasModified = 1,
		kNone = 0
	}
}
