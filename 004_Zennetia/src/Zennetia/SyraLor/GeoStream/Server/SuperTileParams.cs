namespace Zennetia.SyraLor.GeoStream.Server
{
	/// <summary>
	/// Where a super tile lies and how big it is, worked out from the tile request: the world is
	/// Zoom super tiles across, each TilesPerSide tiles of TileSize pixels per side.
	/// </summary>
	public class SuperTileParams
	{
		internal SuperTileParams(TileParams tileParams)
		{
			TilesPerSide = tileParams.TilesPerSuperTile;
			TileSize = tileParams.TileSize;
			MapSize = tileParams.TileSize * tileParams.TilesPerSuperTile;
			MapRenderingScale = tileParams.DisplayScale;
			Zoom = tileParams.Zoom;
			X = tileParams.X / tileParams.TilesPerSuperTile;
			Y = tileParams.Y / tileParams.TilesPerSuperTile;
			UseAuxiliaryLayers = tileParams.BasemapLayer.IsAuxiliaryLayer;
			TileBounds = tileParams.TileBounds;
		}

		/// <summary>The super tile's column in the Zoom x Zoom grid.</summary>
		public int X { get; private set; }

		/// <summary>The super tile's row in the Zoom x Zoom grid.</summary>
		public int Y { get; private set; }

		/// <summary>The same as X: the super tile column the requested tile falls in.</summary>
		public int XTile { get { return X; } }

		/// <summary>The same as Y: the super tile row the requested tile falls in.</summary>
		public int YTile { get { return Y; } }

		/// <summary>The number of super tiles across the world.</summary>
		public int Zoom { get; private set; }

		public int TilesPerSide { get; private set; }

		public int TileSize { get; private set; }

		/// <summary>The super tile's width and height in pixels.</summary>
		public int MapSize { get; private set; }

		/// <summary>The display scale the map is drawn at (1 or 2).</summary>
		public int MapRenderingScale { get; private set; }

		public bool UseAuxiliaryLayers { get; private set; }

		// The names the page resolver reads: the size in pixels and the super tile column and row.
		public int Size { get { return MapSize; } }
		public int Column { get { return X; } }
		public int Row { get { return Y; } }

		public BoundingBox TileBounds { get; private set; }

		/// <summary>The part of a cache key that says where the super tile is.</summary>
		public string InRepositoryKeyFragment
		{
			get { return string.Format("{0}/{1}/{2}/{3}", Zoom, X, Y, TilesPerSide); }
		}

		/// <summary>The part of a cache key that says how the super tile is drawn.</summary>
		public string DisplayKeyFragment
		{
			get { return string.Format("{0}x{1}{2}", TileSize, MapRenderingScale, UseAuxiliaryLayers ? "a" : ""); }
		}
	}
}
