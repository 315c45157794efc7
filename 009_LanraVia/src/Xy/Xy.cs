/*
 * Turns the points of a track into an x/y diagram. Curve reads every point once into a two-row
 * array of data values, with row 0 holding x and row 1 holding y, chosen by the X and Y axis
 * modes. It records their ranges and scales them into pixel positions for a DiagramPart on demand.
 * Diagram holds three rectangles (y axis, plot, x axis) and passes each query to the curve with
 * the matching rectangle. The CreateCurves factories rebuild their curves with a combined range so
 * that all curves share one set of axes. UI Y grows upward from the bottom of the plot, so callers
 * flip it before drawing top-down.
 */
using LanraVia.Geo;
using LanraVia.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Db;

namespace LanraVia.Xy
{
    /// <summary>
    /// One plotted series: its data values, their ranges, the axis formats and labels, and the
    /// conversions from data values to plot pixels.
    /// </summary>
    public class Curve
    {
        /// <summary>
        /// Source points. Index i in _graphPoints refers to the same point as
        /// _segments.GetPoint(i), counted across all segments in order.
        /// </summary>
        private Segments _segments;
        /// <summary>
        /// Row 0 holds x and row 1 holds y, both in data units. Scaling to pixels happens per call,
        /// because it depends on the size of the DiagramPart passed in.
        /// </summary>
        private double[,] _graphPoints;
        /// <summary>
        /// Numeric format for Y labels, chosen in CreateCurve from the padded Y range.
        /// </summary>
        private string _formatY;
        private XAxisMode _modeX;
        private YAxisMode _modeY;
        /// <summary>
        /// Datetime of the first point. Time and Duratation x values are seconds since this
        /// instant, and FormatX adds them back onto it.
        /// </summary>
        private DateTime _t0;
        /// <summary>
        /// Baseline subtracted before scaling Y to pixels. CreateCurve sets it to _minY after
        /// padding, so the lowest plotted value sits at UI Y 0.
        /// </summary>
        private double _y0;
        /// <summary>
        /// Internal so that CreateCurves can read every curve's range and combine them into one
        /// shared range.
        /// </summary>
        internal double _minX;
        internal double _minY;
        internal double _maxX;
        internal double _maxY;
        /// <summary>
        /// When set, a positive _minY is pulled down to 0 so the Y axis starts at zero.
        /// </summary>
        private bool _yStarts0;
        private string _labelX;
        private string _labelY;


        /// <summary>
        /// Carries the name and style of the series. GetCurvePointInfo copies its Name into the
        /// result.
        /// </summary>
        public IMark Mark { get; private set; }

        /// <summary>
        /// Recomputes the pixel position of an existing cursor from its data X/Y, for example after
        /// the plot has been resized.
        /// </summary>
        public void UpdateCursor(ref CurvePointInfo cursor, DiagramPart graph)
        {
            // An X and Y of 0 together is treated as "no cursor set", so the cursor is left
            // unchanged and Ok is not set.
            if (cursor.X == 0 && cursor.Y == 0)
                return;
            double fy = GetFY(graph);
            // X is scaled from 0 without subtracting _minX, which matches the other conversions in
            // this class.
            double fx = graph.Width / (_maxX - _minX);
            // UI Y
            cursor.UiY = GetUIY(cursor.Y, fy);

            // UI X
            cursor.UiX = cursor.X * fx;
            cursor.Ok = true;
        }

        /// <summary>
        /// Returns the info for the stored point at index. It throws if index is outside the range
        /// of _graphPoints.
        /// </summary>
        public CurvePointInfo GetCurvePointInfoIndex(int index, DiagramPart graph)
        {
            CurvePointInfo pi = new CurvePointInfo(){ Pos1 = index };
            double fy = GetFY(graph);
            double fx = graph.Width / (_maxX - _minX);

            // X
            pi.X = _graphPoints[0, index];
            pi.UiX = pi.X * fx;
            // Y
            pi.Y = _graphPoints[1, index];
            pi.UiY = GetUIY(pi.Y, fy);
            // Lat/Lon
            pi.Coordinate = _segments.GetPoint(index).Coordinate;

            pi.LabelX = FormatX(pi.X, false);
            pi.LabelY = FormatY(pi.Y, false);
            pi.Ok = true;
            return pi;
        }

