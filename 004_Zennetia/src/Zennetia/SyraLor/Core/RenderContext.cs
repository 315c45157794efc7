using System;
using System.Drawing;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// What a renderer draws into: the map, the rendering pass (Mode), and the label space.
    /// Test asks whether a screen rectangle (grown by buffer pixels, turned by angle) is still
    /// free of labels; Place reserves it. LabelRenderContext holds the native grids.
    /// </summary>
    public abstract class RenderContext : IDisposable
    {
        public abstract IMap Map { get; }

        public abstract RenderMode Mode { get; set; }

        public abstract bool Test(System.Drawing.Rectangle rect, int buffer, double angle, RenderMask which);

        public abstract bool Test(System.Drawing.Rectangle rect, int buffer, double angle);

        public abstract bool Test(int x, int y, int width, int height, int buffer, double angle, RenderMask which);

        public abstract bool Test(int x, int y, int width, int height, int buffer, double angle);

        public abstract void Place(System.Drawing.Rectangle rect, int buffer, double angle, RenderMask which);

        public abstract void Place(System.Drawing.Rectangle rect, int buffer, double angle);

        public abstract void Place(int x, int y, int width, int height, int buffer, double angle, RenderMask which);

        public abstract void Place(int x, int y, int width, int height, int buffer, double angle);

        // The unrotated forms the map markers call.
        public bool Test(int x, int y, int width, int height, int buffer) { return Test(x, y, width, height, buffer, 0); }

        public void Place(int x, int y, int width, int height, int buffer) { Place(x, y, width, height, buffer, 0); }

        public void Place(int x, int y, int width, int height) { Place(x, y, width, height, 0, 0); }

        /// <summary>Takes the next map if it can be drawn with the same label space.</summary>
        internal abstract bool TryReuseMap(IMap map);

        /// <summary>Frees all reserved label space.</summary>
        internal abstract void ClearLabels();

        public abstract void Dispose();
    }
}
