/*
 * Represents the GX_ERR_DEVICE_IO error as a GxException whose constructor is internal to the
 * assembly.
 */
namespace GarXface.Exceptions
{
    public class DeviceIOError : GxException
    {
        internal DeviceIOError ()
        {
        }
        
        internal override string GetErrMsgCode ()
        {
            return "GX_ERR_DEVICE_IO";
        }
        /// <summary>
        /// Forwards the disposing flag unchanged to the base class in either branch.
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
