using System.Runtime.CompilerServices;

namespace LanraVia.Maps.Scene
{
    /// <summary>
    /// Platform drawing surface that wraps the native graphics type TGraphics.
    /// </summary>
    public interface IGraphicsRenderer<TGraphics>
    {
        /// <summary>
        /// return bitmap or stream depending on device (AddInBridge???)
        /// </summary>
        object FinalizeBitmap();

        int Width { get; }
        int Height { get; }
        int Segments { get; }
        /// <summary>
        /// Marks the surface as having no content, so callers can skip it.
        /// </summary>
        bool IsEmpty { get; set; }

        /// <summary>
        /// Loads the surface from encoded bitmap bytes.
        /// </summary>
        void CreateFromBitmap(byte[] bitmap);

        TGraphics Graphics { get; }
    }
}
