using System;
using System.Drawing;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Repositories;

namespace Support
{
    using Rectangle = System.Drawing.Rectangle;
	/// <preliminary/>
	internal class LabelRenderContext: RenderContext
	{
		IntPtr primaryGrid;
		IntPtr overlayGrid;
		RenderMode mode;

		internal RenderSessionState sessionState;
		Size size;
		IMap map;
		bool ownsGrids = false, disposed = false;
		
		internal LabelRenderContext(IMap map, NativeMapperHandle mapper)
		{
			this.map = map;
			// The mapper's mask and overlay are borrowed. ownsGrids stays false, so Dispose will
			// not destroy them.
			primaryGrid = mapper.Mask;
			overlayGrid = mapper.Overlay;
			mode = RenderMode.PreLabelling;
			size = map.Size;
		}
		internal LabelRenderContext(IMap map)
		{
			this.map = map;
			// Each grid matches the map in pixels, for example 800×600 for an 800×600 map.
			// ownsGrids makes this context responsible for destroying them.
			primaryGrid = NativeBindings.CreateGridHandle(map.Size.Width, map.Size.Height);
			overlayGrid = NativeBindings.CreateGridHandle(map.Size.Width, map.Size.Height);
			ownsGrids = true;
			mode = RenderMode.PreLabelling;
			size = map.Size;
		}

		/// <summary>
		/// Gets the Map associated with this RenderContext
		/// </summary>
		public override IMap Map
		{
			get { return map; }
		}

		/// <summary>
		/// Gets and sets a value indicating whether the context is pre-labelling or 
		/// post-labelling.
		/// </summary>
		public override RenderMode Mode
		{
			get { return mode; }
			set { mode = value; }
		}

		/// <summary>
		/// The finalizer only releases native grids and touches no managed objects.
		/// </summary>
		~LabelRenderContext()
		{
			if (!disposed)
				Dispose(false);
		}

		void ReleaseGrids()
		{
			// Only grids created by this context are destroyed. Grids borrowed from the mapper
			// stay alive for it. Both handles are zeroed, so a second call does nothing. Only
			// primaryGrid is checked because both handles are always set and cleared together.
			if (primaryGrid != IntPtr.Zero && ownsGrids)
			{
				NativeBindings.DestroyHandle(primaryGrid);
				primaryGrid = IntPtr.Zero;
				NativeBindings.DestroyHandle(overlayGrid);
				overlayGrid = IntPtr.Zero;
			}
		}

		internal override bool TryReuseMap(IMap map)
		{
			// The grids were sized from the map given at construction, and size is never updated.
			// A map of another size is therefore refused rather than tested against grids of the
			// wrong size.
			if (Repository.Disposed) return false;
			if (!size.Equals(map.Size)) return false;

			// Only the map reference is swapped. Existing reservations in the grids are kept.
			this.map = map;
			return true;
		}

		internal override void ClearLabels()
		{
			// This clears the reservations but keeps the grids allocated. It also runs on borrowed
			// grids, which affects the mapper's own masks.
			if (primaryGrid != IntPtr.Zero)
			{
				NativeBindings.FreeHandle(primaryGrid);
				NativeBindings.FreeHandle(overlayGrid);
			}
		}

		/// <summary>
		/// Tests if there is enough unreserved space in the specified rectangle to 
		/// place a label of the specified height and width (with a buffer area of 
		/// the specified number of pixels).
		/// </summary>
		/// <param name="rect">A System.Drawing.Rectangle</param>
		/// <param name="buffer">The buffer amount in pixels</param>
		/// <param name="angle">The angle of the label in radian, measured clockwise from the positive x-axis</param>
		/// <returns>True if there is enough space</returns>
		public override bool Test(Rectangle rect, int buffer, double angle, RenderMask which)
		{
			return Test(rect.X, rect.Y, rect.Width, rect.Height, buffer, angle, which);
		}

		/// <summary>
		/// Tests if there is enough unreserved space in the specified rectangle to 
		/// place a label of the specified height and width (with a buffer area of 
		/// the specified number of pixels).
		/// </summary>
		/// <param name="rect">A System.Drawing.Rectangle</param>
		/// <param name="buffer">The buffer amount in pixels</param>
		/// <param name="angle">The angle of the label in radian, measured clockwise from the positive x-axis</param>
		/// <returns>True if there is enough space</returns>
		public override bool Test(Rectangle rect, int buffer, double angle)
		{
			// The overloads without a mask act on the primary grid only.
			return Test(rect, buffer, angle, RenderMask.Primary);
		}

