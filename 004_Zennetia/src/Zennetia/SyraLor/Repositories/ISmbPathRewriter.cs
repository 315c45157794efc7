namespace Zennetia.SyraLor.Repositories
{
    /// <summary>
    /// An interface to rewrite smb:// UNC paths that may be specified in config or section files
    /// Useful for future platforms that may not support smb://
    /// For this to take affect, it must be setup before querying or loading any layers form a repository
    /// on the system
    /// </summary>
    public interface ISmbPathRewriter
    {
        /// <summary>
        /// Intercept a path containing a smb:// moniker and rewrite it. Can return null if
        /// rewrite fails and path will be treated unchanged.
        /// </summary>
        string Rewrite(string smbPath);
    }
}
