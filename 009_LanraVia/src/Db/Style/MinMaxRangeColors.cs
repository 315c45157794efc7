/*
 * Turns per-point measurements of track segments into colors, then regroups the points into runs
 * of equal color, each with a SingleStyle, for drawing colored tracks. MinMaxRangeColors maps a
 * value between a minimum and a maximum onto a hue that runs from 225 down to 0. Its subclasses
 * supply the value and, unless the caller passes limits, also the minimum and maximum.
 * SpecificColors instead lets a subclass pick each point's color directly. Both constructors fill
 * Segments and Styles in parallel and also keep a flat list of per-point colors, so all results
 * are complete once construction returns.
 */
using LanraVia.Geo;
using LanraVia.Cyterix;
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Db.Style
{
  public abstract class MinMaxRangeColors : ISegmentColors
  {
    public Segments Segments { get; private set; } = new Segments();
    public List<SingleStyle> Styles { get; private set; } = new List<SingleStyle>();

    /// <summary>
    /// Holds one color per input point, in the order the segments and their points are enumerated,
    /// so the pos passed to GetColor1 is a running index across all segments.
    /// </summary>
    private List<int> _colors;


    public MinMaxRangeColors(IMark mark, Segments segments, bool render_ogl_context, float? min = null, float? max = null)
    {
      // Explicit limits take precedence, so GetMin and GetMax are called only for a null argument.
      // When they are called, they run before any subclass constructor body.
      if (min == null)
        min = (float)GetMin(segments);
      if (max == null)
        max = (float)GetMax(segments);
      var markstyle = (mark as IMarkStyle);

      int? color_prev = null;
      int color = 0;
      _colors = new List<int>();

      // alle 225 - 0 

      Segment newseg = null;
      SingleStyle newstyle = null;

      // Starts a fresh output segment and style that use the mark's line size. newseg and newstyle
      // are captured variables, so LcSave always stores the pair that was prepared last.
      Action LcPrepareNew = () =>
      {
        newseg = new Segment();
        newstyle = new SingleStyle() { Size = markstyle.Size1.StyleSizeToLinePixel(), Flagstyle = 0 };
      };

      // Appends the segment and its style together, which keeps Segments and Styles aligned by
      // index.
      Action<int> LcSave = (col) =>
      {
        newstyle.Color = col;
        Styles.Add(newstyle);
        Segments.Add(newseg);
      };


      // The legend holds eleven value/color pairs, one every tenth of the range. For min 0 and max
      // 100 the values are 0, 10, ..., 100, and the hue for 30 is 225 - 0.3 * 225 = 157.5.
      LegendValueColors = new List<Tuple<float, int>>();
      var range = (max - min).Value;
      var step = range / 10;
      var val = min;
      if (range > 0)
      {
        // The extra third of a step absorbs the float error that builds up from repeated addition,
        // so the last entry at max is not dropped.
        while (val <= max + step / 3)
        {
          var d = (val - min) / (max - min);
          // Rounding to two decimals limits the hue to 101 steps. Neighbouring points then share a
          // color more often, which produces fewer segments.
          var d2 = Math.Round(d.Value, 2); // nur 2 nachkommastellen
          color = HelperX.Hsb2Color(225 - (float)d2 * 225, 1, 1, 1);
          LegendValueColors.Add(new Tuple<float, int>(val.Value, color));

          val = val + step;
        }
      }
      else
      {
        // With no spread in the values, the legend holds eleven entries of value 0, each with the
        // color from Rgb2Color(0, 0, 0).
        for (int i = 0; i <= 10; i++)
          LegendValueColors.Add(new Tuple<float, int>(0, HelperX.Rgb2Color(0, 0, 0)));
      }



      // Nach Farben für jeden Punkt erstellen
      // zwei Punkte mit gleicher Farbe werden in ein Segment gezeichnet-> Performance!
      foreach (var segment in segments)
      {
        LcPrepareNew();

        foreach (var point in segment)
        {
          var val1 = GetValue(point);
          // Values outside min..max are not clamped, so the hue can leave 0..225; a zero range
          // gives every point the color of min.
          var d = range > 0 ? (val1 - min) / (max - min) : 0;
          var d2 = Math.Round(d.Value, 2); // nur 2 nachkommastellen
          color = HelperX.Hsb2Color(225 - (float)d2 * 225, 1, 1, 1);
          // A color is recorded for every point even when segments are not split, so GetColor1
          // works in both modes.
          _colors.Add(color);

          // color_prev is set once, from the very first point, and is not reset between input
          // segments. A new input segment therefore starts by comparing against the last color
          // seen before it.
          if (color_prev == null)
            color_prev = color;

          // When render_ogl_context is true, points are not copied. Each input segment still
          // yields one empty output segment and one style, and per-point colors are available only
          // through GetColor1.
          if (!render_ogl_context)
          {
            newseg.Add(point);

            // Example for the colors A, A, B: all three points go into one segment, and the change
            // at the third point saves that segment with A. A new segment then starts with that
            // same point, so adjacent runs share a point and the line stays connected.
            if (color != (int)color_prev)
            {
              LcSave((int)color_prev);

              //// Neues Segment Style beginnen
              LcPrepareNew();

              newseg.Add(point);

              color_prev = color;
            }
          }
        }

        // Closes the open run at the end of each input segment, so a run never spans two input
        // segments.
        LcSave((int)color_prev);
      }
    }

    protected abstract float GetValue(IMarkPoint point);
    protected abstract float GetMin(Segments segments);
    protected abstract float GetMax(Segments segments);


    public virtual int GetColor1(int pos)
    {
      return _colors[pos];
    }


    public List<Tuple<float, int>> LegendValueColors { get; private set; }
  }




  public class AltitudeColors : MinMaxRangeColors
  {
    public AltitudeColors(IMark mark, Segments segments, bool render_ogl_context) : base(mark, segments, render_ogl_context) { }


    protected override float GetMax(Segments segments)
    {
      return (float)segments.Max(s => s.Max(p => p.Alt));
    }


    protected override float GetMin(Segments segments)
    {
      return (float)segments.Min(s => s.Min(p => p.Alt));
    }


    protected override float GetValue(IMarkPoint point)
    {
      return (float)point.Alt;
    }
  }




  public class SpeedColors : MinMaxRangeColors
  {
    public SpeedColors(IMark mark, Segments segments, bool render_ogl_context) : base(mark, segments, render_ogl_context) { }


    protected override float GetMax(Segments segments)
    {
      return (float)segments.Max(s => s.Max(p => p.Speed));
    }


    protected override float GetMin(Segments segments)
    {
      return (float)segments.Min(s => s.Min(p => p.Speed));
    }


    protected override float GetValue(IMarkPoint point)
    {
      return (float)point.Speed;
    }
  }




  public class PaceColors : MinMaxRangeColors
  {

    /// <summary>
    /// Both limits are passed in, so the GetMin and GetMax that return zero are not consulted. With
    /// limits 4 and 15, a value of 9.5 gives d = 0.5 and a hue of 112.5.
    /// </summary>
    public PaceColors(IMark mark, Segments segments, bool render_ogl_context, float min, float max) : base(mark, segments, render_ogl_context, min: min, max: max)
    {
      _max = max;
    }


    protected override float GetMax(Segments segments)
    {
      return  0;
    }


    protected override float GetMin(Segments segments)
    {
      return  0;
    }

    private float _max;

    protected override float GetValue(IMarkPoint point)
    {
      return (float)Geo.Units.SpeedToPace(point.Speed);
    }
  }




  public class HeartbeatsColors : MinMaxRangeColors
  {
    public HeartbeatsColors(IMark mark, Segments segments, bool render_ogl_context, float min, float max) : base(mark, segments, render_ogl_context, min: min, max: max) { }

    private float _max;
    private float _min;

    protected override float GetMax(Segments segments)
    {
      return 0;
    }


    protected override float GetMin(Segments segments)
    {
      return 0;
    }


    protected override float GetValue(IMarkPoint point)
    {
      return (point as Trackpoint).HeartBeatsPerMinute;
    }
  }



  public class CadenceColors : MinMaxRangeColors
  {
    public CadenceColors(IMark mark, Segments segments, bool render_ogl_context, float min, float max) : base(mark, segments, render_ogl_context, min: min, max: max) { }


    protected override float GetMax(Segments segments)
    {
      return  0;
    }


    protected override float GetMin(Segments segments)
    {
      return  0;
    }


    protected override float GetValue(IMarkPoint point)
    {
      return (point as Trackpoint).StepsPerMinute;
    }
  }



  public class PaceColors00 : MinMaxRangeColors
  {
    public PaceColors00(IMark mark, Segments segments, bool render_ogl_context) : base(mark, segments, render_ogl_context) { }   


    /// <summary>
    /// Returns 60 / speed, gives 0 for any speed at or below zero, and caps the result at GetMax,
    /// which is 15. For a speed of 2 the result is 30, which is capped to 15.
    /// </summary>
    private double GetPace(double speed)
    {
      if (speed <= 0)
        return 0;

      var pace = (1 / speed) * 60;
      if (pace > GetMax(null))
        pace = GetMax(null);
      return pace;
    }


    protected override float GetMax(Segments segments)
    {
      return 15;
    }


    protected override float GetMin(Segments segments)
    {
      return 0;
    }


    protected override float GetValue(IMarkPoint point)
    {
      return (float)GetPace(point.Speed);
    }


    double qs(Segment s)
    {
      return s.Max(p => GetPace(p.Speed));
    }


    double qu(Segment s)
    {
      return s.Min(p => GetPace(p.Speed));
    }
  }



  /// <summary>
  /// Splits segments the same way as MinMaxRangeColors, but each point's color comes straight from
  /// GetSpecificColor, with no range and no value legend.
  /// </summary>
  public abstract class SpecificColors : ISegmentColors
  {


    public abstract int GetSpecificColor(IMarkPoint point);



    public Segments Segments { get; private set; } = new Segments();
    public List<SingleStyle> Styles { get; private set; } = new List<SingleStyle>();
    private List<int> _colors;


    /// <summary>
    /// Because this is null, SegmentColors.GetLegend returns null for these colorings.
    /// </summary>
    public List<Tuple<float, int>> LegendValueColors => null;

    public int GetColor1(int pos)
    {
      return _colors[pos];
    }


    public SpecificColors(IMark mark, Segments segments, bool render_ogl_context)
    {
      var markstyle = (mark as IMarkStyle);

      int? color_prev = null;
      int color = 0;
      _colors = new List<int>();

      Segment newseg = null;
      SingleStyle newstyle = null;

      Action LcPrepareNew = () =>
      {
        newseg = new Segment();
        newstyle = new SingleStyle() { Size = markstyle.Size1.StyleSizeToLinePixel(), Flagstyle = 0 };
      };


      Action<int> LcSave = (col) =>
      {
        newstyle.Color = col;
        Styles.Add(newstyle);
        Segments.Add(newseg);
      };


      // Nach Farben für jeden Punkt erstellen
      // zwei Punkte mit gleicher Farbe werden in ein Segment gezeichnet-> Performance!
      foreach (var segment in segments)
      {
        LcPrepareNew();


        foreach (var point in segment)
        {
          color = GetSpecificColor(point);
          _colors.Add(color);

          if (color_prev == null)
            color_prev = color;

          if (!render_ogl_context)
          {
            newseg.Add(point);

            if (color != (int)color_prev)
            {
              LcSave((int)color_prev);

              //// Neues Segment Style beginnen
              LcPrepareNew();

              newseg.Add(point);

              color_prev = color;
            }
          }
        }

        LcSave((int)color_prev);

      }
    }
  }
}
