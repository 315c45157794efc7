/*
 * Computes and carries summary figures for a sequence of route or track points: count, length in
 * meters, duration in seconds, start and end time, plus a Statistics object. An instance is copied
 * from a mark's stored statistic, computed from a segment (which also writes running position,
 * distance and time onto each point), or rebuilt by parsing a mark's comma-separated Summary.
 * Summary renders the figures as localized text whose layout depends on isroute. The static
 * helpers recompute a mark's Summary and statistics, fully or for one appended point, and build
 * labels from style flags.
 */
using System;
using System.Linq;
using LanraVia.Geo;

namespace LanraVia.Db.Statistic
{
    public class StatsManager : IStatistic
    {
        /// <summary>
        /// Set only by the Segment and IMark constructors. When it is false, Summary uses the track
        /// layout, so instances from the default or IMarkEx constructors always render as tracks.
        /// </summary>
        private bool isroute = false;
        private bool istrack = false;

        public Statistics Statistics { get; set; } = new Statistics();


        public double LengthMeters { get; set; }


        public double DurationSeconds { get; set; }


        public DateTime StartTime { get; set; }


        public DateTime EndTime { get; set; }


        public int CountPoints { get; set; }


        public string StatisticsXml { get; set; }


        public StatsManager() { }

        /// <summary>
        /// Copies the stored values of a mark implementing IStatistic. Statistics is cloned, so
        /// later changes don't alter the mark's object. EndTime keeps its default, and a mark
        /// without IStatistic leaves every value at its default.
        /// </summary>
        public StatsManager(IMarkEx markex)
        {
            var s = markex?.Mark as IStatistic;
            if (s == null)
                return;
            this.LengthMeters = s.LengthMeters;
            this.DurationSeconds = s.DurationSeconds;
            this.StartTime = s.StartTime;
            this.CountPoints = s.CountPoints;
            this.Statistics = s.Statistics.Clone();
        }




        public StatsManager(Segments segments) : this(segments?.AllJoined())
        {
        }

