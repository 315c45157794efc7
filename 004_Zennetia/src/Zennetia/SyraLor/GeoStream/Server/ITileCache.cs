using System;
using System.Collections.Generic;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// A tile cache
    /// </summary>
    public interface ITileCache<T>
    {
        /// <summary>
        /// Insert a value into the cache at the specified key
        /// </summary>
        /// <param name="key">cache key</param>
        /// <param name="expiry">expiration</param>
        /// <param name="tile">cached object</param>
        void Put(string key, DateTime expiry, T tile);

        /// <summary>
        /// Insert a value into the cache at the specified key but with a custom creation timestamp
        /// </summary>
        /// <param name="key">cache key</param>
        /// <param name="creationDate">creation timestamp</param>
        /// <param name="tile">cached object</param>
        void PutWithCreationDate(string key, DateTime creationDate, T tile);

        /// <summary>
        /// Attempt to retrieve a value from the cache at the specified key.
        /// </summary>
        /// <param name="key">cache key</param>
        /// <param name="tile">The cached object to be returned if it exists and is up to date</param>
        bool TryGet(string key, out T tile);

        /// <summary>
        /// Attempt to retrieve a value from the cache at the specified key with a minimum cache timestamp
        /// </summary>
        /// <param name="key">cache key</param>
        /// <param name="minCreationDate">The oldest that the tile can be</param>
        bool TryGet(string key, DateTime minCreationDate, out T tile, out DateTime creationDate);

        /// <summary>
        /// Write-only settings that the cache uses for streaming; there is no way to read them
        /// back.
        /// </summary>
        Dictionary<string, object> StreamingParameters { set; }
    }
}
