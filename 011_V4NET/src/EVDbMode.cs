/*
 * Eight modes numbered 1 to 8; default(EVDbMode), which is 0, matches none of them.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVDbMode
	{
		kDsc_DatInd_Blb = 8,
		kDscDatInd_Blb = 7,
		kDscDat_Blb_Ind = 6,
		kDscDatBlb_Ind = 5,
		kDsc_Dat_Blb_Ind = 4,
		kDsc_DatBlb_Ind = 3,
		kDsc_DatBlbInd = 2,
		kDscDatBlbInd = 1
	}
}
