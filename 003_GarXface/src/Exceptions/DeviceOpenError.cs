/*
 * Represents the GX_ERR_DEVICE_OPEN error as a GxException that only code in this assembly can
 * construct.
 */
namespace GarXface.Exceptions
{
    public class DeviceOpenError : GxException
    {
        internal DeviceOpenError ()
        {
        }
        
        internal override string GetErrMsgCode ()
        {
            return "GX_ERR_DEVICE_OPEN";
        }
        /// <summary>
        /// Both branches hand the disposing flag to the base class unchanged.
        /// </summary>
        protected override void Dispose (bool d)
        {
            if (d)
            {
                base.Dispose (true);
            }
            else
            {
                base.Dispose (false);
            }
            return;
        }
    }
}
