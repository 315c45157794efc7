/*
 * Declares one member, kFilesTransferMode, which implicitly takes the value 0.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVConnectionVariable
	{
		kFilesTransferMode
	}
}
