namespace GarXface
{
	/// <summary>
	/// Summary description for MessageLogger.
	/// </summary>
	public class MessageLogger
	{
		/// <summary>
		/// Native logger pointer; it is never set or freed in this class.
		/// </summary>
		private unsafe LansaRioMessageLogger.MsgLoggerFileDevice *m_pMsgLoggerFileDevice;
	}
}
