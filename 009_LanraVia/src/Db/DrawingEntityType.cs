/*
 * Lists drawing shapes; None is 0, and the rest count up from Polygon at 1 to Corridor at 10.
 */
namespace LanraVia.Db
{
    public enum DrawingEntityType
    {
        None = 0,
        Polygon,
        Polyline,
        MarkY,
        Text,
        Symbol,
        Rectangle,
        Circle,
        Ellipse,
        Points,
        Corridor,
    }



}
