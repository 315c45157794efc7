/*
 * Undefined is 0, the default; forAdd is 1 and forUpdate is 2.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVValueAccess
	{
		forUpdate = 2,
		forAdd = 1,
		Undefined = 0
	}
}