        /// <summary>
        /// Maps a horizontal pixel position back to data X and interpolates Y and the coordinate
        /// between the two stored points around it. Example: with stored x values 0, 100 and 200
        /// and a pixel that maps to X = 150, the loop stops at i = 2, frac = 0.5, and Y is halfway
        /// between y[1] and y[2].
        /// </summary>
        public CurvePointInfo GetCurvePointInfo(double uix, DiagramPart graph)
        {
            CurvePointInfo pi = default(CurvePointInfo);
            double fx = graph.Width / (_maxX - _minX);
            double fy = GetFY(graph);

            pi.X = uix / fx;
            pi.UiX = uix;
            // Finds the first stored point whose x is greater than X. If none is greater, for
            // example past the last point, pi stays default and Ok is false.
            for (int i = 1; i < _graphPoints.GetLength(1); i++)
            {
                if (_graphPoints[0, i] > pi.X)
                {
                    double frac = (pi.X - _graphPoints[0, i - 1]) / (_graphPoints[0, i] - _graphPoints[0, i - 1]);
                    pi.Y = _graphPoints[1, i - 1] + ((_graphPoints[1, i] - _graphPoints[1, i - 1]) * frac);
                    pi.UiY = GetUIY(pi.Y, fy);
                    // Lat/Lon
                    var p1 = _segments.GetPoint(i - 1);
                    var p2 = _segments.GetPoint(i);
                    double lat = p1.Lat + ((p2.Lat - p1.Lat)*frac);
                    double lon = p1.Lon + ((p2.Lon - p1.Lon)*frac);
                    double alt = p1.Alt + ((p2.Alt - p1.Alt)*frac);
                    // Only latitude, longitude and altitude are interpolated. Time and the other
                    // fields of the Coordinate are left at zero or default.
                    pi.Coordinate = new Coordinate(lat, lon, alt, 0, 0, default(DateTime), 0, 0, 0);
                    pi.LabelX = FormatX(pi.X, false);
                    pi.LabelY = FormatY(pi.Y, false);
                    pi.Name = Mark.Name;
                    // Pos1 is the index of the nearer of the two neighbouring points. In the
                    // example, frac = 0.5 is not below 0.5, so Pos1 = 2.
                    if (frac < 0.5)
                        pi.Pos1 = i - 1;
                    else
                        pi.Pos1 = i;
                    pi.Ok = true;
                    break;
                }
            }
            return pi;
        }

        /// <summary>
        /// Builds a segment whose Lon and Lat fields hold pixel X and Y instead of geographic
        /// values. Points that are Trackpoints are cloned so that other fields keep their values.
        /// </summary>
        public Segment GetCurveSegment(DiagramPart graph)
        {
            double fx = graph.Width / (_maxX - _minX);
            double fy = GetFY(graph);
            int count = _graphPoints.GetLength(1);
            Segment seg = new Segment();
            for (int i = 0; i < count; i++)
            {
                // If a point throws, the catch below leaves it out of the result, so the returned
                // segment can be shorter than _graphPoints.
                try
                {
                    IMarkPoint p1 = _segments.GetPoint(i);
                    Trackpoint pa = p1 as Trackpoint != null ? ((p1 as Trackpoint).Clone as Trackpoint) : new Trackpoint() { Coordinate = p1.Coordinate };
                    var p = pa;
                    p.Lon = _graphPoints[0, i] * fx;
                    // This uses the same Y mapping as GetUIY: log values are scaled directly, and
                    // linear values are measured from _y0.
                    p.Lat = _modeY == YAxisMode.CountsLog
                       ? LogConvert(_graphPoints[1, i])*fy
                       : (_graphPoints[1, i] - _y0)*fy;
                    seg.Add(p);
                }
                catch (Exception e)
                { }
            }
            return seg;
        }

        /// <summary>
        /// In log mode no baseline is subtracted, because the first log tick is 0 and LogConvert
        /// maps 0 to 0. Linear values are measured from _y0.
        /// </summary>
        private double GetUIY(double y, double fy)
        {
            if(_modeY == YAxisMode.CountsLog)
                return LogConvert(y) * fy;
            return (y - _y0) * fy;
        }

