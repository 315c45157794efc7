/*
 * Records which line and point a mouse hit landed on, and tells whether that point is the first or
 * the last.
 */
namespace LanraVia.Maps
{
    public class MouseHit
    {
        public int? LineIdx { get; set; }
        public int? PointIdx { get; set; }
        public int? IdxLast { get; set; }
        public bool IsFirstPoint { get { return PointIdx.HasValue && PointIdx == 0; } }
        /// <summary>
        /// False while IdxLast is null.
        /// </summary>
        public bool IsLastPoint { get { return PointIdx.HasValue && PointIdx == IdxLast; } }
        public static bool HasLineIdx(MouseHit mousehit)
        {
            return mousehit != null && mousehit.LineIdx != null && mousehit.LineIdx >= 0;
        }
    }
}
