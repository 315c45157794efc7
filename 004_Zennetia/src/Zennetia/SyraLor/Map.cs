using System;
using System.Drawing;
using System.Drawing.Imaging;
using Support;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A map view: a centre, a pixel size and a zoom (the map's width in miles; 18000 shows the
    /// whole world across an unprojected map), with the style and the renderers drawn on it.
    /// Positions are converted with a plate carrée projection, or Mercator when Projected.
    /// GetMap draws the base map through the native map object and then every renderer in the
    /// pre-labelling, labelling and post-labelling passes.
    /// </summary>
    public class Map : IMap, IDisposable
    {
        /// <summary>
        /// At this zoom the map spans 360 degrees of longitude across its width.
        /// </summary>
        internal const double WorldZoom = 18000d;
        const double MetersPerMile = 1609.344;

        internal readonly MapViewState State;
        private ArrowDrawer mapObject;
        private bool busy;
        private bool cancelled;
        private bool disposed;

        public Map(LatLon center, int width, int height, double zoom)
        {
            State = new MapViewState();
            State.Center = center;
            State.Size = new Size(width, height);
            State.Zoom = zoom;
            // New maps start in Mercator.
            State.Projected = true;
            ShouldRenderCopyright = true;
        }

        /// <summary>The native map the style is run on; made on first use.</summary>
        internal virtual ArrowDrawer MapObject
        {
            get
            {
                if (mapObject == null)
                {
                    // A subclass that is itself an ArrowDrawer serves as its own native map;
                    // Dispose skips it for that reason.
                    mapObject = this as ArrowDrawer ?? new ArrowDrawer(this);
                }
                return mapObject;
            }
        }

        /// <summary>Whether GetMap writes the data copyright on the image.</summary>
        public bool ShouldRenderCopyright { get; set; }

        public MapPerspective Perspective { get { return State.Perspective; } set { State.Perspective = value; } }
        public double Heading { get { return State.Heading; } set { State.Heading = value; } }
        public bool RenderLabels { get { return State.RenderLabels; } set { State.RenderLabels = value; } }
        public LatLon Center { get { return State.Center; } set { State.Center = value; } }
        public Size Size { get { return State.Size; } set { State.Size = value; } }
        public bool Projected { get { return State.Projected; } set { State.Projected = value; } }
        public bool Satellite { get { return State.Satellite; } set { State.Satellite = value; } }
        public string SatelliteLayerName { get { return State.SatelliteLayerName; } set { State.SatelliteLayerName = value; } }
        public MapQuality MapQuality { get { return State.MapQuality; } set { State.MapQuality = value; } }
        public MapStyle Style { get { return State.Style; } set { State.Style = value; } }
        public string StyleName { get; set; }
        public double MinZoom { get { return State.MinZoom; } set { State.MinZoom = value; } }
        public double MaxZoom { get { return State.MaxZoom; } set { State.MaxZoom = value; } }
        public IMapRenderer Renderer { get; set; }
        public bool Busy { get { return busy; } }

        /// <summary>The zoom, kept between MinZoom and MaxZoom.</summary>
        public double Zoom
        {
            get { return State.Zoom; }
            set { State.Zoom = Math.Max(State.MinZoom, Math.Min(State.MaxZoom, value)); }
        }

        public int DisplayScale
        {
            get { return State.DisplayScale; }
            set { State.DisplayScale = value; }
        }

        /// <summary>
        /// Ignores DisplayScale, unlike DegreesPerPixel. The Max keeps a zero width from dividing
        /// by zero.
        /// </summary>
        public double PixelSizeMiles { get { return Zoom / Math.Max(1, Size.Width); } }
        public double PixelSizeMeters { get { return PixelSizeMiles * MetersPerMile; } }

        /// <summary>The map scale as 1:n for a 96 dpi screen.</summary>
        public double MapScale { get { return PixelSizeMeters / (0.0254 / 96); } }

        /// <summary>Degrees of longitude per pixel.</summary>
        private double DegreesPerPixel { get { return 360.0 * Zoom / WorldZoom / Math.Max(1, Size.Width) / DisplayScale; } }

        private static double MercatorY(double lat)
        {
            // At ±85.0511 the Mercator y reaches about ±180, which keeps the projected world
            // square. At ±90 the tangent would be unbounded.
            lat = Math.Max(-85.0511, Math.Min(85.0511, lat));
            // The result is in degrees of longitude, so it shares one pixel scale with x. At the
            // equator it is 0.
            return Math.Log(Math.Tan(Math.PI / 4 + lat * Math.PI / 360)) * 180 / Math.PI;
        }

        private static double InverseMercatorY(double y)
        {
            return (2 * Math.Atan(Math.Exp(y * Math.PI / 180)) - Math.PI / 2) * 180 / Math.PI;
        }

        public void LatLontoXY(out int x, out int y, LatLon loc)
        {
            double scale = DegreesPerPixel;
            double dx = (loc.Lon - Center.Lon) / scale;
            // Latitude grows upward but pixel y grows downward, hence the minus sign when y is set
            // below.
            double dy = Projected ? (MercatorY(loc.Lat) - MercatorY(Center.Lat)) / scale : (loc.Lat - Center.Lat) / scale;
            x = (int)Math.Round(Size.Width / 2.0 + dx);
            y = (int)Math.Round(Size.Height / 2.0 - dy);
        }

        public LatLon XYtoLatLon(int x, int y)
        {
            double scale = DegreesPerPixel;
            double lon = Center.Lon + (x - Size.Width / 2.0) * scale;
            double dy = (Size.Height / 2.0 - y) * scale;
            double lat = Projected ? InverseMercatorY(MercatorY(Center.Lat) + dy) : Center.Lat + dy;
            // Only latitude is clamped; longitude can pass ±180 at the edges of a wide view.
            return new LatLon(Math.Max(-90, Math.Min(90, lat)), lon);
        }

        public BoundingBox XYtoBoundingBox(int x1, int y1, int x2, int y2)
        {
            return new BoundingBox(XYtoLatLon(x1, y1), XYtoLatLon(x2, y2));
        }

        public BoundingBox GetBoundingBox()
        {
            // Pixel y = Height is the bottom edge, so the first corner is the bottom-left and the
            // second the top-right.
            return XYtoBoundingBox(0, Size.Height, Size.Width, 0);
        }

        public bool Contains(LatLon aPoint)
        {
            return GetBoundingBox().Contains(aPoint);
        }

        /// <summary>Centres the box and zooms so it fits, buffer pixels inside every edge.</summary>
        public void ZoomToBoundingBox(BoundingBox abox, int buffer)
        {
            Center = abox.Center;
            int width = Math.Max(1, Size.Width - 2 * buffer);
            int height = Math.Max(1, Size.Height - 2 * buffer);
            double lonSpan = Math.Abs(abox.RightLongitude - abox.LeftLongitude);
            double latSpan = Projected
                ? Math.Abs(MercatorY(abox.TopRight.Lat) - MercatorY(abox.BottomLeft.Lat))
                : Math.Abs(abox.TopRight.Lat - abox.BottomLeft.Lat);
            // The larger ratio is taken so that both spans fit.
            double degreesPerPixel = Math.Max(lonSpan / width, latSpan / height);
            // This inverts DegreesPerPixel. Example: Size.Width 520 and buffer 10 leave 500
            // pixels, and a 10-degree span gives 0.02 degrees per pixel, so Zoom = 0.02 × 520 × 1
            // × 18000 / 360 = 520. The Zoom setter then clamps, which can leave the box not fully
            // shown.
            Zoom = degreesPerPixel * Math.Max(1, Size.Width) * DisplayScale * WorldZoom / 360.0;
        }

        public bool SetProperty(string name, object prop_value)
        {
            // Only public properties of the runtime type are found; a missing or read-only one
            // returns false. A value that cannot be converted makes ChangeType throw instead.
            var property = GetType().GetProperty(name);
            if (property == null || !property.CanWrite)
            {
                return false;
            }
            property.SetValue(this, Convert.ChangeType(prop_value, property.PropertyType), null);
            return true;
        }

        public void CancelAsync()
        {
            cancelled = true;
        }

        public virtual Image GetMap()
        {
            bool done;
            return GetMap(false, null, out done);
        }

        /// <summary>
        /// Draws the map: the style on the native map first, then the renderers pass by pass.
        /// The progress delegate is told after each pass; CancelAsync stops between passes.
        /// </summary>
        public virtual Image GetMap(bool isAsync, MapProgress progressDelegate, out bool done)
        {
            // A CancelAsync from before this call is cleared here, so it does not stop the new
            // drawing.
            busy = true;
            cancelled = false;
            try
            {
                var bitmap = BitmapFactory.CreateBitmap(Size.Width, Size.Height, PixelFormat.Format32bppArgb);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    if (Style != null)
                    {
                        MapObject.RenderImage(graphics, null, IntPtr.Zero, Style, false);
                    }
                    if (Renderer != null)
                    {
                        using (var context = new LabelRenderContext(this))
                        {
                            // Pass order matters: labels are placed after the pre-labelling pass
                            // and before the post-labelling pass.
                            foreach (RenderMode mode in new[] { RenderMode.PreLabelling, RenderMode.Labelling, RenderMode.PostLabelling })
                            {
                                if (cancelled) break;
                                // A skipped labelling pass gives no progress call.
                                if (mode == RenderMode.Labelling && !RenderLabels) continue;
                                context.Mode = mode;
                                if ((Renderer.RequiredRendermodes & mode) != RenderMode.None)
                                {
                                    Renderer.Render(graphics, context);
                                }
                                if (progressDelegate != null) progressDelegate(this, false);
                            }
                        }
                    }
                }
                // A cancel that arrives after the last pass still reports done as false.
                done = !cancelled;
                // The final call is made with true even when drawing was cancelled.
                if (progressDelegate != null) progressDelegate(this, true);
                // The caller owns the bitmap and must dispose it.
                return bitmap;
            }
            finally
            {
                // Busy is cleared even if drawing throws.
                busy = false;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            disposed = true;
            if (mapObject != null && !ReferenceEquals(mapObject, this))
            {
                mapObject.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
