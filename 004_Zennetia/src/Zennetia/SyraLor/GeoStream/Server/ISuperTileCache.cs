namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// A cache of supertiles
    /// <para>Implementations are required to be thread safe.</para>
    /// </summary>
    public interface ISuperTileCache
    {
        /// <summary>
        /// Adds the specified tile to the cache.
        /// </summary>
        void Add(SuperTile superTile);

        /// <summary>
        /// Tries to retrieve the supertile from the cache. If superTile doesn't exist returns false.
        /// </summary>
        /// <param name="key">The key to look up.</param>
        /// <param name="superTile">out param. The superTile.</param>
        /// <returns>True if found. False otherwise.</returns>
        bool TryGetSuperTile(string key, out SuperTile superTile);

        /// <summary>
        /// Discard one supertile according to implementation chosen method.
        /// </summary>
        /// <returns>True if some supertile has been discarded, False if the cache is empty.</returns>
        bool DiscardOneSuperTile();

        /// <summary>
        /// Remove super tile from the cache and brake strong reference to its contents
        /// (Used for clearing memory)
        /// </summary>
        /// <param name="superTile">super tile</param>
        void SoftRemove(SuperTile superTile);
    }
}
