/*
 * Powers of two that combine with bitwise OR; 128 is unassigned and fNone is 0.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVFlag
	{
		fTemporary = 256,
		fIdentity = 64,
		fMethod = 32,
		fCompressed = 16,
		fIndexByWords = 8,
		fUnique = 4,
		fIndexed = 2,
		fNullable = 1,
		fNone = 0
	}
}
