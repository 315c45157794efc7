/*
 * Draws a map by building a temporary ArrowDrawer from the render context's map center, size and
 * zoom. It then copies over that map's heading, perspective, projection and quality. When the
 * context is a LabelRenderContext whose map is an ArrowDrawer, that map's label cache and bounds
 * are copied into the new drawer before drawing. Render then draws with the renderer's Style and
 * showLabels. RequiredRendermodes is only stored.
 */
using System;
using System.Drawing;
using Zennetia.SyraLor;
using System.Drawing.Drawing2D;
using Zennetia.SyraLor.Geometry;
using Zennetia.SyraLor.Exceptions;
using Support;

namespace Zennetia.SyraLor
{
    public class PartialCamRenderer : IMapRenderer
    {
        /// <summary>
        /// Render throws if this is still null when it is called.
        /// </summary>
        public MapStyle Style;
        public bool showLabels;
        RenderMode requiredRendermodes;

        public PartialCamRenderer()
        {

        }

        public void Render(Graphics graphics, RenderContext rc)
        {
            using (ArrowDrawer locateMap = new ArrowDrawer(rc.Map.Center, rc.Map.Size.Width, rc.Map.Size.Height, rc.Map.Zoom))
            {
                locateMap.Heading = rc.Map.Heading;
                locateMap.Perspective = rc.Map.Perspective;
                locateMap.Projected = rc.Map.Projected;
                locateMap.MapQuality = rc.Map.MapQuality;
                if (rc is LabelRenderContext &&
                    ((LabelRenderContext)rc).Map is ArrowDrawer)
                {
                    var otherRc = (LabelRenderContext)rc;
                    locateMap.CopyLabelState((otherRc.Map as ArrowDrawer).LabelCache, (otherRc.Map as ArrowDrawer).LabelBounds);
                }

                // A null Style is detected only after the drawer is built, and the using block
                // still disposes the drawer when NoMapStyleException is thrown.
                MapStyle style = this.Style;
                if (style == null)
                    throw new NoMapStyleException("PartialCamRenderer cannot Render when Style is null");
                locateMap.DrawMap(graphics, null, IntPtr.Zero, style, showLabels);
            }
        }

        /// <summary>
        /// Gets or sets the Rendermodes required by the renderer
        /// </summary>
        public RenderMode RequiredRendermodes
        {
            get { return requiredRendermodes; }
            set { requiredRendermodes = value; }
        }
    }
}
