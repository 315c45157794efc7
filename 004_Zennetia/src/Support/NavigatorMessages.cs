namespace Support
{
    /// <summary>
    /// Owner of the navigator's embedded message resources: Navigator builds its default
    /// messages bundle from the "en_US" entry of this type's resources.
    /// </summary>
    internal class NavigatorMessages
    {
    }
}
