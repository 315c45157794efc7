using System;

namespace V4NET
{
	public partial class VException
	{
		/// <summary>
		/// The code is shown in hex in the message, so 255 reads "V4NET error 0xFF".
		/// </summary>
		public VException(int inErrorCode) : this(inErrorCode, "V4NET error 0x" + inErrorCode.ToString("X")) { }

		public VException(int inErrorCode, string inMessage) : base(inMessage)
		{
			HResult = inErrorCode;
		}
	}
}
