/*
 * Contract for building a map scene. It sets a background colour and collects styled vector shapes
 * or positioned bitmaps by draw order. It prepares them for a zoom level and renders them into a
 * graphics target with cancellation.
 */
using LanraVia.Cyterix;
using System.Threading;
using System.Threading.Tasks;

namespace LanraVia.Maps.Scene
{
    public interface IRenderScene<TGraphics>
    {
        void SetBackColor(int argb);

        /// <summary>
        /// x and y are parallel coordinate arrays, so index i gives one point (x[i], y[i]).
        /// </summary>
        void AddElement(int draworder, float[] x, float[] y, SingleStyle style, string label, int[] outerinneridx);
        void AddElement(int draworder, float left, float top, float bottom, float right, byte[] bitmap);

        void PrepareRender(float zoomlevel, VecmapSettings _vmapsettings);

        void Clear();
        Task RenderContent(IGraphicsRenderer<TGraphics> graphics, CancellationToken cancellationtoken);
    }
}
