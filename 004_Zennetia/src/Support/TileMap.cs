/*
 * Two SuperTile subclasses render tile images inside JobTimeoutRunner.Run, each passing a timing
 * callback that records the render time in GeoStreamStatistics. LocalMapSuperTile sets the style,
 * prepares tile mapping and creates images, then at zoom 1 rewrites the left edge of every image
 * after the first, and afterwards disposes the map and, when it is disposable, the renderer.
 * ServerSuperTile needs a TileRenderer: for a LocalMap renderer it produces one whole-area image,
 * otherwise it switches on satellite imagery when the style has that parameter and counts this as
 * an upstream satellite render.
 */
using System;
using System.Drawing;
using System.Windows;
using Zennetia.SyraLor;
using Zennetia.SyraLor.GeoStream.Server;
using System.Linq;

namespace Support
{
	internal class LocalMapSuperTile : SuperTile
	{
		/// <summary>
		/// Stored by the five-argument constructor only; the other constructors leave it at its
		/// default value.
		/// </summary>
		private TileRequestType _requestType;

		internal LocalMapSuperTile()
		{
		}

		public LocalMapSuperTile(SuperTileParams tileParams, MapType mapType, IMapRenderer renderer, TileRequestType requestType, TileCacheSettings cacheSettings)
			: base(tileParams, mapType, renderer, cacheSettings)
		{
			_requestType = requestType;
		}

		/// <summary>
		/// Fixes the map type to MapType.LocalMap and passes no renderer to the base class.
		/// </summary>
		public LocalMapSuperTile(SuperTileParams tileParams, TileCacheSettings cacheSettings)
			: base(tileParams, MapType.LocalMap, null, cacheSettings)
		{
		}

		protected override void DoRender(MapStyle style)
		{
			JobTimeoutRunner.Run(() =>
			{
				Map.Style = style;
				PrepareForTileMapping(_renderer);
				CreateImages(style);

                // Only at zoom 1, and the first base image is left untouched.
                if (_zoom == 1)
			    {
                    foreach (var blankImage in baseImages.Skip(1))
                    {
                        using (var temp = BitmapFactory.CreateBitmap(1, _metreSize * _zoom))
                        {
                            using (var tempGraphics = Graphics.FromImage(temp))
                            {
                                using (var correctGraphics = Graphics.FromImage(blankImage.Image))
                                {
                                    // Drawing the image one pixel to the left puts its second
                                    // column at x = 0 of temp; if temp is one pixel wide, drawing
                                    // it back at the origin makes column 0 a copy of column 1.
                                    tempGraphics.DrawImage(blankImage.Image, -1, 0);
                                    correctGraphics.DrawImage(temp, 0, 0);
                                }
                            }
                        }
                    }
			    }

                // The renderer is disposed after the map, so this tile instance cannot render
                // again with it.
                Map.Dispose();

                var disposeable = _renderer as IDisposable;
                if (disposeable != null)
                    disposeable.Dispose();
            },
				GeoStreamStatistics.RecordLocalSuperTileRender
				);
		}
	}
	internal class ServerSuperTile : SuperTile
	{
		/// <summary>
		/// Set during rendering and read by the timing callback, so the satellite counter is only
		/// incremented for renders that enabled satellite imagery.
		/// </summary>
		internal bool usedSatellite;
		private readonly bool _allowGL;

		public ServerSuperTile(SuperTileParams tileParams, string appName, IMapRenderer renderer, MapType mapType,
			TileCacheSettings cacheSettings, bool allowGL
			)
			: base(tileParams, mapType, renderer, cacheSettings
			)
		{
			_allowGL = allowGL;
		}

		internal bool IsBaseZoom
		{
			get
			{
				return _zoom == 1;
			}
		}

		protected override void DoRender(MapStyle style)
		{
			JobTimeoutRunner.Run(() =>
			{
				// The cast throws InvalidCastException if the renderer given to the constructor is
				// not a TileRenderer.
				var renderer = ((TileRenderer)_renderer);
				renderer.AllowGL(_allowGL);
			    Map.Style = style;
				if (renderer.RendererMapType == MapType.LocalMap)
				{
				    if (Map.Style.HasParameter("tileserver"))
                        Map.Style.SetParameter("tileserver", true);
					// The whole local area is returned as a single ImageTile, and the early return
					// skips both the satellite parameter and CreateImages.
					var image = renderer.RenderLocalAreaMap(_allowGL);
					baseImages = new[]{new ImageTile(image)};
					return;
				}

				if (Map.Style.HasParameter("satellite"))
				{
					Map.Style.SetParameter("satellite", true);
					usedSatellite = true;
				}

				PrepareForTileMapping(_renderer);
				CreateImages(style);
			},
				time =>
				{
					GeoStreamStatistics.RecordWmsSuperTileRender(time);
					if (usedSatellite)
						GeoStreamStatistics.IncrementUpstreamSatelliteTiles();
				}
				);
		}
	}
}
