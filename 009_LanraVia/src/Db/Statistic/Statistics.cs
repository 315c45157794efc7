/*
 * Holds aggregate figures for a track or route (speed, altitude, moving and paused time, heart
 * rate, step rate, calories and area) and merges two sets of them. StatsManager fills an instance
 * point by point and calls Join when statistics of several parts are added together. Label and the
 * two static dictionaries turn the statistic flags of a mark's style into display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanraVia.Geo;
using LanraVia.Localization;

namespace LanraVia.Db.Statistic
{
    public class Statistics
    {

        public double SpeedMin
        {
            get;
            set;
        }
        public double SpeedMax
        {
            get;
            set;
        }
        public double SpeedAvg
        {
            get;
            set;
        }
        public double SpeedAvgMoving
        {
            get;
            set;
        }
        public double AltSumUp
        {
            get;
            set;
        }
        public double AltSumDown
        {
            get;
            set;
        }
        public double AltMin
        {
            get;
            set;
        }
        public double AltMax
        {
            get;
            set;
        }
        public double TimeMoving
        {
            get;
            set;
        }
        public double TimePaused
        {
            get;
            set;
        }
        public int HeartbeatsMin
        {
            get;
            set;
        }
        public int HeartbeatsMax
        {
            get;
            set;
        }
        public int HeartbeatsAvg
        {
            get;
            set;
        }
        public int StepsMin
        {
            get;
            set;
        }
        public int StepsMax
        {
            get;
            set;
        }
        public int StepsAvg
        {
            get;
            set;
        }
        public string Sport
        {
            get;
            set;
        }
        public int TotalCalories
        {
            get;
            set;
        }
        public double Area
        {
            get;
            set;
        }

        /// <summary>
        /// Shallow copy: every property is a value type except Sport, and that is an immutable
        /// string, so the copy can be changed without touching the original.
        /// </summary>
        public Statistics Clone()
        {
            return (Statistics)this.MemberwiseClone();
        }

        /// <summary>
        /// Returns text for one flag only. Area wins when its flag is set; otherwise any set flags
        /// are shown by their enum name. No flags, or a mark without IMarkStyle, gives an empty
        /// string.
        /// </summary>
        public string Label(IMarkEx markex)
        {
            var ms=markex?.Mark as IMarkStyle;
            if (ms == null)
                return string.Empty;

            MarkStyleEx mse=ms.MarkStyleEx;
            if (!mse.LabelStatsShow)
                return string.Empty;

            if (mse.LabelStatsFlags.HasFlag(EnumsConsts.eStatisticFlags.Area))
                return this.Area.ToStringArea();

            if (mse.LabelStatsFlags > 0)
                return mse.LabelStatsFlags.ToString();

            return string.Empty;
        }

        /// <summary>
        /// Both dictionaries are filled once by the static initializer, so their localized texts
        /// come from the culture active when the type is first used.
        /// </summary>
        public static Dictionary<EnumsConsts.eStatisticFlags, string> TrackStatFlagsLabels { get; } = new Dictionary<EnumsConsts.eStatisticFlags, string>
        {
            { EnumsConsts.eStatisticFlags.Length, AppResources.TextLength },
            { EnumsConsts.eStatisticFlags.CountPoints, AppResources.TextCount },
            { EnumsConsts.eStatisticFlags.Area, AppResources.TextArea },
            };
        public static Dictionary<EnumsConsts.eStatisticFlags, string> RouteStatFlagsLabels { get; } = new Dictionary<EnumsConsts.eStatisticFlags, string>
        {
            { EnumsConsts.eStatisticFlags.Length, AppResources.TextLength },
            { EnumsConsts.eStatisticFlags.CountPoints, AppResources.TextCount },
            { EnumsConsts.eStatisticFlags.Duration, AppResources.TextDuration2 },
            };

        /// <summary>
        /// Join this statistics
        /// </summary>
        /// <param name="othermore"></param>
        public void Join(Statistics othermore)
        {
            // Mins and maxes combine as extremes, sums and times add up, and averages are the
            // plain mean of the two values, not weighted by points or duration: averages of 10 and
            // 20 give 15 even if one side covers ten times as long.
            this.SpeedMin = HelperX.MinIfNotNull(this.SpeedMin, othermore.SpeedMin);
            this.SpeedMax = Math.Max(this.SpeedMax, othermore.SpeedMax); ;
            this.SpeedAvg = (this.SpeedAvg + othermore.SpeedAvg) / 2;
            this.SpeedAvgMoving = (this.SpeedAvgMoving + othermore.SpeedAvgMoving) / 2;
            this.AltMin = HelperX.MinIfNotNull(this.AltMin, othermore.AltMin);
            this.AltMax = Math.Max(this.AltMax, othermore.AltMax);
            this.AltSumUp = this.AltSumUp + othermore.AltSumUp;
            this.AltSumDown = this.AltSumDown + othermore.AltSumDown;
            this.TimeMoving += othermore.TimeMoving;
            this.TimePaused += othermore.TimePaused;
            this.HeartbeatsMin = HelperX.MinIfNotNull(this.HeartbeatsMin, othermore.HeartbeatsMin);
            ;
            this.HeartbeatsMax = Math.Max(this.HeartbeatsMax, othermore.HeartbeatsMax);
            // Integer averages truncate: 71 and 72 give 143 / 2 = 71.
            this.HeartbeatsAvg = (this.HeartbeatsAvg + othermore.HeartbeatsAvg) / 2;
            this.StepsMin = HelperX.MinIfNotNull(this.StepsMin, othermore.StepsMin);
            ;
            this.StepsMax = Math.Max(this.StepsMax, othermore.StepsMax);
            this.StepsAvg = (this.StepsAvg + othermore.StepsAvg) / 2;
            // Area is summed, so 1.5 and 2 km² give 3.5.
            this.Area = this.Area + othermore.Area;
        }

    }
}
