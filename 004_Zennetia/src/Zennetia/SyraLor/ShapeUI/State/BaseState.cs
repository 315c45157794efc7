/*
 * Base for shape-editing states. Its lifecycle and render methods do nothing, and its mouse
 * handlers all return false, so subclasses override only what they need. Shared helpers draw the
 * layer's shapes in priority order, optionally holding some back, and convert between screen
 * points and coordinates through the layer's map.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.ShapeUI.State
{
	public abstract class BaseState : IState
	{
		public const int POINT_HIT_RADIUS = 10;
		public const int EDGE_HIT_RADIUS = 5;
		public const int POINT_RADIUS = 9;
		protected ShapeLayer m_layer = null;

		// STATE IMPLEMENTATION
		public BaseState(ShapeLayer layer)
		{
			m_layer = layer;
		}

		public virtual void Begin()
		{
		}

		public virtual void End()
		{
		}

		// DRAWING
		public virtual void Render(System.Drawing.Graphics graphics,
			RenderContext rc)
		{
		}

		// MOUSE EVENTS
		public virtual bool OnMouseMove(object sender, MouseEventArgs e)
		{
			return false;
		}

		public virtual bool OnMouseUp(object sender, MouseEventArgs e)
		{
			return false;
		}

		public virtual bool OnMouseDown(object sender, MouseEventArgs e)
		{
			return false;
		}

		public virtual bool OnMouseClick(object sender, MouseEventArgs e)
		{
			return false;
		}

		public virtual bool OnMouseLeave(object sender, EventArgs e)
		{
			return false;
		}

		public virtual void Apply()
		{
		}

		/// <summary>
		/// Draws the layer's shapes for the current map view, except those matching pred. Those are
		/// returned in priority order so the caller can deal with them itself.
		/// </summary>
		protected List<ShapeEntity> RenderShapesExcept(System.Drawing.Graphics graphics,
			RenderContext rc, Predicate<ShapeEntity> pred)
		{
			List<ShapeEntity> ret = new List<ShapeEntity>();
			List<ShapeEntity> objs = new List<ShapeEntity>(m_layer.QueryShapes(rc.Map));
			// Shapes are drawn in ascending priority, so higher priorities are drawn over lower
			// ones. List.Sort is not stable, so shapes with equal priority have no set order.
			objs.Sort(delegate(ShapeEntity a, ShapeEntity b)
			{
				return a.Priority.CompareTo(b.Priority);
			});

			foreach (ShapeEntity shape in objs)
			{
				if (pred(shape))
					ret.Add(shape);
				else
					shape.Render(graphics, rc);
			}
			return ret;
		}

		/// <summary>
		/// Same as RenderShapesExcept, but draws every shape.
		/// </summary>
		protected void RenderShapes(System.Drawing.Graphics graphics,
			RenderContext rc)
		{
			List<ShapeEntity> objs = new List<ShapeEntity>(m_layer.QueryShapes(rc.Map));
			objs.Sort(delegate(ShapeEntity a, ShapeEntity b)
			{
				return a.Priority.CompareTo(b.Priority);
			});
			foreach (ShapeEntity shape in objs)
			{
				shape.Render(graphics, rc);
			}
		}

		#region Proj/Unproj
		/// <summary>
		/// Unproject and Project convert between screen points and coordinates in opposite
		/// directions, using the layer's map.
		/// </summary>
		public LatLon Unproject(Point pt)
		{
			return m_layer.Map.XYtoLatLon(pt.X, pt.Y);
		}

		public Point Project(LatLon loc)
		{
			int x;
			int y;
			m_layer.Map.LatLontoXY(out x, out y, loc);
			return new Point(x, y);
		}
		#endregion
	}
}
