namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// Describes how a street should be displayed.
    /// </summary>
    public enum DisplayNameMode
    {
        /// <summary>
        /// Show the full display name.
        /// </summary>
        FullName = 0,

        /// <summary>
        /// Show the primary name only (excluding prefixes and suffixes).
        /// </summary>
        PrimaryName
    }
}
