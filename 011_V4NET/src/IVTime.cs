/*
 * Declares a time value with hour, minute, second and millisecond parts, set together or one at a
 * time, and converted to and from System.DateTime.
 */
using System;
using FBL;

namespace V4NET
{
	/// <summary>
	/// Summary description for IVTime.
	/// </summary>
	public unsafe interface IVTime : IDisposable
	{
		int Hour {get;set;}
		int Minute{get;set;}
		int Second{get;set;}
		int MilliSecond{get;set;}
		
		void Set(int inHour, int inMinute, int inSecond, int inMilliSecond);
		void Set(int inHour, int inMinute, int inSecond);
		void SetTime(System.DateTime inValue);
		System.DateTime GetTime();

	}
}
