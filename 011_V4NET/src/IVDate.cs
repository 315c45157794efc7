/*
 * Disposable date contract: int year, month and day, set one at a time, together, or from a
 * DateTime.
 */
using fbl;
using System;
using V4NET;

namespace V4NET
{
	public interface IVDate : IDisposable
	{
		int Year
		{
			get;
			set;
		}

		int Month
		{
			get;
			set;
		}

		int Day
		{
			get;
			set;
		}


		void Set(int inYear, int inMonth, int inDay);

		void SetDate(DateTime inValue);

		DateTime GetDate();
	}
}
