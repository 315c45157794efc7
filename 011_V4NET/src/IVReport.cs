/*
 * Declares a built report: its page count, a preview of one page returned as an untyped object,
 * and printing either a page range or everything from a start page to disk.
 */
using System;

namespace V4NET
{
	/// <summary>
	/// Summary description for IVReport.
	/// </summary>
	public unsafe interface IVReport : IDisposable
	{
		uint PageCount {get;}

		object PreviewPage(uint inValue);
		void PrintToDisk(string inPath, EVReportPrintType inPrintType, uint inStartPageIndex, uint inEndPageIndex);
		void PrintToDisk(string inPath, EVReportPrintType inPrintType, uint inStartPageIndex);
	}
}
