/*
 * Two members: kNetwork is 0, the default, and kLocal is 1.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVConnectionVariableValue
	{
		kLocal = 1,
		kNetwork = 0
	}
}
