using System.Threading.Tasks;

namespace LanraVia.Sketch
{
    /// <summary>
    /// begin is true on the first event of a pan gesture.
    /// </summary>
    public delegate void PannedDelegate(double x, double y, bool begin);
    public delegate void TappedDelegate(double x, double y);

    /// <summary>
    /// Geometry kinds a sketch can hold.
    /// </summary>
    public enum eSketchType { Point, Line, Lines, Polyline, Labels }

    /// <summary>
    /// replacement of SketchView, to enable drawing a sketch on a polymorphic part of ui
    /// </summary>
    public interface ISketchRenderer
    {
        event TappedDelegate OnTapped;
        event PannedDelegate OnPanned;
        /// <summary>
        /// Setting this replaces the drawn sketch. Refresh redraws it.
        /// </summary>
        Sketch Sketch { get; set; }
        byte[] BackgroundImage { get; set; }
        /// <summary>
        /// Asynchronous fetch of the background image bytes.
        /// </summary>
        Task<byte[]> GetBackgroundImage();
        void Clear();
        void Refresh();
    }
}
