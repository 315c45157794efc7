using System.Drawing;

namespace Zennetia.SyraLor.GeoFence
{
    /// <summary>
    /// A region that can be drawn with its own pen and brush and tested for containment.
    /// </summary>
    public interface IGeoFence
    {
        /// <summary>
        /// Gets or sets the System.Drawing.Pen that will be used upon rendering.
        /// </summary>
        Pen RenderPen { get; set; }

        /// <summary>
        /// Gets or sets the System.Drawing.Brush that will be used upon rendering.
        /// </summary>
        Brush RenderBrush { get; set; }

        /// <summary>
        /// Determines whether this geofence instance contains the specified point.
        /// </summary>
        /// <param name="point">The latitude/longitude of the point to test against this geofence instance.</param>
        /// <returns>true if the specified point is contained within this geofence instance; otherwise, false.</returns>
        bool Contains(LatLon point);

        /// <summary>
        /// Box that encloses the fence, which allows a cheap check before Contains.
        /// </summary>
        BoundingBox BoundingBox { get; }
    }
}