        /// <summary>
        /// In log mode the pixel factor spans the converted tick range, so it relies on PrepareLogY
        /// having run in CreateCurve. Example: ticks 0 to 1000 give a span of ln(1000) ≈ 6.908, and
        /// y = 100 then lands at about two thirds of the height.
        /// </summary>
        private double GetFY(DiagramPart graph)
        {
            if(_modeY == YAxisMode.CountsLog)
                return graph.Height / (_logYTicksConverted.Last() - _logYTicksConverted.First());
            return graph.Height / (_maxY - _minY);
        }

        /// <summary>
        /// Tick values for the log Y axis: 0, 10, 100, and then further powers of ten. Built by
        /// PrepareLogY.
        /// </summary>
        List<double> _logYTicks;
        /// <summary>
        /// The ticks after LogConvert, in the same order. The first entry is always 0.
        /// </summary>
        List<double> _logYTicksConverted;

        /// <summary>
        /// Adds decades until the last tick is at least _maxY, capped at 1e9. Example: _maxY = 2500
        /// gives ticks 0, 10, 100, 1000 and 1e4.
        /// </summary>
        private void PrepareLogY()
        {
            _logYTicks = new List<double>{0.0,10.0,100.0};
            if (_maxY > 100.0) _logYTicks.Add(1000);
            if (_maxY > 1000.0) _logYTicks.Add(1e4);
            if (_maxY > 1e4) _logYTicks.Add(1e5);
            if (_maxY > 1e5) _logYTicks.Add(1e6);
            if (_maxY > 1e6) _logYTicks.Add(1e7);
            if (_maxY > 1e7) _logYTicks.Add(1e8);
            if (_maxY > 1e8) _logYTicks.Add(1e9);
            _logYTicksConverted = _logYTicks.Select<double, double>(t => LogConvert(t)).ToList();
        }

        /// <summary>
        /// Natural logarithm, with 0 kept at 0. Values between 0 and 1 come out negative, and 1
        /// maps to the same 0 as 0 does.
        /// </summary>
        private double LogConvert(double value)
        {
            return value == 0.0 ? 0.0 : Math.Log(value);
        }
        private double LogConvertInverse(double value)
        {
            return value == 0.0 ? 0.0 : Math.Exp(value);
        }

        /// <summary>
        /// The first label is the axis title, marked IsDescription, and has no position. The labels
        /// after it carry pixel positions measured upward from the bottom of the axis.
        /// </summary>
        public List<AxisLabel> GetLabelsY(DiagramPart yaxis)
        {
            List<AxisLabel> result = new List<AxisLabel>();
            result.Add(new AxisLabel() { Label = _labelY, IsDescription = true });
            if (_modeY == YAxisMode.CountsLog)
            {
                // Log mode places one label at each tick. Its position is the converted tick value
                // scaled to the axis height.
                var logYdistance = _logYTicksConverted.Last() - _logYTicksConverted.First();
                double scale = yaxis.Height/logYdistance;
                for(int i = 0; i < _logYTicks.Count; i++)
                    result.Add(new AxisLabel() { UIPos = _logYTicksConverted[i] * scale, Label = FormatY(_logYTicks[i], true) });
                return result;
            }
            double range = _maxY - _minY;
            // Aims for about one label every 60 pixels. Example: height 300 gives 6 target steps,
            // and Y from 12.3 to 87.7 (range 75.4) gives a step of 10.
            double stepSize = (yaxis.Height / 60.0) + 1;
            float step = CalculateStepSize((float)range, (float)stepSize);
            float start = (int)(_minY / step) * step;
            // The int cast truncates toward zero, so for negative values start can land above
            // _minY. It is moved down one step so the labels cover the bottom of the range.
            if (start > _minY) start -= step;
            float end = (int)(_maxY / step) * step;
            // end is rounded up to a whole step. In the example, 80 becomes 90, so the labels run
            // from 10 to 90 and the label at 10 sits slightly below the plot (position about -9).
            if (end < _maxY) end += step;
            double scaleY = yaxis.Height / (double)range;
            for (var value = start; value <= end; value += step)
            {
                result.Add(new AxisLabel() { UIPos = (value - _y0) * scaleY, Label = FormatY(value, true) });
            }
            return result;
        }

