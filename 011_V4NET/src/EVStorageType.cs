/*
 * kDefault is 0, kDisk is 1 and kRAM is 2.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVStorageType
	{
		kRAM = 2,
		kDisk = 1,
		kDefault = 0
	}
}
