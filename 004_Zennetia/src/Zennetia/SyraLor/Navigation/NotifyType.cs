namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// A NotifyType is the type of the notification.
    /// If it is a NotifyBeforeTurn it means that the notification should occur
    /// some time before the turn. If it is a NotifyAfterTurn it is some time after
    /// the the turn, otherwise it is repeating.
    /// </summary>
    public enum NotifyType
    {
        /// <summary>
        /// Only executes before overlapping manoeuvres.
        /// </summary>
        BeforeTurn,

        /// <summary>
        /// Executes after turn has been executed.
        /// </summary>
        AfterTurn,

        /// <summary>
        /// How often to repeat this event.
        /// </summary>
        RepeatEventEvery
    }
}
