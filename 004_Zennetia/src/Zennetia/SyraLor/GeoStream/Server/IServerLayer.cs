namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Represents a server layer.
    /// </summary>
    public interface IServerLayer
    {
        /// <summary>
        /// The name by which the layer can be accessed, e.g 'pois'.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The expiry time (in minutes) for tiles on the server and caches.
        /// </summary>
        int ExpiryMinutes { get; }

        /// <summary>
        /// A description of the layer.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// The tag, used for judging rendering cost.
        /// </summary>
        string Tag { get; }

        /// <summary>
        /// A string containing which dataset this is from and who owns it.
        /// </summary>
        string Copyright { get; }

        /// <summary>
        /// The rendering mode, for determining where text will be rendered.
        /// </summary>
        string RenderMode { get; }

        /// <summary>
        /// Gets a value indicating whether render service already has a manually generated legend which can be retrieved.
        /// </summary>
        bool HasLegend { get; }
    }
}
