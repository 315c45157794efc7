namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// An event delegate for events that will be raised at different times.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="desc">The navigation event that is being reported.</param>
    public delegate void NotificationDelegate(object sender, NavigationEvent desc);
}
