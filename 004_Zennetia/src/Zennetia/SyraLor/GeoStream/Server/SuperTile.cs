namespace Zennetia.SyraLor.GeoStream.Server
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Threading;

    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Exceptions;
    using Zennetia.SyraLor.ImageUtils;
    using Zennetia.SyraLor.Util;
    using Support;

    /// <summary>
	/// Provides Rendering and GetTile methods to assemble a Zennetia Style Tile from map data.
	/// </summary>
	public abstract class SuperTile : IDisposable
	{
		public string ErrorMessage;
		internal readonly long Id;
		internal readonly int TilesPerSide;
		internal ImageTile[] images;

		// The names the tile mappers use for the layer images, the super tile's pixel size and
		// its parameters.
		internal ImageTile[] baseImages { get { return images; } set { images = value; } }
		internal int _metreSize { get { return _mapSize; } }
		internal SuperTileParams _superTileParams { get { return Params; } }

		/// <summary>When the super tile was made; its sub tiles are cached with this time.</summary>
		private readonly DateTime createdTime = DateTime.Now;

		/// <summary>When a tile was last taken from this super tile; the cache drops the least recent first.</summary>
		internal DateTime LastAccessed { get; private set; }

		// The names the super tile cache and its caching task use: the cache key and the
		// creation time.
		internal string Key { get { return CacheKey; } }
		internal DateTime CreatedTime { get { return createdTime; } }

		/// <summary>The number of layer images this super tile brings to a merge (at least one).</summary>
		internal int GetMergeImagesShift()
		{
			return images == null ? 1 : Math.Max(1, images.Length);
		}

		internal IEnumerable<SubTile> SubTiles
		{
			get
			{
				if (IsDisposed)
					throw new ObjectDisposedException("Cannot enumerate through SubTiles of a disposed SuperTile");
				if (!IsRendered)
					throw new MethodCalledOutOfOrderException("SuperTile must be rendered before SubTiles can be enumerated through");

				// Enumerates x, then y, then layer, and skips blank layers.
				var tiles = _subTiles;
				var xMax = tiles.GetUpperBound(0);
				var yMax = tiles.GetUpperBound(1);
				var zMax = tiles.GetUpperBound(2);
				for (var x = tiles.GetLowerBound(0); x <= xMax; x++)
				{
					for (var y = tiles.GetLowerBound(1); y <= yMax; y++)
					{
						for (var z = tiles.GetLowerBound(2); z <= zMax; z++)
						{
							var subTile = tiles[x, y, z];
							if (subTile != null)
							{
								yield return subTile;
							}
						}
					}
				}
			}
		}
		protected readonly int _x;
		protected readonly int _y;
		protected readonly int _zoom;
		protected readonly int _mapSize;
		protected readonly int _tileSize;
        protected readonly bool _useAuxiliaryLayers;
		internal readonly SuperTileParams Params;
		protected Country[] _cornerCountries;
		protected IMapRenderer _renderer;

		protected bool _rendered;

		private TileCacheSettings _cacheSettings;

		private SubTile[,,] _subTiles;

		#region Cleanup Fields
		private bool isDisposed;

		#endregion

		private bool[] IsBlankInLayer;

		public Map Map;

		protected class LabelsMask : IMapRenderer
		{
			#region IMapRenderer Members

			public RenderMode RequiredRendermodes
			{
				get { return RenderMode.PreLabelling; }
			}

			public void Render(System.Drawing.Graphics graphics, RenderContext rc)
			{
				int borderPixels = rc.Map.DisplayScale * 50;

				if (rc.Mode == RenderMode.PreLabelling)
				{
					// Covers a strip 50 × DisplayScale wide on each of the four edges during
					// pre-labelling. This is the border that tile cutting later skips.
					rc.Place(0, 0, rc.Map.Size.Width, borderPixels, 0, 0, RenderMask.Both);
					rc.Place(0, rc.Map.Size.Height - borderPixels, rc.Map.Size.Width, borderPixels, 0, 0, RenderMask.Both);
					rc.Place(0, 0, borderPixels, rc.Map.Size.Height, 0, 0, RenderMask.Both);
					rc.Place(rc.Map.Size.Width - borderPixels, 0, borderPixels, rc.Map.Size.Height, 0, 0, RenderMask.Both);
				}
			}

			#endregion
		}

		internal const int MaxMapSize = 16000;

		private static long objectCount;

		protected abstract void DoRender(MapStyle style);

		protected SuperTile()
		{
		}

		/// <summary>
		/// Subclass constructors should use this constructor.
		/// </summary>
		/// <remarks>
		/// This overload allows specifying a mapType
		/// </remarks>
		protected SuperTile(SuperTileParams superParams, MapType mapType, IMapRenderer renderer, TileCacheSettings cacheSettings)
		{
			VerifySuperParams(superParams);
			// Interlocked keeps Ids unique when tiles are built on several threads.
			Id = Interlocked.Increment(ref objectCount);
			_x = superParams.X;
			_y = superParams.Y;
			_zoom = superParams.Zoom;
			_mapSize = superParams.MapSize;
			_tileSize = superParams.TileSize;
			TilesPerSide = superParams.TilesPerSide;
		    _useAuxiliaryLayers = superParams.UseAuxiliaryLayers;
			_renderer = renderer;
			_cacheSettings = cacheSettings;
			Params = superParams;
			Map = CreateMap(superParams, mapType);
		}

		/// <summary>
		/// Subclass constructors should use this constructor.
		/// </summary>
		/// <remarks>
		///	This overload defaults mapType to MapType.LocalMap.
		/// </remarks>
		protected SuperTile(SuperTileParams superParams, TileCacheSettings cacheSettings) :
			this(superParams, MapType.LocalMap, null, cacheSettings)
		{
		}

		private void VerifySuperParams(SuperTileParams superParams)
		{
			if (superParams.MapSize > MaxMapSize)
			{
				throw new ArgumentException("Max Map Size is " + MaxMapSize, "MapSize");
			}
			if (superParams.MapSize <= 0)
			{
				throw new ArgumentException("Map Size cannot be 0 or negative", "MapSize");
			}
			if (superParams.X < 0 || superParams.Y < 0)
			{
				throw new ArgumentException("X and Y cannot be negative");
			}
			// X and Y index super tiles within a Zoom × Zoom grid, so they run from 0 to Zoom - 1.
			if (superParams.X > superParams.Zoom - 1 || superParams.Y > superParams.Zoom - 1)
			{
				throw new ArgumentException("X and Y cannot be larger than Zoom - 1");
			}

			if (superParams.TilesPerSide < 1)
				throw new ArgumentException("TilesPerSuperTile must be positive", "TilesPerSuperTile");
			// TilesPerSide must be even.
			if (superParams.TilesPerSide % 2 != 0)
				throw new ArgumentException("TilesPerSuperTile must be a multiple of 2", "TilesPerSuperTile");
		}

		/// <summary>
		/// Creates a  "dummy" map that is *not* for rendering, but just to put the view LatLon in the
		/// right place and to get at proper scale.
		/// </summary>
		internal static Map CreateMap(TileParams tileRequest, MapType type)
		{
			var superParams = new SuperTileParams(tileRequest);
			return CreateMap(superParams, type);
		}

		// Sets up a Map, with mapSize representing 1km at a scale of 50 (1 metre per pixel)
		private static Map CreateMap(SuperTileParams superParams, MapType type)
		{
			Map map;
			// The whole world is Zoom super tiles per side, e.g. Zoom 4 with MapSize 1000 gives
			// 4000.
			var logicalSize = superParams.MapSize * superParams.Zoom;
			// 50 is the number of extra pixels to add around the edge of the map

			var borderSize = superParams.MapRenderingScale * 50;

			if (type == MapType.MapOverlay)
			{
				map = new RenderedMap(new LatLon(0, 0), logicalSize, logicalSize, 18000);
			}
			else
			{
				map = new Map(new LatLon(0, 0), logicalSize, logicalSize, 18000);
			}
			map.Projected = false;
			// Set the center of the map to ensure that the LatLon<-->XY mapping works
			// properly
			map.Center = map.XYtoLatLon(superParams.X * superParams.MapSize + superParams.MapSize / 2, superParams.Y * superParams.MapSize + superParams.MapSize / 2);
			map.State.DisplayScale = superParams.MapRenderingScale; // Work in 1 metre per pixel by default.

			// Make sure to zoom out as well (by default Map is actually at a scale of 18, so 1 metre would show as 37 metres
			if (superParams.Zoom == 1)
			{
				map.Size = new Size(superParams.MapSize, superParams.MapSize);
				map.Zoom = 18000;
			}
			else
			{
				var size = superParams.MapSize + borderSize * 2;
				map.Size = new Size(size, size);
				// Scale grows with the bordered size so the inner MapSize pixels still cover one
				// super tile. For MapSize 1000, Zoom 4 and scale 1, size is 1100 and Zoom is 18000
				// / 4 / 1000 * 1100 = 4950. The 18000d keeps the division in floating point.
				map.Zoom = 18000d / superParams.Zoom / superParams.MapSize * size;
			}

			return map;
		}

		protected void PrepareForTileMapping(IMapRenderer renderer)
		{
			var rList = new RendererList();

			if (renderer != null)
				rList.Add(renderer);

			if (_zoom != 1)
			{
				rList.Add(new LabelsMask());
				// Matches the 50 × scale border that CreateMap adds when zoom is not 1.
				Map.State.ClipBorderPixels = 50 * Map.DisplayScale;
			}
			else
			{
				// At zoom 1 there is no border, so nothing is clipped.
				Map.ShouldRenderCopyright = false;
				Map.State.ClipBorderPixels = 0;
			}

			Map.Renderer = rList;
			Map.State.IsTileMapper = true;
			// The flag is set only when the style already declares it.
			if (Map.Style.HasParameter("tileserver")) Map.Style.SetParameter("tileserver", true);
		}


		#region Public Properties

		public virtual bool IsRendered
		{
			get
			{
				lock (this)
					return _rendered;
			}
			private set
			{
				lock (this)
					_rendered = value;
			}
		}

		/// <summary>
		/// True after being disposed.
		/// </summary>
		public bool IsDisposed
		{
			get
			{
				lock (this)
					return isDisposed;
			}
			set
			{
				isDisposed = value;
			}
		}

		internal virtual int Zoom
		{
			get { return _zoom; }
		}

		internal virtual int MapSize
		{
			get { return _mapSize; }
		}

		internal virtual string CacheKey
		{
			get { return _cacheSettings.Key; }
		}

		internal DateTime Expiry
		{
			get { return _cacheSettings.Expiry; }
		}

		internal bool IsExpired
		{
			// Compared against local time.
			get { return DateTime.Now > Expiry; }
		}

		internal TileRequestType RequestType
		{
			get { return _cacheSettings.TileRequestType; }
		}
		#endregion

		/// <summary>
		/// Render a tile at scale 50 where 1 unit of MapSize is 1 metre. (Not 1 pixel)
		/// </summary>
		/// <seealso cref="GetTile(int, int, out bool)"/>
		public virtual void Render(MapStyle style)
		{
			lock (this)
			{
				// Repeat calls return at once. The lock means concurrent callers render only once.
				if (IsRendered) return;

				WorkerPool.DoForCurrentTask(x => x.Status = RequestStatus.Rendering);

				DoRender(style);

				// This runs inside lock(this), so GetTile callers, which take the same lock, only
				// see the subtile arrays once they are complete.
				IsRendered = true;

				IsBlankInLayer = new bool[images.Length];
				_subTiles = new SubTile[TilesPerSide, TilesPerSide, images.Length];

				for (var index = 0; index < images.Length; index++)
				{
					// Blank layers get no SubTile and their bitmap is freed at once. GetTile then
					// returns an empty bitmap for them.
					if (images[index].IsBlank)
					{
						// Taking the image's lock keeps the dispose from overlapping a draw that
						// holds the same lock.
						lock (images[index].Image)
						{
							IsBlankInLayer[index] = true;
							images[index].Image.Dispose();
						}
						continue;
					}

					for (var cols = 0; cols < TilesPerSide; cols++)
					{
						for (var rows = 0; rows < TilesPerSide; rows++)
						{
							_subTiles[cols, rows, index] = new SubTile(cols, rows,
								BasemapLayer.FromIndex(index), GetTile);
						}
					}
				}
			}
		}

		private Image GetTile(int tileX, int tileY, BasemapLayer basemapLayer)
		{
			Bitmap result = null;

			JobTimeoutRunner.Run(() =>
			{
				Bitmap bitmap;
				lock (this)
				{
					// Each tile is MapSize / TilesPerSide pixels square, e.g. 1000 / 4 = 250.
					var size = MapSize / TilesPerSide;
					bitmap = BitmapFactory.CreateBitmap(size, size, PixelFormat.Format32bppArgb);
					using (var graphics = Graphics.FromImage(bitmap))
					{
						lock (images[basemapLayer.Index].Image)
						{
							if (_zoom == 1)
							{
								// At zoom 1 the map has no border, so only the tile position is
								// subtracted.
								graphics.DrawImage(images[basemapLayer.Index].Image,
									-(tileX * _tileSize),
									-(tileY * _tileSize));
							}
							else
							{
								// Shifts past the 50 × MapRenderingScale border so tile (0,0)
								// starts at the inner edge. For tileX 1, _tileSize 250 and scale
								// 1, the source is drawn at x = -300.
								graphics.DrawImageUnscaled(images[basemapLayer.Index].Image, new Point(
									-(tileX * _tileSize + Params.MapRenderingScale * 50),
									-(tileY * _tileSize + Params.MapRenderingScale * 50)));
							}
						}
					}
				}
				// Quantizing happens outside lock(this), so other tile requests are not held up
				// while this one compresses.
				result = (Bitmap)ImageCompressor.QuantizeTo8bpp(bitmap);
			}, UpdateRenderingStatistics);

			return result;
		}

		public RenderMode RequiredRendermodes
		{
			get { return RenderMode.PostLabelling; }
		}

		/// <param name="tilex">The tilex which occurs within the range _x* k --> _x*k+TilePerSuperTile -1 </param>
		/// <param name="tiley">The tiley which occurs within the range _y* k --> _y*k+TilePerSuperTile -1 </param>
		/// <param name="wasTileGenerated">true if image bytes were created as a result of this calls</param>
		public virtual Image GetTile(int tilex, int tiley, out bool wasTileGenerated)
		{
			return GetTile(tilex, tiley, default(BasemapLayer), out wasTileGenerated);
		}

		public virtual Image GetTile(int tilex, int tiley, BasemapLayer basemapLayer, out bool wasTileGenerated)
		{
			if (IsDisposed)
				throw new ObjectDisposedException("Cannot call GetTile on disposed SuperTile");
			if (!IsRendered)
				throw new MethodCalledOutOfOrderException("SuperTile must be rendered before GetTile is called");
			LastAccessed = DateTime.Now;

			lock (this)
			{
				var index = basemapLayer.Index;

				SubTile subTile = null;

				// A layer index past the image count yields an empty tile instead of an index
				// error. This happens when only one combined image exists.
				if (index < GetImageCount())
				{
					subTile = _subTiles[tilex, tiley, basemapLayer.Index];
				}

				if (subTile == null)
				{
					wasTileGenerated = false;
					return BitmapFactory.CreateBitmap(_tileSize, _tileSize);
				}

				// Read before Image is fetched, so it reflects the state before this call.
				wasTileGenerated = !subTile.HasImage;
				lock (subTile)
				{
					return subTile.Image;
				}
			}
		}

		public virtual Image GetTile(SubTile subTile, out bool wasTileGenerated)
		{
			return GetTile(subTile.X, subTile.Y, subTile.BasemapLayer, out wasTileGenerated);
		}

		public Country[] GetCountries()
		{
			if (_cornerCountries == null)
			{
				_cornerCountries = new Country[4];

				using (var map = new Map(new LatLon(0, 0), MapSize * _zoom, MapSize * _zoom, 18000))
				{
					map.Projected = false;		// Set the center of the map to ensure that the LatLon<-->XY mapping works
												// properly
					map.Center = map.XYtoLatLon(_x * MapSize + MapSize / 2, _y * MapSize + MapSize / 2);

					// This is the full bordered side, not the border width, e.g. 1000 + 100 =
					// 1100. It mirrors the sizing in CreateMap.
					var borderSize = MapSize + 50 * Params.MapRenderingScale * 2;

					// Make sure to zoom out as well (by default Map is actually at a scale of 18, so 1 metre would show as 37 metres
					if (_zoom == 1)
					{
						map.Size = new Size(MapSize, MapSize);
						map.Zoom = 18000;
					}
					else
					{
						map.Size = new Size(borderSize, borderSize);
						map.Zoom = 18000d / _zoom / MapSize * borderSize;
					}

					for (var x = 0; x <= 1; x++)
						for (var y = 0; y <= 1; y++)
						{
							var address = GeoCoder.ReverseGeoCode(map.XYtoLatLon(x * MapSize, y * MapSize));
							// Corners are stored as x * 2 + y: 0 top-left, 1 bottom-left, 2
							// top-right, 3 bottom-right. A failed lookup gives Country.Unknown.
							_cornerCountries[x * 2 + y] = address == null ? Country.Unknown : address.Country;
						}
				}
			}

			return _cornerCountries;
		}

		internal virtual int GetImageCount()
		{
			lock (this)
				return IsDisposed ? 0 : images.Length;
		}

		/// <param name="style">Do NOT dispose this map style</param>
		protected void CreateImages(MapStyle style)
		{
			// One combined image is used for rendered maps or styles with no variables. Otherwise
			// there is one image per layer, in the order that BasemapLayer.FromIndex maps to.
			if (Map is RenderedMap || (style != null && style.VariableCount == 0))
			{
				images = new[] { new ImageTile(BitmapFactory.CreateBitmap(Map.GetMap())) };
			}
			else
			{
				images = ArrayUtils.ConvertAll(Map.MapObject.GetLayers(),
					x => new ImageTile(BitmapFactory.CreateBitmap(x.Image), x.IsBlank));
			}
		}

		#region Cleanup

		protected virtual void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
				if (disposing)
				{
					lock (this)
					{
						if (_subTiles != null)
							foreach (var subTile in _subTiles)
								if (subTile != null)
									subTile.Dispose();

						if (images != null && IsBlankInLayer != null)
							for (var i = 0; i < images.Length; i++)
							{
								// Blank layer images were already disposed in Render.
								if (IsBlankInLayer[i]) continue;
								var bm = images[i].Image;
								lock (bm)
									bm.Dispose();
							}

						IsDisposed = true;
					}
				}
			}
		}

		~SuperTile()
		{
			// Dispose(false) does nothing, so the finalizer never touches the images.
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region GeoStream Statistics Reporting

		private void UpdateRenderingStatistics(TimeSpan span)
		{
			GeoStreamStatistics.RecordTileGeneration(span);

			// Only server tiles add to the WMS and satellite counters.
			var serverTile = this as ServerSuperTile;
			if (serverTile != null)
			{
				GeoStreamStatistics.IncrementWmsTilesGenerated();
				if (serverTile.usedSatellite)
				{
					GeoStreamStatistics.IncrementSatelliteTilesGenerated();
				}
			}
		}

		#endregion
	}
}