        /// <summary>
        /// Full computation in two passes. The first writes Pos, TotalMeters and TotalSeconds onto
        /// each point, modifying the segment in place, and gathers extremes and sums. The second
        /// looks at consecutive pairs for moving time and climbing.
        /// </summary>
        public StatsManager(Segment points)
        {

            if (points == null)
                return;

            this.CountPoints = points.Count;
            this.LengthMeters = 0;
            this.DurationSeconds = 0;

            this.Statistics = new Statistics();
            if (this.CountPoints > 0)
            {
                // Start, end and duration come from the first and last points in list order, not
                // from the earliest and latest times.
                this.StartTime = points[0].Datetime;
                this.EndTime = points[this.CountPoints - 1].Datetime;



                this.DurationSeconds = (points[this.CountPoints - 1].Datetime - this.StartTime).TotalSeconds;
                Statistics.Area = Clipping.CalcAreaKm2(points);

                // The route test needs the exact RouteWaypoint type, while the track test also
                // accepts subclasses of Trackpoint. The first point alone decides for the whole
                // segment.
                isroute = points[0].GetType() == typeof(RouteWaypoint);
                istrack = points[0] is Trackpoint;

                double alt_base = 0;
                int heartbeats_sum = 0;
                int steps_sum = 0;

                for (int i = 0; i < this.CountPoints; i++)
                {
                    // Pos is 1-based and TotalMeters is cumulative: steps of 100 m and 50 m give
                    // 0, 100 and 150.
                    points[i].Pos = i + 1;
                    if (i == 0)
                    {
                        points[i].TotalMeters = 0;
                    }
                    else
                    {
                        double dist = Calculations.CalcDistanceMeter(points[i - 1].Coordinate, points[i].Coordinate);
                        points[i].TotalMeters = points[i - 1].TotalMeters + dist;
                    }

                    points[i].TotalSeconds = (points[i].Datetime - points[0].Datetime).TotalSeconds;

                    this.Statistics.SpeedMax = Math.Max(this.Statistics.SpeedMax, points[i].Speed);
                    this.Statistics.SpeedMin = HelperX.MinIfNotNull(this.Statistics.SpeedMin, points[i].Speed);
                    // Altitude is truncated to an int before comparison, so 123.9 counts as 123.
                    this.Statistics.AltMax = Math.Max(this.Statistics.AltMax, (int)points[i].Alt);
                    this.Statistics.AltMin = HelperX.MinIfNotNull(this.Statistics.AltMin, (int)points[i].Alt);

                    if (istrack)
                    {
                        Trackpoint t = points[i] as Trackpoint;
                        this.Statistics.HeartbeatsMax = Math.Max(this.Statistics.HeartbeatsMax, t.HeartBeatsPerMinute);
                        this.Statistics.HeartbeatsMin = HelperX.MinIfNotNull(this.Statistics.HeartbeatsMin,t.HeartBeatsPerMinute);
                        this.Statistics.StepsMax = Math.Max(this.Statistics.StepsMax, t.StepsPerMinute);
                        this.Statistics.StepsMin = HelperX.MinIfNotNull(this.Statistics.StepsMin, t.StepsPerMinute);

                        heartbeats_sum += t.HeartBeatsPerMinute;
                        steps_sum += t.StepsPerMinute;

                    }
                }

                this.LengthMeters = points.Last().TotalMeters;
                // The averages divide by all points, including ones without a reading, using
                // integer division: a sum of 300 over 4 points gives 75. A zero sum leaves the
                // average at 0.
                if (heartbeats_sum > 0)
                    this.Statistics.HeartbeatsAvg = heartbeats_sum / this.CountPoints;
                if (steps_sum > 0)
                    this.Statistics.StepsAvg = steps_sum / this.CountPoints;


                // For non-route segments, every point after the first is cast to Trackpoint, so
                // such a segment must hold only Trackpoints or the cast throws. Pairs whose later
                // point has Fp set are left out of moving time and climbing.
                for (int i = 0; i <= this.CountPoints - 2; i++)
                {
                    double dist = Calculations.CalcDistanceMeter(points[i].Coordinate, points[i + 1].Coordinate);


                    if (!isroute && !((Trackpoint)points[i+1]).Fp)
                    {
                        double diffSec = (points[i + 1].Datetime - points[i].Datetime).TotalSeconds;

                        // A zero time gap gives speed 0, so the pair counts as paused. Moving
                        // means at least 0.2776 m/s: 30 m in 10 s is 3 m/s and adds 10 s to
                        // TimeMoving.
                        double speedactual_mps = diffSec > 0 ? dist / diffSec : 0;

                        double minimalMoving_mps = 0.2776;//1km/h

                        if (speedactual_mps >= minimalMoving_mps)
                        {
                            this.Statistics.TimeMoving += diffSec;

                        }
                        else
                        {
                            this.Statistics.TimePaused += diffSec;
                        }

                        // Climbing uses a 10 m threshold against a base altitude. With a base of
                        // 100, points at 105 and 108 add nothing, while 112 adds 12 to AltSumUp
                        // and becomes the new base. The base is seeded from the first point only
                        // when the first pair is not skipped; otherwise it starts at 0.
                        double altLimit = 10;
                        if (i == 0)
                        {
                            alt_base = points[i].Alt;
                        }
                        double altdif = points[i+1].Alt - alt_base;
                            double altdifAbs = Math.Abs(altdif);
                        if (altdifAbs > altLimit)
                        {
                            alt_base = points[i + 1].Alt;

                            if (altdif < 0)
                            {
                                this.Statistics.AltSumDown += altdifAbs;
                            }
                            else
                            {
                                this.Statistics.AltSumUp += altdifAbs;
                            }
                        }
                    }
                }
                // Both speeds are in m/s over the whole length: 1200 m over 600 s gives 2, and
                // over 400 s of moving time gives 3. A zero divisor leaves the value at 0.
                if (this.DurationSeconds > 0)
                    this.Statistics.SpeedAvg = this.LengthMeters / this.DurationSeconds;

                if (this.Statistics.TimeMoving > 0)
                    this.Statistics.SpeedAvgMoving = this.LengthMeters / this.Statistics.TimeMoving;

            }

        }





