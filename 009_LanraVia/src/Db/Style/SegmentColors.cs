/*
 * Picks and builds the ISegmentColors implementation for a mark from bits in its Flagstyle, and
 * derives the legend and tooltip text from the same bits. Create is the entry point. GetLegend
 * calls it with a fresh null reference, while callers that keep their reference get the existing
 * object back without a rebuild.
 */
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Db.Style
{
  public class SegmentColors
  {
    /// <summary>
    /// Returns true when segmentcolors is set afterwards and false when nothing was created; a
    /// reference that is already set is kept as it is. If several color flags are set, the first in
    /// the order altitude, speed, pace, heartbeats, cadence, surface wins.
    /// </summary>
    public static bool Create(IMark mark, Geo.Segments segments, bool render_ogl_context, ref ISegmentColors segmentcolors)
    {
      // Bereits erstellt
      if (segmentcolors != null)
        return true;

      // A null segments passes this check, because the null-conditional comparison evaluates to
      // false.
      if (segments?.Count == 0)
        return false;

      if (!UseSegmentColor(mark))
        return false;

      var style = ((IMarkStyle)mark).Flagstyle;

      if (((EnumsConsts.eFlagsStyle)style).HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsAltitude))
      {
        segmentcolors = new AltitudeColors(mark, segments, render_ogl_context);
        return true;
      }

      if (((EnumsConsts.eFlagsStyle)style).HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsSpeed))
      {
        segmentcolors = new SpeedColors(mark, segments, render_ogl_context);
        return true;
      }

      if (((EnumsConsts.eFlagsStyle)style).HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsPace))
      {
        // Pace, heartbeats and cadence use fixed limits instead of the range found in the data.
        segmentcolors = new PaceColors(mark, segments, render_ogl_context, 4.0f, 15.0f);
        return true;
      }

      if (((EnumsConsts.eFlagsStyle)style).HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsHeartbeats))
      {
        segmentcolors = new HeartbeatsColors(mark, segments, render_ogl_context, 90.0f, 180.0f);
        return true;
      }

      if (((EnumsConsts.eFlagsStyle)style).HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsCadence))
      {
        segmentcolors = new CadenceColors(mark, segments, render_ogl_context, 20.0f, 200.0f);
        return true;
      }

      if (((EnumsConsts.eFlagsStyle)style).HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsSurface))
      {
        segmentcolors = new SurfaceColors(mark, segments, render_ogl_context);
        return true;
      }

      return false;
    }


    public static List<Tuple<float, int>> GetLegend(IMarkEx markex)
    {
      ISegmentColors segmentcolors = null;

      // Builds a full coloring in non-OGL mode only to read its legend; the object is dropped
      // afterwards.
      Create(markex.Mark, markex.Track, false, ref segmentcolors);

      if (segmentcolors == null)
        return null;

      return segmentcolors.LegendValueColors;
    }



    public static bool UseSegmentColor(IMark mark)
    {
      int iStyle = ((IMarkStyle)mark).Flagstyle;
      return HelperX.IsFlagSet(iStyle, (int)EnumsConsts.eFlagsStyle.UseSegmentcolors);
    }


    public static bool HasSegmentColor(IMark mark)
    {
      int istyle = ((IMarkStyle)mark).Flagstyle;
      // True when any bit of this fixed mask is set in Flagstyle. Unlike Create, it does not
      // require UseSegmentcolors.
      return (istyle & 129024) != 0;
    }


    public static string GetTooltipValue(IMarkEx markex)
    {
      // The style comes from the point's parent mark, while the value comes from the point itself.
      // The flag checks follow the same order as in Create.
      var markstyle = (((markex as IMarkPointEx)?.Parent)?.Mark) as IMarkStyle;
      if (markstyle == null)
        return string.Empty;

      var point = markex.Mark as IMarkPoint;
      var txt = string.Empty;
      var style = (EnumsConsts.eFlagsStyle)markstyle.Flagstyle;
      if (style.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsAltitude))
        txt = AppResources.ParameterAlt + " " + Geo.Units.ToStringAlt(point.Alt, false);
      else if (style.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsSpeed))
        txt = AppResources.ParameterSpeed + " " + Geo.Units.ToStringSpeed(point.Speed, false, false);
      else if (style.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsPace))
        txt = "Pace (min/km) " + Geo.Units.ToStringPace(point.Speed);
      else if (style.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsHeartbeats))
        txt = AppResources.TextHeartbeats + " " + (point as Trackpoint).HeartBeatsPerMinute;
      else if (style.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsCadence))
        txt = AppResources.Cadenz + " " + (point as Trackpoint).StepsPerMinute;
      else if (style.HasFlag(EnumsConsts.eFlagsStyle.SegmentcolorsSurface))
        txt = "Road surface from osm todo";


      return txt;
    }

  }
}
