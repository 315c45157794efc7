namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// gps_fix_type describes the type of gps fix.
    /// </summary>
    public enum GpsFixType
    {
        /// <summary>
        /// FixNone means the gps is powered down or not able to determine a position
        /// due to fix not being found.
        /// </summary>
        FixNone = 0,

        /// <summary>
        /// FixType2d is a 2d fix, which means the altitude is not available.
        /// </summary>
        FixType2d,

        /// <summary>
        /// FixType3d is a 3d fix, which means the altitude may be available.
        /// </summary>
        FixType3d,
    }
}
