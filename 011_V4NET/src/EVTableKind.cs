/*
 * kTblPermanent is 0 and the default; kTblTemporary is 1.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVTableKind
	{
		kTblTemporary = 1,
		kTblPermanent = 0
	}
}
