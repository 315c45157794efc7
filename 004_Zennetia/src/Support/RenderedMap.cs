/*
 * Draws the map into a new 32-bit ARGB bitmap. The renderer runs up to three times, always in the
 * order pre-labelling, labelling, post-labelling. All passes share one label render context, whose
 * Mode is switched before each pass.
 */
namespace Support
{
    using Zennetia.SyraLor;

    internal class RenderedMap : Map
    {
        public RenderedMap(LatLon center, int width, int height, double zoom) : base(center, width, height, zoom)
        {
        }

        public override System.Drawing.Image GetMap()
        {
            System.Drawing.Bitmap bitmap;
            System.Drawing.Graphics graphics;
            RenderContext context;
            var size = this.Size;
            bitmap = BitmapFactory.CreateBitmap(size.Width, base.Size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                using (context = new LabelRenderContext(this))
                {
                    context.Mode = RenderMode.PreLabelling;
                    // A pass runs only if its flag is set in the renderer's RequiredRendermodes,
                    // so unused stages cost nothing.
                    if ((Renderer.RequiredRendermodes & RenderMode.PreLabelling) != RenderMode.None)
                    {
                        Renderer.Render(graphics, context);
                    }

                    context.Mode = RenderMode.Labelling;
                    if ((Renderer.RequiredRendermodes & RenderMode.Labelling) != RenderMode.None)
                    {
                        Renderer.Render(graphics, context);
                    }

                    context.Mode = RenderMode.PostLabelling;
                    if ((Renderer.RequiredRendermodes & RenderMode.PostLabelling) != RenderMode.None)
                    {
                        Renderer.Render(graphics, context);
                    }
                }

                // Leaving the using blocks disposes the graphics and context, but not the bitmap,
                // which the caller then owns.
                return bitmap;
            }
        }
    }
}
