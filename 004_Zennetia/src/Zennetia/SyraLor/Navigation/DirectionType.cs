namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// Describes the type of turn/manoeuvre.
    /// </summary>
    public enum DirectionType
    {
        /// <summary>
        /// Force initialization.
        /// </summary>
        None = 0,
        /// <summary>
        /// A turn either left or right depending on <see cref="TurnAngle"/>.
        /// </summary>
        Turn,
        /// <summary>
        /// A bear either left or right depending on <see cref="TurnAngle"/>.
        /// </summary>
        Bear,
        /// <summary>
        /// A sharp turn left or right depending on <see cref="TurnAngle"/>.
        /// </summary>
        Sharp,
        /// <summary>
        /// Exiting a roundabout.
        /// </summary>
        RbExit,
        /// <summary>
        /// Exiting a freeway. Might be to the left if the crossing is on the
        /// right, or to the right if the crossing is on the left.
        /// </summary>
        FwExit,
        /// <summary>
        /// Entering a freeway. From the left if continuing on the right, or from
        /// the right if continuing on the left.
        /// </summary>
        FwEnter,
        /// <summary>
        /// Changing freeways (entering from all directions at intermediate
        /// junction).
        /// </summary>
        FwChange,
        /// <summary>
        /// Just instructs the driver to move to the left or right into a certain lane.
        /// </summary>
        GetInLane,
        /// <summary>
        /// Take a ferry
        /// </summary>
        TakeFerry,
        /// <summary>
        /// Disembark ferry
        /// </summary>
        DisembarkFerry,
        /// <summary>
        /// A U-turn.
        /// </summary>
        UTurn,
        /// <summary>
        /// Arriving at the destination.
        /// </summary>
        Destination,
    }
}
