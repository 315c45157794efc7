namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// Defines the orientation of the map about the center point.
    /// </summary>
    public enum MapOrientation
    {
        /// <summary>
        /// North it up.
        /// </summary>
        North = 0,
        /// <summary>
        /// Heading is up.
        /// </summary>
        VehicleHeading
    }
}
