namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Represents a server. Used for monitoring and coordinating servers.
    /// </summary>
    public interface IServer
    {
        /// <summary>
        /// Gets the name of the machine.
        /// </summary>
        string Hostname { get; }

        /// <summary>
        /// Gets the unique identifier of this machine.
        /// </summary>
        string UniqueIdentifier { get; }

        /// <summary>
        /// Gets the region this server is in.
        /// </summary>
        string Region { get; }
    }
}
