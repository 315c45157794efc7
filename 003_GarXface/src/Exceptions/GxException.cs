using System;

namespace GarXface.Exceptions
{
    /// <summary>
    /// Base of the GarXface errors. Each derived type reports its GX_ERR code through
    /// GetErrMsgCode; the base is the error for a native code that has no type of its own.
    /// </summary>
    public class GxException : Exception, IDisposable
    {
        internal GxException()
        {
        }

        internal virtual string GetErrMsgCode()
        {
            return "GX_ERR_UNKNOWN";
        }

        /// <summary>The GX_ERR code of this error.</summary>
        public string ErrorCode
        {
            get { return GetErrMsgCode(); }
        }

        public override string Message
        {
            get { return GetErrMsgCode(); }
        }

        protected virtual void Dispose(bool d)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
