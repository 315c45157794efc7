/*
 * Managed report over a native I_VReport pointer, which is set through __setInternalPointer at
 * construction. The PrintToBuffer and PrintToDisk overloads here fill missing trailing uint
 * arguments with 0 and forward to the longest form of each.
 */
using System;
using fbl;
using fbl.vsql;

namespace V4NET
{
	unsafe public partial class VReport : IVReport, System.IDisposable
	{
		private fbl.vsql.I_VReport *mpReport;

		//---------------------------------------------------------------------------
		//   VReport
		//---------------------------------------------------------------------------
		unsafe public VReport(fbl.vsql.I_VReport *pReport)
		{
			__setInternalPointer(pReport);
		}//VReport

		//------------------------------------------------------------------------ 
		//   PrintToBuffer
		//------------------------------------------------------------------------ 
		public string PrintToBuffer(EVReportPrintType inPrintType, uint inStartPageIndex)
		{
			// For example, PrintToBuffer(t, 3) forwards (t, 3, 0).
			return PrintToBuffer(inPrintType, inStartPageIndex, 0);
		}//PrintToBuffer

		public string PrintToBuffer(EVReportPrintType inPrintType)
		{
			// PrintToBuffer(t) forwards (t, 0, 0).
			return PrintToBuffer(inPrintType, 0, 0);
		}//PrintToBuffer

		//------------------------------------------------------------------------ 
		//   PrintToDisk
		//------------------------------------------------------------------------ 
		virtual public void PrintToDisk(string inPath, EVReportPrintType inPrintType, uint inStartPageIndex)
		{
			// Only this PrintToDisk overload is virtual. The two-argument overload below calls the
			// four-argument form directly, so an override of this one is bypassed by it.
			PrintToDisk(inPath, inPrintType, inStartPageIndex, 0);
		}//PrintToDisk

		public void PrintToDisk(string inPath, EVReportPrintType inPrintType)
		{
			PrintToDisk(inPath, inPrintType, 0, 0);
		}//PrintToDisk


	}//VReport


}
