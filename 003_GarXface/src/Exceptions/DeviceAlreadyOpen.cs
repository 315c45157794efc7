/*
 * Represents the GX_ERR_DEVICE_ALREADY_OPEN error as a GxException. Unlike the other error classes
 * shown, its constructor is public.
 */
namespace GarXface.Exceptions
{
    public class DeviceAlreadyOpen : GxException
    {
        public DeviceAlreadyOpen ()
        {
        }
        
        internal override string GetErrMsgCode ()
        {
            return "GX_ERR_DEVICE_ALREADY_OPEN";
        }
        /// <summary>
        /// Both branches forward the same disposing flag to the base Dispose.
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
