/*
 * Holds a native QueryResult pointer for the managed query result. A result built from a pointer
 * stores it through __setInternalPointer, while the parameterless constructor leaves it null.
 * __getInternalPointer returns whichever one is held.
 */
using System;
using fbl;
using fbl.vsql;

namespace V4NET
{
	unsafe public partial class VQueryResult : IVQueryResult, System.IDisposable
	{
		private QueryResult *mpQueryResult;

		//---------------------------------------------------------------------------
		//   VQueryResult
		//---------------------------------------------------------------------------
		unsafe public VQueryResult(QueryResult *pQueryResult)
		{
			__setInternalPointer(pQueryResult);
		}//VQueryResult

		//---------------------------------------------------------------------------
		//   VQueryResult
		//---------------------------------------------------------------------------
		unsafe public VQueryResult()
		{
			mpQueryResult = null;
		}//VQueryResult

		//------------------------------------------------------------------------
		//   __getInternalPointer
		//------------------------------------------------------------------------
		unsafe public QueryResult *__getInternalPointer()
		{
			return mpQueryResult;
		}//__getInternalPointer

	}//VQueryResult
}
