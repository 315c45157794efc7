/*
 * Represents the GX_ERR_DEVICE_NOT_OPEN error as a GxException that only this assembly can
 * construct.
 */
namespace GarXface.Exceptions
{
    public class DeviceNotOpen : GxException
    {
        internal DeviceNotOpen ()
        {
        }
        
        internal override string GetErrMsgCode ()
        {
            return "GX_ERR_DEVICE_NOT_OPEN";
        }
        /// <summary>
        /// Whichever branch runs, the base Dispose receives the same disposing flag.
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
