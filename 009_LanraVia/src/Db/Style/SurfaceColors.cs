/*
 * Colors each track point by its Surface value through TagsSurface.GetColor, using the run
 * splitting shared in SpecificColors.
 */
using LanraVia.Geo;
using LanraVia.Cyterix;

namespace LanraVia.Db.Style
{
  public class SurfaceColors : SpecificColors
  {
    public SurfaceColors(IMark mark, Segments segments, bool render_ogl_context) : base(mark, segments, render_ogl_context) { }


    public override int GetSpecificColor(IMarkPoint point)
    {
      return (int)TagsSurface.GetColor((point as Trackpoint).Surface);
    }
  }
}
