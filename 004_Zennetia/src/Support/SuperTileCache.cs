/*
 * Keeps rendered super tiles available for lookup by key, with two ways to evict them. Every added
 * tile goes into _weakCache. Traffic tiles are also held in an expiring, size-limited cache, while
 * all other tiles go into an ordered chain and are handed to a background task. Lookups check
 * _weakCache before the traffic cache and evict a tile they find expired. DiscardOneSuperTile
 * drops one tile from the chain or traffic cache, preferring the chain, then forces a garbage
 * collection, and all three collections are touched only under _lock.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Util;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor.GeoStream;

namespace Support
{
    internal class SuperTileCache : Zennetia.SyraLor.GeoStream.Server.ISuperTileCache
    {
        /// <summary>
        /// Indexes every added tile by its Key, traffic or not; lookups consult it before the
        /// traffic cache.
        /// </summary>
        private readonly WeakValueCache<string, Zennetia.SyraLor.GeoStream.Server.SuperTile> _weakCache;
        private readonly ExpiringWeightedCache<string, Zennetia.SyraLor.GeoStream.Server.SuperTile> _trafficCache;
        private readonly OrderedChain<Zennetia.SyraLor.GeoStream.Server.SuperTile> _orderedTiles;
        /// <summary>
        /// Delay, expiry and size limit are passed to the traffic cache; on lookup a traffic tile
        /// is also checked against its own IsExpired flag.
        /// </summary>
        private readonly TimeSpan _trafficCacheDelay = TimeSpan.FromSeconds(0);
        private readonly TimeSpan _trafficCacheExpiry = TimeSpan.FromMinutes(2);
        private readonly int _trafficMaxCacheSize = GeoStreamSettings.TrafficSuperTileMaxCacheSize;
        /// <summary>
        /// These delegates are created by the first instance that needs them and then shared by
        /// every later instance, so each cache reuses the same comparer, weight function and clock.
        /// </summary>
        private static Combiner<int, Zennetia.SyraLor.GeoStream.Server.SuperTile, Zennetia.SyraLor.GeoStream.Server.SuperTile> s_comparer;
        private static Combiner<int, string, Zennetia.SyraLor.GeoStream.Server.SuperTile> s_weightFunction;
        private static Zennetia.SyraLor.Util.Function<System.DateTime> s_clock;
        /// <summary>
        /// Guards all three collections; C# locks are reentrant, so RemoveSuperTile can call
        /// SoftRemove while already holding it.
        /// </summary>
        private object _lock = new object();

        internal SuperTileCache()
        {
            this._weakCache = new WeakValueCache<string, Zennetia.SyraLor.GeoStream.Server.SuperTile>();
            this._trafficCache = this.CreateTrafficCache();
            if (s_comparer == null) {
                s_comparer = CompareLastAccessed;
            }
            this._orderedTiles = new OrderedChain<Zennetia.SyraLor.GeoStream.Server.SuperTile>(s_comparer);
        }

        private ExpiringWeightedCache<string, Zennetia.SyraLor.GeoStream.Server.SuperTile> CreateTrafficCache()
        {
            TimeSpan delay = this._trafficCacheDelay;
            TimeSpan expiry = this._trafficCacheExpiry;
            int maxSize = this._trafficMaxCacheSize;
            if (s_weightFunction == null) {
                s_weightFunction = GetWeight;
            }
            Combiner<int, string, Zennetia.SyraLor.GeoStream.Server.SuperTile> weightFunction = s_weightFunction;
            if (s_clock == null) {
                s_clock = GetNow;
            }
            return new ExpiringWeightedCache<string, Zennetia.SyraLor.GeoStream.Server.SuperTile>(delay, expiry, maxSize, weightFunction, s_clock);
        }

        public void Add(Zennetia.SyraLor.GeoStream.Server.SuperTile superTile)
        {
            // Unrendered tiles are rejected before any collection changes, so no cache ever holds
            // one.
            if (!superTile.IsRendered) {
                throw new Exception("Tried to add SuperTile to cache that hadn't been rendered");
            }
            string key = superTile.Key;
            Zennetia.SyraLor.GeoStream.Server.TileRequestType requestType = superTile.RequestType;
            lock (_lock) {
                this._weakCache.Add(key, superTile);
                if (requestType == Zennetia.SyraLor.GeoStream.Server.TileRequestType.Traffic) {
                    this._trafficCache.Add(key, superTile);
                } else {
                    this._orderedTiles.InsertOrdered(superTile);
                }
            }
            // The background task is queued after the lock is released, so the worker pool call
            // never runs while _lock is held; traffic tiles get no such task.
            if (requestType != Zennetia.SyraLor.GeoStream.Server.TileRequestType.Traffic) {
                SuperTileCacheTask task = new SuperTileCacheTask(superTile);
                Zennetia.SyraLor.GeoStream.Server.WorkerPool.AddBackgroundTask(task);
            }
        }

        public bool TryGetSuperTile(string key, out Zennetia.SyraLor.GeoStream.Server.SuperTile superTile)
        {
            superTile = null;
            Zennetia.SyraLor.GeoStream.Server.SuperTile cached;
            lock (_lock) {
                // Because of the short-circuit, the traffic cache is searched only when _weakCache
                // has no entry for the key.
                if (this._weakCache.TryGetValue(key, out cached) || this._trafficCache.TryGetValue(key, out cached)) {
                    // An expired tile is removed from its own collection and from _weakCache and
                    // reported as a miss, so the caller never receives it.
                    if (cached.IsExpired) {
                        this.RemoveSuperTile(cached);
                        return false;
                    } else {
                        superTile = cached;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the tile out of the ordered chain only; it can still be found by key through
        /// _weakCache.
        /// </summary>
        public void SoftRemove(Zennetia.SyraLor.GeoStream.Server.SuperTile superTile)
        {
            lock (_lock) {
                this._orderedTiles.RemoveItem(superTile);
            }
        }

        private void RemoveSuperTile(Zennetia.SyraLor.GeoStream.Server.SuperTile superTile)
        {
            // The request type decides which holder to clear, the traffic cache or the ordered
            // chain, before the key is dropped from _weakCache.
            Zennetia.SyraLor.GeoStream.Server.TileRequestType requestType = superTile.RequestType;
            lock (_lock) {
                if (requestType == Zennetia.SyraLor.GeoStream.Server.TileRequestType.Traffic) {
                    this._trafficCache.Remove(superTile.Key);
                } else {
                    this.SoftRemove(superTile);
                }
                this._weakCache.Remove(superTile.Key);
            }
        }

        public bool DiscardOneSuperTile()
        {
            // The forced collection and finalizer wait run only when a tile was actually removed;
            // otherwise the call returns false without collecting.
            if (this.RemoveOneSuperTile()) {
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                return true;
            }
            return false;
        }

        private bool RemoveOneSuperTile()
        {
            Zennetia.SyraLor.GeoStream.Server.SuperTile removedSuperTile = null;
            lock (_lock) {
                // Non-traffic tiles are evicted first, and the traffic cache gives up its oldest
                // entry only once the chain is empty. Here only that holder is cleared, not
                // _weakCache.
                if (this._orderedTiles.Count > 0) {
                    removedSuperTile = this._orderedTiles.RemoveLast();
                } else {
                    removedSuperTile = this._trafficCache.PopOldest();
                }
            }
            // A null result from either removal reports that nothing was discarded.
            return removedSuperTile != null;
        }

		/// <summary>
		/// Never returns a negative value: it gives 1 when second was accessed later than first,
		/// else 0. With first accessed at 10:00 and second at 10:05 the result is 1; swapped or
		/// equal, it is 0.
		/// </summary>
		private static int CompareLastAccessed(Zennetia.SyraLor.GeoStream.Server.SuperTile first, Zennetia.SyraLor.GeoStream.Server.SuperTile second)
        {
			if (second.LastAccessed > first.LastAccessed) {
				return 1;
			}
			return 0;
        }

		/// <summary>
		/// Every traffic tile gets weight 1, whatever its key or content.
		/// </summary>
		private static int GetWeight(string key, Zennetia.SyraLor.GeoStream.Server.SuperTile superTile)
        {
            return 1;
        }

		/// <summary>
		/// The traffic cache reads local time through this delegate.
		/// </summary>
		private static DateTime GetNow()
        {
            return DateTime.Now;
        }
    }
}
