/*
 * Runs on a work-intensive worker pool. It takes a super tile apart into its sub-tile images,
 * writes each image to the tile cache, then soft-removes the super tile from Tile.superTileCache.
 * The task holds the super tile only through a weak reference, so a tile collected before the job
 * runs is logged and skipped. While the job runs it reports a slicing status and then a caching
 * status.
 */
using System;
using System.Drawing;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.GeoStream.Server;
namespace Support {
	class SuperTileCacheTask : WorkerPoolTask {
		string superTileKey;
		WeakReference superTileReference;
		
		internal SuperTileCacheTask(SuperTile superTile)
		: base(WorkerPoolType.WorkIntensive, GeoStreamSettings.GeoStreamLog, TimeSpan.Zero) {
			// The key is copied now so RequestKey and the log message still work after the super
			// tile has been collected.
			superTileKey = superTile.CacheKey;
			superTileReference = new WeakReference(superTile);
		}
		public override string RequestKey {
			get {
				return String.Format("SuperTileCacheTask_{0}", superTileKey);
			}
		}
		public override void DoJob() {
			var supertile = (SuperTile)superTileReference.Target;
			if (supertile == null) {
				Logger.Info("SuperTile {0} had been finalized and wasn't cached", superTileKey);
				return;
			}
			if (!supertile.IsDisposed) {
				SliceSuperTile(supertile);
				CacheSuperTile(supertile);
			
				Tile.superTileCache.SoftRemove(supertile);
			}
		}
		void SliceSuperTile(SuperTile superTile) {
			WorkerPool.DoForCurrentTask(SetSlicingStatus);
			// Called without an action, so each sub-tile image is produced and then ignored; only
			// the caching pass stores images, and it skips null ones.
			ForEachSubTile(superTile);
		}
		void CacheSuperTile(SuperTile superTile) {
			WorkerPool.DoForCurrentTask(SetCachingStatus);
			ForEachSubTile(superTile, CacheSubTile);
			void CacheSubTile(SubTile subTile, Image image) {
				Tile.AddTileToCache(superTile.CacheKey,
					subTile.X, subTile.Y,
					subTile.BasemapLayer,
					superTile.CreatedTime,
					image);
				subTile.HasPersistentCacheEntry = true;
			}
		}
		void ForEachSubTile(SuperTile superTile, Action<SubTile, Image> action = null) {
			bool discarded;
			Image image;
			foreach (var subTile in superTile.SubTiles)
			{
				image = superTile.GetTile(subTile, out discarded);
				if (image != null && action != null) {
					action(subTile, image);
				}
			}
		}
		
		static void SetSlicingStatus(IWorkerPoolTask task) {
			task.Status = RequestStatus.SlicingSuperTile;
		}
		
		static void SetCachingStatus(IWorkerPoolTask task) {
			task.WorkerPoolType = WorkerPoolType.WaitIntensive;
			task.Status = RequestStatus.CachingSuperTile;
		}
	}
}