        /// <summary>
        /// Null is ignored. An empty instance takes the other's times as they are; otherwise the
        /// start/end range widens to cover both. Length, duration and count are added, so duration
        /// is the sum of both, not the span from StartTime to EndTime.
        /// </summary>
        public void Join(StatsManager otherstatistic)
        {
            if (otherstatistic == null)
                return;

            if (this.CountPoints == 0)
            {
                this.StartTime = otherstatistic.StartTime;
                this.EndTime = otherstatistic.EndTime;
            }
            else
            {
                if (otherstatistic.StartTime < this.StartTime)
                {
                    this.StartTime = otherstatistic.StartTime;
                }
                if (otherstatistic.EndTime > this.EndTime)
                {
                    this.EndTime = otherstatistic.EndTime;
                }
            }

            this.LengthMeters += otherstatistic.LengthMeters;
            this.DurationSeconds += otherstatistic.DurationSeconds;
            this.CountPoints += otherstatistic.CountPoints;

            this.Statistics.Join(otherstatistic.Statistics);
        }

        /// <summary>
        /// Zero points give the empty text and one point gives a fixed English line; otherwise
        /// isroute picks the route or track layout. A track with zero duration shows dashes for its
        /// time and speed fields. All times are converted to local time.
        /// </summary>
        public string Summary
        {
            get
            {
                if (this.CountPoints == 0)
                    return LanraVia.Localization.AppResources.TextEmpty;
                if (this.CountPoints == 1)
                    return "One point at " + this.StartTime.ToLocalTime();

                if (isroute)
                {
                    return string.Format(LanraVia.Localization.AppResources.TextRouteSummary, this.CountPoints, this.LengthMeters.ToStringDist(), this.DurationSeconds.ToStringDuration(), this.StartTime.ToLocalTime());
                }
                else
                {
                    if (this.DurationSeconds == 0)
                    {
                        return string.Format(LanraVia.Localization.AppResources.TextTrackSummary, this.CountPoints, LengthMeters.ToStringDist(), "-", "-")
                        + ", " +
    string.Format(LanraVia.Localization.AppResources.TextTrackSummaryEx, "-", "-", "-", this.Statistics.AltSumUp.ToStringAlt(), this.Statistics.AltSumDown.ToStringAlt());
                    }
                    else
                    {
                        return string.Format(LanraVia.Localization.AppResources.TextTrackSummary, this.CountPoints, LengthMeters.ToStringDist(), this.DurationSeconds.ToStringDuration(), this.StartTime.ToLocalTime() + ", End " + this.EndTime.ToLocalTime())
                        + ", " +
    string.Format(LanraVia.Localization.AppResources.TextTrackSummaryEx, this.Statistics.TimeMoving.ToStringDuration(), this.Statistics.TimePaused.ToStringDuration(), this.Statistics.SpeedAvg.ToStringSpeed(), this.Statistics.AltSumUp.ToStringAlt(), this.Statistics.AltSumDown.ToStringAlt());

                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds count and length from the mark's Summary split at commas, reading length as
        /// kilometers: track tokens 3 and 2.5 give 3 points and 2500 m. For a route, two tokens
        /// mean length then count, while three or more put the count in the third token. Parse
        /// errors are swallowed, keeping whatever was set before the failure.
        /// </summary>
        public StatsManager(IMark mark)
        {
            if (string.IsNullOrEmpty(mark.Summary))
                return;

            try
            {
                var tokens = mark.Summary.Split(',');

                if (mark is Route)
                {

                    this.isroute = true;
                    if (tokens.Length == 2)
                    {
                        this.CountPoints = tokens[1].StringToInt();
                        this.LengthMeters = tokens[0].StringToDouble() * 1000;
                    }
                    if (tokens.Length >= 3)
                    {
                        this.CountPoints = tokens[2].StringToInt();
                        this.LengthMeters = tokens[0].StringToDouble() * 1000;
                    }
                }
                else if (mark is Track)
                {
                    if (tokens.Length >= 2)
                    {
                        this.CountPoints = tokens[0].StringToInt();
                        this.LengthMeters = tokens[1].StringToDouble() * 1000;
                    }
                }
            }
            catch (Exception )
            {

            }
        }

        public static void UpdateTrackStatistic(IMarkEx markex)
        {
            UpdateTrackStatistic(markex.Mark, markex.Track);
        }

        /// <summary>
        /// Recomputes from all segments and writes the new Summary to the mark. The figures go to
        /// CopyStatistics with the mark cast to IStatistic. Returns true when the Summary text
        /// changed.
        /// </summary>
        public static bool UpdateTrackStatistic(IMark mark, Segments points)
        {
            var sm = new StatsManager(points);
            var hakChanged= mark.Summary != sm.Summary;

            mark.Summary =sm.Summary;
            
            sm.CopyStatistics(mark as IStatistic);
            return hakChanged;
        }

        /// <summary>
        /// Assumes Mark implements IStatistic. With at least two stored points, only the last pair
        /// of track points is added to length and duration, so it must run once per appended point;
        /// speed and altitude figures stay unchanged. The final line runs after either branch and
        /// replaces the Summary with the short track layout.
        /// </summary>
        public static void UpdateTrackStatisticAddNewPoint(IMarkEx markex)
        {
            var sm = markex.Mark as IStatistic;
            if (sm.CountPoints < 2)
            {
                UpdateTrackStatistic(markex);
            }
            else
            {
                var countPoints = markex.Track.CountPoints;
                var pPointold = markex.Track.GetPoint(countPoints - 2);
                var pPointNew = markex.Track.GetPoint(countPoints - 1);
                var dist = Calculations.CalcDistanceMeter(pPointold.Coordinate, pPointNew.Coordinate);
                var diffSec = (pPointNew.Datetime - pPointold.Datetime).TotalSeconds;
                sm.DurationSeconds += diffSec;
                sm.LengthMeters += dist;
                sm.CountPoints = countPoints;
            }
            markex.Mark.Summary = string.Format(LanraVia.Localization.AppResources.TextTrackSummary, sm.CountPoints, sm.LengthMeters.ToStringDist(), sm.DurationSeconds.ToStringDuration(), markex.Track.FirstPoint.Datetime.ToLocalTime());
        }



        /// <summary>
        /// Unlike Statistics.Label, every set flag adds its own line, in the order area, length,
        /// count, duration. The mark must implement both IMarkStyle and IStatistic.
        /// </summary>
        public static string GetLabel(IMarkEx markex)
        {
            var lbl = string.Empty;
            var flgs = (markex.Mark as IMarkStyle).MarkStyleEx.LabelStatsFlags;
            var t = markex.Mark as IStatistic;
            if ((flgs & EnumsConsts.eStatisticFlags.Area) == EnumsConsts.eStatisticFlags.Area)
            {
                HelperX.AddLine(ref lbl, t.Statistics.Area.ToStringArea());
            }
            if ((flgs & EnumsConsts.eStatisticFlags.Length) == EnumsConsts.eStatisticFlags.Length)
            {
                HelperX.AddLine(ref lbl, t.LengthMeters.ToStringDist());
            }
            if ((flgs & EnumsConsts.eStatisticFlags.CountPoints) == EnumsConsts.eStatisticFlags.CountPoints)
            {
                HelperX.AddLine(ref lbl, "#" + t.CountPoints.ToString());
            }
            if ((flgs & EnumsConsts.eStatisticFlags.Duration) == EnumsConsts.eStatisticFlags.Duration)
            {
                HelperX.AddLine(ref lbl, t.DurationSeconds.ToStringDuration());
            }


            return lbl;
        }

    }
}
