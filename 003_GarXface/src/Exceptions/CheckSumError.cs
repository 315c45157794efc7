/*
 * Represents the GX_ERR_CHKSUM error as a GxException that only code in this assembly can
 * construct.
 */
namespace GarXface.Exceptions
{
    public class CheckSumError : GxException
    {
        internal CheckSumError() { }
        internal override string GetErrMsgCode() { return "GX_ERR_CHKSUM"; }
        /// <summary>
        /// Passes the disposing flag through to the base class unchanged.
        /// </summary>
        protected override void Dispose(bool d)
        {
            if (d)
            {
                base.Dispose(true);
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
