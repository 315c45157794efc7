using System;

namespace V4NET
{
	/// <summary>
	/// A DateTime field: the date parts of IVDate and the time parts of IVTime together.
	/// </summary>
	public interface IVDateTime : IDisposable
	{
		int Year { get; set; }
		int Month { get; set; }
		int Day { get; set; }
		int Hour { get; set; }
		int Minute { get; set; }
		int Second { get; set; }
		int MilliSecond { get; set; }
		void SetDateTime(DateTime inValue);
		DateTime GetDateTime();
	}
}
