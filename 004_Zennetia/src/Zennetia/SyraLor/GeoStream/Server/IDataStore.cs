using System;
using System.Collections.Generic;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// IDataStore interface
    /// </summary>
    public interface IDataStore<T>
    {
        /// <summary>
        /// Deletes the object at the specified key
        /// </summary>
        void Delete(string key);

        /// <summary>
        /// Deletes the objects with the specified keys
        /// </summary>
        void Delete(List<string> keys);

        /// <summary>
        /// list objects in the data store query for objects with keys that begin with the specified prefix and that have not expired more than a given amount of time ago.
        /// (This is used for implementing tile stores - we want to list items that haven't expired up to a certain amount of time ago)
        /// </summary>
        /// <param name="recencyFilter">filter by recency - objects that have expired more than this amount of time ago won't be returned.</param>
        List<string> ListObjects(string prefix, TimeSpan recencyFilter);

        /// <summary>
        /// Add/Replace an object in the data store.
        /// </summary>
        void Put(string key, DateTime expiry, T content);

        /// <summary>
        /// Try to retrieve an object from the data store. returns false if the object doesn't exist
        /// </summary>
        bool TryGet(string key, out T content);
    }
}
