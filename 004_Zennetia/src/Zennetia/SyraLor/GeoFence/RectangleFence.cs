// $Workfile: RectangleFence.cs $

using System;
using System.Drawing;
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.GeoFence
{
	/// <summary>
	/// A geofence which is defined by a rectangle.
	/// </summary>
	public class RectangleFence:IGeoFence, IMapRenderer
	{
		/// <summary>
		/// The bounding box this geofence covers.
		/// </summary>
		public BoundingBox Box;
		public RectangleFence()
		{
			// The license check runs before anything else in the constructor.
			Zennetia.SyraLor.Internal.SyraLorLicense.CheckCanUseGeoFences();
		}
		/// <summary>
		/// Determines whether a given point is within this geofence.
		/// </summary>
		public bool Contains(LatLon point)
		{
			return Box.Contains(point);
		}
		#region IMapRenderer Members

		[NonSerialized]
		private System.Drawing.Pen renderPen=new Pen(Color.Blue, 1f);
		/// <summary>
		/// The pen and brush are excluded from serialization. Render skips whichever one is null.
		/// </summary>
		[NonSerialized]
		private System.Drawing.Brush renderBrush=new SolidBrush(System.Drawing.Color.FromArgb(Color.Blue.ToArgb()&0xffffff|0x32000000));

		public System.Drawing.Pen RenderPen
		{
			get
			{
				return renderPen;
			}
			set
			{
				renderPen=value;
			}
		}

		public System.Drawing.Brush RenderBrush
		{
			get
			{
				return renderBrush;
			}
			set
			{
				renderBrush=value;
			}
		}

		public RenderMode RequiredRendermodes
		{
			get
			{
				return RenderMode.PreLabelling;
			}
		}

		public void Render(System.Drawing.Graphics graphics, RenderContext rc)
		{
			// Drawing happens only in the pre-labelling pass, so labels are drawn over the fence.
			if (rc.Mode==RenderMode.PreLabelling)
			{
				IMap m=rc.Map; // just for shorthand
				BoundingBox bbox=BoundingBox;

				int x1, y1, x2, y2, x3, y3, x4, y4;

				Rectangle br=bbox.Rectangle;
				// The four corners go around the rectangle in order (lat1/lon1, lat1/lon2,
				// lat2/lon2, lat2/lon1), so the polygon is closed without crossing itself.
				m.LatLontoXY(out x1, out y1, new LatLon(br.lat1, br.lon1));
				m.LatLontoXY(out x2, out y2, new LatLon(br.lat1, br.lon2));
				m.LatLontoXY(out x3, out y3, new LatLon(br.lat2, br.lon2));
				m.LatLontoXY(out x4, out y4, new LatLon(br.lat2, br.lon1));
				if (RenderBrush!=null)
					graphics.FillPolygon(RenderBrush, new Point[]{new Point(x1, y1), new Point(x2, y2), new Point(x3, y3), new Point(x4, y4)});
				// The outline is drawn after the fill so that it stays visible on top.
				if (RenderPen!=null)
					graphics.DrawPolygon(RenderPen, new Point[]{new Point(x1, y1), new Point(x2, y2), new Point(x3, y3), new Point(x4, y4)});				
			}
		}
		#endregion

		#region IMultiMapRenderer Members

		public BoundingBox BoundingBox
		{
			get
			{
				// A new BoundingBox is built from Box on each read.
				return new BoundingBox(Box);
			}
		}

		#endregion
	}
}
