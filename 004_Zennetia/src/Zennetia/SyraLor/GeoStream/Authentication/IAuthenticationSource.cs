namespace Zennetia.SyraLor.GeoStream.Authentication
{
    /// <summary>
    /// Gives a overview of the files being used by the the authentication server and allows the
    /// caller to notify it that the files have been reloaded.
    /// </summary>
    public interface IAuthenticationSource
    {
        /// <summary>
        /// Gets the root relative path to the primary authentication file.
        /// </summary>
        string AuthFile { get; }
        /// <summary>
        /// Gets the root relative path to the primary user info file.
        /// </summary>
        string UserInfoFile { get; }
        /// <summary>
        /// Gets the root relative path to the primary friends file.
        /// </summary>
        string FriendsFile { get; }
        /// <summary>
        /// Gets the root relative path to the backup authentication file.
        /// </summary>
        string BackupAuthFile { get; }
        /// <summary>
        /// Gets the root relative path to the backup user info file.
        /// </summary>
        string BackupUserInfoFile { get; }
        /// <summary>
        /// Gets the root relative path to the backup friends file.
        /// </summary>
        string BackupFriendsFile { get; }

        /// <summary>
        /// Notify that we've reloaded the primary files.
        /// </summary>
        void ReloadedPrimary();

        /// <summary>
        /// Notify that we've reloaded the backup files.
        /// </summary>
        void ReloadedBackup();
    }
}
