/*
 * Codes 0 to 4, then 100 to 102 for the three kToPicture members.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVReportPrintType
	{
		kToPicture_PNG = 102,
		kToPicture_JPG = 101,
		kToPicture_GIF = 100,
		kToHTML = 4,
		kToPDF = 3,
		kToPostscript = 2,
		kToMetafile = 1,
		kToUnknown = 0
	}
}
