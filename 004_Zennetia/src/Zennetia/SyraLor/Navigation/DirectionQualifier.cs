namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// Additional information that may be associated with a manoeuvre.
    /// </summary>
    public enum DirectionQualifier
    {
        /// <summary>
        /// No special conditions associated with this manoeuvre.
        /// </summary>
        None = 0,

        /// <summary>
        /// At the end of this direction, a traffic light is likely to be encountered.
        /// This should be announced for the driver's safety via audio.
        /// </summary>
        TrafficLights = 1,

        /// <summary>
        /// At the end of this direction, the end of a street will be reached. This
        /// indicates that there will be a significant direction change (at least 90 degree turn).
        /// </summary>
        EndOfStreet = 2,
    }
}
