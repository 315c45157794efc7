/*
 * Limits how often progress is reported and estimates the remaining time from the rate between
 * calls. All of its state is static, so every caller in the process shares one throttle and one
 * rate tracker.
 */
using System;

namespace LanraVia
{
    public class ReportProgressHelper
    {
        static int _lastPercent = -99;
        static DateTime _lastReport;
        static long _lastCurrent = long.MaxValue;
        static DateTime _lastRemaining ;
        
        public static bool NewProgress(int percent, int min_seconds=2)
        {
            var now = DateTime.Now;
            // Both conditions must hold. After a report at 10 percent, a call 1.5 s later with 12
            // returns false because of the time. A call 2.5 s later with 12 returns true. A call 5
            // s later still at 10 returns false. The time test is strictly greater, so exactly 2.0
            // s is too early.
            if ((now - _lastReport).TotalSeconds > min_seconds && 
                Math.Abs(percent - _lastPercent) >=1)
            {
                _lastReport = now;
                _lastPercent = percent;
                return true;
            }
            return false;
        }

        private static TimeSpan CalcTimeRemaining(long current, long total)
        {

            double rest = 0;
            // _lastCurrent starts at long.MaxValue, so the first call only records a baseline and
            // returns zero. A current that does not grow, such as a restarted count, also returns
            // zero.
            if (current > _lastCurrent)
            {
                var past = DateTime.Now - _lastRemaining;
                // Rate is the progress since the previous call divided by the seconds between the
                // calls. From 100 to 300 in 10 s the rate is 20 per second, and with a total of
                // 1000 the rest is 700 / 20 = 35 s.
                var speed = (current - _lastCurrent) / past.TotalSeconds;
                rest = (total - current) / speed;
            }
            _lastRemaining = DateTime.Now;
            _lastCurrent = current;

            // The cast truncates, so 35.9 s becomes 35 s and anything under one second becomes
            // zero.
            return new TimeSpan(0, 0, (int)(rest));

        }
        public static string TimeRemaining(long current, long total)
        {
            var tr = CalcTimeRemaining(current, total);

            // A zero estimate, such as on the first call, gives an empty string instead of a
            // duration.
            if (tr.TotalSeconds > 0)
            {
                return ", "+ Geo.Units.ToStringDuration(tr ) + " ";
            }
            else
            {
                return string.Empty;
            }
                       
        }

        public static bool DummyReportProgress(string message, eReportStatus status = eReportStatus.Info, int percent = (0))
        {
            return true;
        }
    }
}
