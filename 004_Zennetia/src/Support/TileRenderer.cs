using System;
using System.Drawing;
using Zennetia.SyraLor;
using Zennetia.SyraLor.GeoStream.Server;

namespace Support
{
	/// <summary>
	/// Draws a WMS layer of the server's layer configuration over a super tile's map: the imagery
	/// for the map's area is fetched (and cached by layer) through a WmsTileRenderer.
	/// </summary>
	internal class TileRenderer : IMapRenderer
	{
		private readonly WmsTileRenderer wms;
		private bool allowGL;

		internal TileRenderer(string layerName, Map map, MapType mapType)
		{
			RendererMapType = mapType;
			wms = new WmsTileRenderer(map, layerName, map.Zoom >= Map.WorldZoom);
		}

		/// <summary>The kind of map the layer is drawn for.</summary>
		internal MapType RendererMapType { get; private set; }

		/// <summary>Whether hardware drawing may be used for this layer.</summary>
		internal void AllowGL(bool allow)
		{
			allowGL = allow;
		}

		/// <summary>The layer's imagery for the whole map.</summary>
		internal Image RenderLocalAreaMap(bool allowGL)
		{
			this.allowGL = allowGL;
			return wms.RenderImage(false);
		}

		public RenderMode RequiredRendermodes
		{
			get { return RenderMode.PreLabelling; }
		}

		public void Render(Graphics graphics, RenderContext rc)
		{
			if (rc.Mode != RenderMode.PreLabelling) return;
			using (Image image = wms.RenderImage(false))
			{
				if (image != null) graphics.DrawImageUnscaled(image, 0, 0);
			}
		}
	}

	/// <summary>
	/// Base of the WMS overlay tile requests: the requested layers (each with its renderer), the
	/// cache path of the tile type and the helpers that fetch and key super tiles.
	/// </summary>
	internal abstract class WmsTileBase : WmsTileRequestBase
	{
		/// <summary>A requested layer and the renderer that fetches its imagery.</summary>
		internal class LayerRequest
		{
			internal WmsLayer Layer;
			internal TileRenderer Renderer;
		}

		/// <summary>The cache path of the tile type and layers, e.g. "WMSOverlay/roads_rivers".</summary>
		protected string _basePath;

		internal WmsTileBase(ITile tile, Zennetia.SyraLor.GeoStream.TileParams tileParams, Zennetia.SyraLor.Diagnostics.ILogger logger, string layersString, MapStyle style)
			: base(tile, tileParams, logger, layersString, style)
		{
		}

		/// <summary>The requested layers that the server knows.</summary>
		protected System.Collections.Generic.List<LayerRequest> RequestedLayers
		{
			get
			{
				return LayerEntries.ConvertAll(entry => new LayerRequest { Layer = entry.Layer, Renderer = entry.Renderer });
			}
		}

		/// <summary>The key of a merged image: the request key with its expiry in minutes.</summary>
		protected string GetImageKey(string key, int minutes)
		{
			return string.Format("{0}/{1}", key, minutes);
		}

		/// <summary>Merges layer super tiles into one, cached under the key.</summary>
		protected SuperTile GetSuperTile(string key, SuperTile[] superTiles)
		{
			return GetSuperTile(new TileCacheSettings { Key = key, TileRequestType = TileRequestType.Wms }, superTiles);
		}
	}
}
