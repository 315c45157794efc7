/*
 * Exception whose error-message code, returned by GetErrMsgCode, is GX_ERR_INDEX_OUT_OF_RANGE.
 */
namespace GarXface.Exceptions
{
	public class IndexOutOfRange : GxException
	{
		public IndexOutOfRange()
		{
		}
		internal override string GetErrMsgCode() 
		{
			return "GX_ERR_INDEX_OUT_OF_RANGE";
		}
	}
}