        /// <summary>
        /// Builds X labels the same way as the linear Y labels, but aims for about one label every
        /// 150 pixels.
        /// </summary>
        public List<AxisLabel> GetLabelsX(DiagramPart xaxis)
        {
            List<AxisLabel> result = new List<AxisLabel>();
            result.Add(new AxisLabel() { Label = _labelX, IsDescription = true });
            double range = _maxX - _minX;
            double stepSize = (xaxis.Width / 150.0) + 1;
            float factor = 1;
            // For time axes the step is chosen in seconds, minutes, hours or days, so that steps
            // are round numbers of that unit.
            if (_modeX == XAxisMode.Time || _modeX == XAxisMode.Duratation)
            {
                if (range < TimeSpan.FromMinutes(4).TotalSeconds)
                    factor = 1;
                else if (range < TimeSpan.FromHours(4).TotalSeconds)
                    factor = 60;
                else if (range < TimeSpan.FromDays(4).TotalSeconds)
                    factor = 3600;
                else
                    factor = 3600 * 24;
            }
            // Example: a 2-hour range and width 600 give 5 target steps and a factor of 60. 120
            // minutes / 5 = 24 is rounded to 20, so the step is 1200 s, which is 20 minutes.
            float step = CalculateStepSize((float)range / factor, (float)stepSize) * factor;
            float start = (int)(_minX / step) * step;
            if (start > _minX) start -= step;
            float end = (int)(_maxX / step) * (float)(step);
            if (end < _maxX) end += step;
            double scaleX = xaxis.Width / (double)range;
            for (var value = start; value <= end; value += step)
            {
                // Positions use value * scaleX, measured from 0, the same way as the curve points.
                result.Add(new AxisLabel() { UIPos = value * scaleX, Label = FormatX(value, true) });
            }
            return result;
        }


        public XAxisMode ModeX
        {
            get { return _modeX; }
            // Each setter rebuilds the curve with the default seeds, so any shared range from
            // CreateCurves is replaced by this curve's own range.
            set { _modeX = value; CreateCurve(); }
        }

        public YAxisMode ModeY
        {
            get { return _modeY; }
            set { _modeY = value; CreateCurve(); }
        }

        public bool YStart0
        {
            get { return _yStarts0; }
            set { _yStarts0 = value; CreateCurve(); }
        }