		/// <summary>
		/// Tests if there is enough unreserved space in the specified rectangle to 
		/// place a label of the specified height and width (with a buffer area of 
		/// the specified number of pixels).
		/// </summary>
		/// <param name="x">The x coordinate of the rectangle</param>
		/// <param name="y">The y coordinate of the rectangle</param>
		/// <param name="width">The width of the rectangle</param>
		/// <param name="height">The height of the rectangle</param>
		/// <param name="buffer">The buffer amount in pixels</param>
		/// <param name="angle">The angle of the label in radian, measured clockwise from the positive x-axis</param>
		/// <returns>True if there is enough space</returns>
		public override bool Test(int x, int y, int width, int height, int buffer, double angle, RenderMask which)
		{
			// Both checks and placements throw once Mode is PostLabelling, so callers must finish
			// all label work before switching the mode.
			if (mode == RenderMode.PostLabelling)
				throw new MapLabelException("Cannot test label positions after labelling");

			// The result ANDs together the native answers of each selected grid. With both flags
			// set, true comes back only when both grids' queries return nonzero. With neither flag
			// set, no grid is queried and the result is false.
			bool ret = (which & (RenderMask.Primary | RenderMask.Overlay)) != 0;

			if ((which & RenderMask.Primary) != 0)
				ret &= NativeBindings.QueryGridCell(primaryGrid, x, y, width, height, buffer, angle) != 0;

			if ((which & RenderMask.Overlay) != 0)
				ret &= NativeBindings.QueryGridCell(overlayGrid, x, y, width, height, buffer, angle) != 0;

			return ret;
		}

		/// <summary>
		/// Tests if there is enough unreserved space in the specified rectangle to 
		/// place a label of the specified height and width (with a buffer area of 
		/// the specified number of pixels).
		/// </summary>
		/// <param name="x">The x coordinate of the rectangle</param>
		/// <param name="y">The y coordinate of the rectangle</param>
		/// <param name="width">The width of the rectangle</param>
		/// <param name="height">The height of the rectangle</param>
		/// <param name="buffer">The buffer amount in pixels</param>
		/// <param name="angle">The angle of the label in radian, measured clockwise from the positive x-axis</param>
		/// <returns>True if there is enough space</returns>
		public override bool Test(int x, int y, int width, int height, int buffer, double angle)
		{
			// The overloads without a mask act on the primary grid only.
			return Test(x, y, width, height, buffer, angle, RenderMask.Primary);
		}

		/// <summary>
		/// Marks the area in the specified rectangle as reserved.
		/// </summary>
		/// <param name="rect">a System.Drawing.Rectangle</param>
		/// <param name="buffer">The buffer amount in pixels</param>
		/// <param name="angle">The angle of the label in radian, measured clockwise from the positive x-axis</param>
		public override void Place(Rectangle rect, int buffer, double angle, RenderMask which)
		{
			Place(rect.X, rect.Y, rect.Width, rect.Height, buffer, angle, which);
		}

		/// <summary>
		/// Marks the area in the specified rectangle as reserved.
		/// </summary>
		/// <param name="rect">a System.Drawing.Rectangle</param>
		/// <param name="buffer">The buffer amount in pixels</param>
		/// <param name="angle">The angle of the label in radian, measured clockwise from the positive x-axis</param>
		public override void Place(Rectangle rect, int buffer, double angle)
		{
			// The overloads without a mask act on the primary grid only.
			Place(rect, buffer, angle, RenderMask.Primary);
		}

		/// <summary>
		/// Marks the area in the specified rectangle as reserved.
		/// </summary>
		/// <param name="x">The x-coordinate of the placed rectangle</param>
		/// <param name="y">The y-coordinate of the placed rectangle</param>
		/// <param name="width">The width of the placed rectangle</param>
		/// <param name="height">The height of the placed rectangle</param>
		/// <param name="buffer">The buffer amount in pixels</param>
		/// <param name="angle">The angle of the label in radian, measured clockwise from the positive x-axis</param>
		public override void Place(int x, int y, int width, int height, int buffer, double angle, RenderMask which)
		{
			// Both checks and placements throw once Mode is PostLabelling, so callers must finish
			// all label work before switching the mode.
			if (mode == RenderMode.PostLabelling)
				throw new MapLabelException("Cannot place labels after labelling");

			// Each selected grid is updated on its own, so one call with both flags reserves the
			// same rotated, buffered area on both layers.
			if ((which & RenderMask.Primary) != 0)
				NativeBindings.UpdateGridCell(primaryGrid, x, y, width, height, buffer, angle);

			if ((which & RenderMask.Overlay) != 0)
				NativeBindings.UpdateGridCell(overlayGrid, x, y, width, height, buffer, angle);
		}

		/// <summary>
		/// Marks the area in the specified rectangle as reserved.
		/// </summary>
		/// <param name="x">The x-coordinate of the placed rectangle</param>
		/// <param name="y">The y-coordinate of the placed rectangle</param>
		/// <param name="width">The width of the placed rectangle</param>
		/// <param name="height">The height of the placed rectangle</param>
		/// <param name="buffer">The buffer amount in pixels</param>
		/// <param name="angle">The angle of the label in radian, measured clockwise from the positive x-axis</param>
		public override void Place(int x, int y, int width, int height, int buffer, double angle)
		{
			// The overloads without a mask act on the primary grid only.
			Place(x, y, width, height, buffer, angle, RenderMask.Primary);
		}

		public override void Dispose()
		{
			// The disposed flag makes repeated calls harmless. SuppressFinalize stops the
			// finalizer from releasing the grids a second time.
			if (!disposed)
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		void Dispose(bool disposing)
		{
			ReleaseGrids();
			disposed = true;
		}
	}
}
