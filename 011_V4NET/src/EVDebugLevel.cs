/*
 * Levels rise numerically from kLogNothing, 0, to kLogParams, 3.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVDebugLevel
	{
		kLogParams = 3,
		kLogFunctions = 2,
		kLogErrors = 1,
		kLogNothing = 0
	}
}