        /// <summary>
        /// Builds one curve per mark in the selection. With more than one mark, it reads their
        /// combined range and rebuilds every curve seeded with it, so all curves share the same
        /// axes.
        /// </summary>
        public static List<Curve> CreateCurves(Selection selection, XAxisMode modex, YAxisMode modey, bool ystars0)
        {
            List<Curve> result = new List<Curve>();
            foreach(IMarkEx x in selection)
            {
                Curve c = new Curve(x, modex, modey, ystars0);
                result.Add(c);
            }
            if (selection.Count > 1)
            {
                double xmin = result.Min(c => c._minX);
                double xmax = result.Max(c => c._maxX);
                double ymin = result.Min(c => c._minY);
                double ymax = result.Max(c => c._maxY);

                result.Clear();
                foreach (IMarkEx x in selection)
                {
                    // The seeds become the starting min/max in CreateCurve. The curve's own points
                    // can only widen them, and they are already the widest, so every curve ends
                    // with the same range.
                    Curve c = new Curve(x, modex, modey, ystars0, xmin, xmax, ymin, ymax);
                    result.Add(c);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds curves from the XY data and settings stored with the mark. The first pass only
        /// collects the combined range, and the rebuild gives each curve a Waypoint mark carrying
        /// that data's colour, size and name. An empty data list returns an empty list.
        /// </summary>
        public static List<Curve> CreateCurves(IMarkWithPointsEx markex)
        {
            DiagranSettings s = markex.MoreData.XYSettings;
            var datas = markex.MoreData.XYData;
            List<Curve> result = new List<Curve>();
            foreach (var d in datas)
            {
                Curve c = new Curve(markex.Mark.Clone, d.Data, s.XAxisMode, s.YAxisMode, s.Y0);
                c.Visible = d.Visible;
                result.Add(c);
            }
            if (datas.Count > 0)
            {
                double xmin = result.Min(c => c._minX);
                double xmax = result.Max(c => c._maxX);
                double ymin = result.Min(c => c._minY);
                double ymax = result.Max(c => c._maxY);

                result.Clear();
                foreach (var d in datas)
                {
                    var m = new Waypoint() { Color1 = d.Color, Size1 = d.Size, Name = d.Name };
                    Curve c = new Curve(m, d.Data, s.XAxisMode, s.YAxisMode, s.Y0, xmin, xmax, ymin, ymax);
                    c.Visible = d.Visible;
                    result.Add(c);
                }
            }
            return result;
        }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// Plots a single segment. The default seeds are the largest and most negative doubles, so
        /// the first point always replaces them.
        /// </summary>
        public Curve(IMark mark, Segment data, XAxisMode modex, YAxisMode modey, bool ystars0, double xmin = double.MaxValue, double xmax = double.MinValue, double ymin = double.MaxValue, double ymax = double.MinValue)
        {
            Mark = mark;
            (Mark as IMarkStyle).Size1 = 20;
            _segments = new Segments() { data };
            _modeX = modex;
            _modeY = modey;
            _yStarts0 = ystars0;
            CreateCurve(xmin, xmax, ymin, ymax);
        }

        /// <summary>
        /// Plots the whole track of markex using a clone of its mark. A null markex returns at once
        /// and leaves the curve without data.
        /// </summary>
        public Curve(IMarkEx markex, XAxisMode modex, YAxisMode modey, bool ystars0, double xmin = double.MaxValue, double xmax = double.MinValue, double ymin = double.MaxValue, double ymax = double.MinValue)
        {
            if (markex == null)
                return;
            Mark = markex.Mark.Clone;
            (Mark as IMarkStyle).Size1 = 20;
            _segments = markex.Track;
            _modeX = modex;
            _modeY = modey;
            _yStarts0 = ystars0;
            CreateCurve(xmin, xmax, ymin, ymax);
        }

        /// <summary>
        /// Computes x and y for every point in one pass across all segments, tracks min/max from
        /// the given seeds, then pads the ranges and picks the label texts and formats.
        /// </summary>
        private void CreateCurve(double xmin = double.MaxValue, double xmax = double.MinValue, double ymin = double.MaxValue, double ymax = double.MinValue)
        {
            Segments segs = _segments;
            double x = 0;
            double y = 0;
            double dist = 0;
            _t0 = new DateTime();
            _minX = xmin;
            _maxX = xmax;
            _minY = ymin;
            _maxY = ymax;

            int npoints = segs.CountPoints;
            _graphPoints = new double[2, npoints];
            int index = 0;
            IMarkPoint p0 = null;
            double ascent = 0;
            double descent = 0;
            double alt0 = 0;
            //
            // first iteration, calculate min/max values
            //
            foreach (Segment seg in segs)
            {
                foreach (IMarkPoint p in seg)
                {
                    // first the x-value
                    switch (_modeX)
                    {
                        case XAxisMode.Point:
                            // The point index keeps counting across segment boundaries.
                            x = index;
                            break;
                        case XAxisMode.Distance:
                            // The distance is cumulative from the previous point, and p0 carries
                            // over between segments, so a gap between segments is counted as
                            // distance.
                            if (index == 0)
                                dist = 0;
                            else
                            {
                                double dx = Calculations.CalcDistanceMeter(p0.Coordinate, p.Coordinate);
                                dist += dx;
                            }
                            x = dist;
                            break;
                        case XAxisMode.Time:
                        case XAxisMode.Duratation:
                            if (index == 0)
                                _t0 = p.Datetime;
                            x = (p.Datetime - _t0).TotalSeconds;
                            break;
                    }
                    // now the y-value
                    switch (_modeY)
                    {
                        case YAxisMode.Counts:
                        case YAxisMode.CountsLog:
                            // Both count modes plot p.Pos. The log conversion is applied only when
                            // scaling to pixels.
                            y = p.Pos;
                            break;
                        case YAxisMode.Altitude:
                            y = p.Alt;
                            break;
                        case YAxisMode.Heartrate:
                            // Heart rate and cadence exist only on Trackpoints. Other point types
                            // plot 0.
                            y = (p as Trackpoint)?.HeartBeatsPerMinute ?? 0;
                            break;
                        case YAxisMode.Cadence:
                            y = (p as Trackpoint)?.StepsPerMinute??0;
                            break;
                        case YAxisMode.AltSumUp:
                        case YAxisMode.AltSumDown:
                            // Altitude sums only count a change once it exceeds 10 from the last
                            // reference altitude. Example: 100, 105, 112, 108, 95 gives ascent 12
                            // (at 112) and descent 17 (at 95), and the changes of 5 and 4 are
                            // ignored.
                            double minDist = 10;
                            if (index == 0)
                                alt0 = p.Alt;
                            double ddist = p.Alt - alt0;
                            double adist = Math.Abs(ddist);
                            if (adist > minDist)
                            {
                                alt0 = p.Alt;
                                if(ddist < 0)
                                    descent += adist;
                                else
                                    ascent += adist;
                            }
                            y = _modeY == YAxisMode.AltSumDown ? descent : ascent;
                            break;
                        case YAxisMode.Speed:
                            y = p.Speed;
                            break;
                    }
                    if (x > _maxX)
                        _maxX = x;
                    if (x < _minX)
                        _minX = x;
                    if (y > _maxY)
                        _maxY = y;
                    if (y < _minY)
                        _minY = y;
                    _graphPoints[0, index] = x;
                    _graphPoints[1, index] = y;
                    index++;
                    p0 = p;
                }
            }
            // When all x values are equal, _maxX is set to 5 so the pixel factor does not divide
            // by zero. For example, a single point at x = 0 is plotted on 0 to 5.
            if (_maxX - _minX == 0)
            {
                _maxX = 5;
            }
            // A flat Y series is widened to min - 1 and max + 2 so it has a non-zero range.
            if(_maxY == _minY)
            {
                _minY -= 1.0;
                _maxY += 2.0;
            }
            else if (_modeY != YAxisMode.CountsLog)
            {
                // Linear modes get 3 % of the range as a margin on each side. Example: 100 to 200
                // becomes 97 to 203.
                double offset = (_maxY - _minY) * 0.03;
                _maxY += offset;
                _minY -= offset;
            }

            if (_yStarts0 && _minY > 0)
                _minY = 0;

            _y0 = _minY;
            // calculate labels
            double diffY = _maxY - _minY;
            // Fewer decimals for wider ranges. "0,0" formats whole numbers with group separators.
            if (diffY < 10)
                _formatY = "0.00";
            else if (diffY < 100)
                _formatY = "0.0";
            else
                _formatY = "0,0";
            switch (_modeX)
            {
                case XAxisMode.Point:
                    _labelX = "Point";
                    break;
                case XAxisMode.Distance:
                    _labelX = AppResources.NaviDistance + " " + Units.DistText;
                    break;
                case XAxisMode.Time:
                    _labelX = AppResources.ParameterTime;
                    break;
                case XAxisMode.Duratation:
                    _labelX = AppResources.TextDuration2 + " hh:mm";
                    break;
            }
            switch (_modeY)
            {
                case YAxisMode.Altitude:
                case YAxisMode.AltSumUp:
                case YAxisMode.AltSumDown:
                    _labelY = AppResources.ParameterAlt + System.Environment.NewLine + Units.AltText;
                    break;
                case YAxisMode.Speed:
                    _labelY = AppResources.ParameterSpeed + "\n" + Units.SpeedText;
                    break;
                case YAxisMode.CountsLog:
                    // Log ticks depend on the final _maxY, so they are prepared after all padding
                    // above.
                    PrepareLogY();
                    _labelY = AppResources.TextCount;
                    break;
                case YAxisMode.Counts:
                    _labelY = AppResources.TextCount;
                    break;
                case YAxisMode.Heartrate:
                    _labelY = AppResources.TextHeartbeats;
                    break;
                case YAxisMode.Cadence:
                    _labelY = AppResources.Cadenz;
                    break;
            }
        }

        /// <summary>
        /// Formats a data X value for labels. Any exception, for example a DateTime out of range,
        /// produces an empty label.
        /// </summary>
        private string FormatX(double value, bool no_unit)
        {
            string result;
            try
            {
                switch (_modeX)
                {
                    case XAxisMode.Point:
                        result = value.ToString("0");
                        break;
                    case XAxisMode.Distance:
                        result = Units.ToStringDist(value, no_unit, false, false, false);
                        break;
                    case XAxisMode.Time:
                        // Time labels show the clock time when the whole range is under a day, and
                        // day-month otherwise.
                        string txf = TimeSpan.FromSeconds(_maxX - _minX) < TimeSpan.FromDays(1) ? "HH:mm" : "dd-MM";
                        DateTime dt = _t0 + TimeSpan.FromSeconds(value);
                        result = dt.ToString(txf);
                        break;
                    case XAxisMode.Duratation:
                        // Duration is added to DateTime's zero value and shown as HH:mm, so it
                        // wraps every 24 hours. Example: 90000 s (25 h) shows 01:00.
                        dt = new DateTime();
                        dt += TimeSpan.FromSeconds(value);
                        result = dt.ToString("HH:mm");
                        break;
                    default:
                        result = "";
                        break;
                }
            }
            catch(Exception e)
            {
                result = "";
            }
            return result;
        }

        private string FormatY(double value, bool no_unit)
        {
            // Zero is always shown as "0", whatever _formatY is.
            if (value == 0)
                return "0";
            return value.ToString(_formatY);
        }

        /// <summary>
        /// Returns a "nice" step (1, 2 or 5 times a power of ten) close to range / targetSteps.
        /// Example: 75.4 / 6 ≈ 12.57, magnitude 10, rounded digit 1, so the step is 10. For 0.37
        /// the digit is 4, which becomes 5, so the step is 0.5.
        /// </summary>
        private float CalculateStepSize(float range, float targetSteps)
        {
            // Calculate an initial guess at step size
            float tempStep = range / targetSteps;
            // Get the magnitude of the step size
            float mag = (float)Math.Floor(Math.Log10(tempStep));
            float magPow = (float)Math.Pow(10, mag);
            // Calculate most significant digit of the new step size
            float magMsd = (int)(tempStep / magPow + 0.5);
            // promote the MSD to either 1, 2, or 5
            if (magMsd > 5)
                magMsd = 10;
            else if (magMsd > 2)
                magMsd = 5;
            else if (magMsd > 1)
                magMsd = 2;

            return magMsd * magPow;
        }


        /// <summary>
        /// Scales all stored points to pixels for drawing. Y is scaled linearly from _y0 over _maxY
        /// - _minY, with no log branch.
        /// </summary>
        public double [,] GetCurvePoints(DiagramPart graph)
        {
            double fx = graph.Width / (_maxX - _minX);
            double fy = graph.Height / (_maxY - _minY);
            int count = _graphPoints.GetLength(1);
            double[,] result = new double[2, count];
            for (int i = 0; i < count; i++)
            {
                result[0, i] = _graphPoints[0, i] * fx;
                result[1, i] = (_graphPoints[1, i] - _y0) * fy;
            }
            return result;
        }
    }

    /// <summary>
    /// Lays out the three areas: the y axis at the left, the plot to its right, and the x axis
    /// below the plot. It passes each call to the curve with the right area.
    /// </summary>
    public class Diagram
    {
        private DiagramPart _xaxis;
        private DiagramPart _yaxis;
        private DiagramPart _graph;

        public Diagram(double width_yaxis, double width_graph, double height_graph, double height_xaxis)
        {
            _yaxis = new DiagramPart(0, 0, width_yaxis, height_graph);
            _graph = new DiagramPart(width_yaxis, 0, width_graph, height_graph);
            // The x axis starts at width_yaxis so that it lines up with the plot, and at
            // height_graph so that it sits below it.
            _xaxis = new DiagramPart(width_yaxis, height_graph, width_graph, height_xaxis);

        }

        public double[,] GetCurvePoints(Curve curve)
        {
            return curve.GetCurvePoints(_graph);
        }

        public Segments GetCurveSegments(Curve curve)
        {
            Segment s = curve.GetCurveSegment(_graph);
            return new Segments(){s};
        }

        public List<AxisLabel> GetLabelsX(Curve curve)
        {
            return curve.GetLabelsX(_xaxis);
        }

        public List<AxisLabel> GetLabelsY(Curve curve)
        {
            return curve.GetLabelsY(_yaxis);
        }

        /// <summary>
        /// A single curve returns its info without the series name. uiy is not used here.
        /// </summary>
        public CurvePointInfo GetCurvePointInfo(Curve curve, double uix, double uiy)
        {
            CurvePointInfo info = curve.GetCurvePointInfo(uix, _graph);
            info.Name = null;
            return info;
        }

        /// <summary>
        /// For several curves, chooses the one whose interpolated Y at uix is closest to the touch
        /// point. uiy is counted from the top, so it is flipped with Height - uiy. Example: height
        /// 300 and uiy 100 give 200, so a curve at UiY 190 beats one at 250.
        /// </summary>
        public CurvePointInfo GetCurvePointInfo(List<Curve> curves, double uix, double uiy)
        {
            if (curves.Count == 1)
                return GetCurvePointInfo(curves.First(), uix, uiy);

            var infos = curves.Select(c => c.GetCurvePointInfo(uix, _graph));
            int diff = int.MaxValue;
            CurvePointInfo result = default(CurvePointInfo);
            foreach(var info in infos)
            {
                // The distance is truncated to whole pixels. When two curves tie, the first one in
                // the list wins because the comparison is strict.
                int d = Math.Abs((int)(info.UiY - (_graph.Height - uiy)));
                if (d < diff)
                {
                    diff = d;
                    result = info;
                }
            }
            return result;
        }

        public CurvePointInfo GetCurvePointInfoIndex(Curve curve, int index)
        {
            return curve.GetCurvePointInfoIndex(index, _graph);
        }

        public void UpdateCursor(Curve curve, ref CurvePointInfo cursor)
        {
            curve.UpdateCursor(ref cursor, _graph);
        }

    }

    /// <summary>
    /// Diagram options stored with a mark. CreateCurves(IMarkWithPointsEx) passes Y0 as the "start
    /// Y at 0" flag.
    /// </summary>
    public class DiagranSettings
    {
        public XAxisMode XAxisMode { get; set; }
        public YAxisMode YAxisMode { get; set; }
        public bool Y0 { get; set; }
        public bool Showmenu { get; set; }
    }

    /// <summary>
    /// One stored data series with its display style. The defaults are black, size 50 and visible.
    /// </summary>
    public class CurveData
    {
        public Segment Data { get; set; }
        public string Name { get; set; }
        public int Color { get; set; } = HelperX.ColorBlack;
        public int Size { get; set; } = 50;
        public bool Visible { get; set; } = true;
    }

    /// <summary>
    /// A label on an axis. The setters are internal, so only Curve fills them in.
    /// </summary>
    public class AxisLabel
    {
        public double UIPos { get; internal set; }
        public string Label { get; internal set;  }
        public bool IsDescription { get; internal set; }
    }

    /// <summary>
    /// Result of a cursor or point query. A default value has Ok false, which callers and ToString
    /// treat as "nothing found".
    /// </summary>
    public struct CurvePointInfo
    {
        public double UiX;
        public double UiY;
        public double X;
        public double Y;
        public string LabelX;
        public string LabelY;
        public string Name;
        public bool Ok;
        /// <summary>
        /// Index of the stored point nearest to the query.
        /// </summary>
        public int Pos1;

        public Coordinate Coordinate;
        /// <summary>
        /// Returns an empty string when Ok is false. Otherwise it joins the X and Y labels and the
        /// name.
        /// </summary>
        public override string ToString()
        {
            if (!Ok)
                return "";
            return LabelX + " / " + LabelY + " " + Name;
        }


    }


    /// <summary>
    /// A rectangle in pixel units. Curve uses only its Width and Height for scaling.
    /// </summary>
    public class DiagramPart
    {
        public double Left { get; private set; }
        public double Top { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }

        public DiagramPart(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }
    }

    public static class DiagramExtensions
    {
        /// <summary>
        /// Copies one row of a two-row array (0 for x, 1 for y) into floats. n = Length / 2 counts
        /// the points only when the array has exactly two rows, as GetCurvePoints produces.
        /// </summary>
        public static float[] GetColumn(this double[,] array, int column)
        {
            int n = array.Length / 2;
            float [] result = new float[n];
            for (int i = 0; i < n; i++)
                result[i] = (float)array[column, i];
            return result;
        }

        /// <summary>
        /// Replaces each value v with y - v. With y equal to the plot height, this turns upward UI
        /// Y into top-down screen Y; for example, 50 in a 300-high plot becomes 250.
        /// </summary>
        public static void Mirror(this float[] column, float y)
        {
            for (int i = 0; i < column.Length; i++)
                column[i] = y - column[i];
        }

        /// <summary>
        /// Adds a fixed offset to each value, for example to move plot coordinates to the position
        /// of the plot area.
        /// </summary>
        public static void Offset(this float[] column, float offset)
        {
            for (int i = 0; i < column.Length; i++)
                column[i] = column[i] + offset;
        }
    }
}
