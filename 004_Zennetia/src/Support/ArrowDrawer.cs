using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Zennetia.SyraLor;

namespace Support
{
	/// <summary>
	/// The native map a style is run on: a native mapper (pixel buffer plus the label mask and
	/// overlay grids) of the map's size. DrawMap/RenderImage runs the style on it for the map's
	/// current view and copies the pixels onto the graphics; the label grids can be carried over
	/// from another map so labels drawn there are avoided.
	/// </summary>
	internal class ArrowDrawer : Map
	{
		/// <summary>Called by the native side with the links about to be drawn, so a caller can change them.</summary>
		internal delegate void LabelFilterDelegate(IntPtr links, int count);

		private readonly Map owner;
		private NativeMapperHandle mapper;
		private IntPtr labelCache;
		private IntPtr labelBounds;

		public ArrowDrawer(LatLon center, int width, int height, double zoom)
			: base(center, width, height, zoom)
		{
			owner = this;
		}

		/// <summary>The native side of a managed map: it follows the owner's view.</summary>
		internal ArrowDrawer(Map owner)
			: base(owner.Center, owner.Size.Width, owner.Size.Height, owner.Zoom)
		{
			this.owner = owner;
		}

		/// <summary>The label mask grid of the last drawing.</summary>
		internal IntPtr LabelCache { get { return Mapper.IsDisposed ? labelCache : Mapper.Mask; } }

		/// <summary>The label overlay grid of the last drawing.</summary>
		internal IntPtr LabelBounds { get { return Mapper.IsDisposed ? labelBounds : Mapper.Overlay; } }

		private NativeMapperHandle Mapper
		{
			get
			{
				if (mapper == null || mapper.IsDisposed)
				{
					mapper = new NativeMapperHandle(SyraLorNative.CreateMapper(owner.Size.Width, owner.Size.Height, ToggleState.On));
				}
				return mapper;
			}
		}

		/// <summary>Starts the next drawing with the label grids of another map.</summary>
		internal void CopyLabelState(IntPtr cache, IntPtr bounds)
		{
			labelCache = cache;
			labelBounds = bounds;
		}

		/// <summary>Draws the style with a filter that sees (and may change) every link drawn.</summary>
		internal void RenderLinkAreaRenderer(Graphics graphics, LabelFilterDelegate linkFilter, IntPtr customRenderer, MapStyle style, bool showLabels)
		{
			RenderImage(graphics, linkFilter, customRenderer, style, showLabels);
		}

		internal void DrawMap(Graphics graphics, LabelFilterDelegate labelFilter, IntPtr customRenderer, MapStyle style, bool showLabels)
		{
			RenderImage(graphics, labelFilter, customRenderer, style, showLabels);
		}

		/// <summary>
		/// Runs the style on the native mapper for the owner's view and draws the result. Nothing
		/// is drawn when the native engine gives no mapper.
		/// </summary>
		internal void RenderImage(Graphics graphics, LabelFilterDelegate labelFilter, IntPtr customRenderer, MapStyle style, bool showLabels)
		{
			NativeMapperHandle native = Mapper;
			if (native.IsDisposed)
			{
				return;
			}
			MapQuery query = CreateQuery();
			IntPtr mask = labelCache != IntPtr.Zero ? labelCache : native.Mask;
			IntPtr overlay = labelBounds != IntPtr.Zero ? labelBounds : native.Overlay;
			SyraLorNative.GenerateMap(native.Handle, ref query, owner.Zoom, showLabels ? ToggleState.On : ToggleState.Off,
				default(SearchFlags), IntPtr.Zero, labelFilter, customRenderer, null, IntPtr.Zero, ref mask, ref overlay);
			labelCache = mask;
			labelBounds = overlay;
			using (var image = new Bitmap(owner.Size.Width, owner.Size.Height, native.Stride, PixelFormat.Format32bppArgb, native.PixelData))
			{
				graphics.DrawImageUnscaled(image, 0, 0);
			}
		}

		/// <summary>The view handed to the native side: the corners and centres of the map.</summary>
		private MapQuery CreateQuery()
		{
			int w = owner.Size.Width, h = owner.Size.Height;
			var query = new MapQuery();
			query.mapSize = LatLon.FromXY((uint)w, (uint)h);
			query.topleft = owner.XYtoLatLon(0, 0);
			query.topright = owner.XYtoLatLon(w, 0);
			query.bottomleft = owner.XYtoLatLon(0, h);
			query.bottomright = owner.XYtoLatLon(w, h);
			query.center = owner.XYtoLatLon(w / 2, h / 2);
			query.topcenter = owner.XYtoLatLon(w / 2, 0);
			query.bottomcenter = owner.XYtoLatLon(w / 2, h);
			query.leftcenter = owner.XYtoLatLon(0, h / 2);
			query.rightcenter = owner.XYtoLatLon(w, h / 2);
			query.rotation = owner.Heading;
			return query;
		}

		/// <summary>One image per style layer (the base map and each auxiliary layer).</summary>
		internal ImageTile[] GetLayers()
		{
			int layers = owner.Style == null ? 1 : Math.Max(1, owner.Style.VariableCount);
			var tiles = new List<ImageTile>();
			for (int i = 0; i < layers; i++)
			{
				var bitmap = BitmapFactory.CreateBitmap(owner.Size.Width, owner.Size.Height, PixelFormat.Format32bppArgb);
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					if (owner.Style != null) RenderImage(graphics, null, IntPtr.Zero, owner.Style, i == 0);
				}
				tiles.Add(new ImageTile(bitmap, Mapper.IsDisposed));
			}
			return tiles.ToArray();
		}

		internal ImageTile[] GetMapTiles()
		{
			return GetLayers();
		}

		/// <summary>Draws a native line path (such as an arrow path) with the style's pens.</summary>
		internal void Polyline(Graphics graphics, MapStyle style, IntPtr path, LabelFilterDelegate labelFilter, bool showLabels)
		{
			RenderImage(graphics, labelFilter, path, style ?? owner.Style, showLabels);
		}

		protected override void Dispose(bool disposing)
		{
			if (mapper != null)
			{
				mapper.Release(false);
			}
			base.Dispose(disposing);
		}
	}
}

namespace Support
{
	/// <summary>What a label render context keeps between the passes of one drawing.</summary>
	internal class RenderSessionState
	{
	}
}
