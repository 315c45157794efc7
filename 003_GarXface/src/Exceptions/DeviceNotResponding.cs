/*
 * Represents the GX_ERR_DEVICE_NO_RESPONSE error as a GxException whose constructor is internal to
 * the assembly.
 */
namespace GarXface.Exceptions
{
    public class DeviceNotResponding : GxException
    {
        internal DeviceNotResponding ()
        {
        }
        
        internal override string GetErrMsgCode ()
        {
            return "GX_ERR_DEVICE_NO_RESPONSE";
        }
        /// <summary>
        /// The base Dispose is called with the disposing flag exactly as received.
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
