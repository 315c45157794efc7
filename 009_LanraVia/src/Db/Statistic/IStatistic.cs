/*
 * Carries summary figures (length, duration, start time, point count) and Statistics, which, per
 * its comment, the database stores as StatisticsXml.
 */
using System;

namespace LanraVia.Db.Statistic
{
    public interface IStatistic
    {
        double LengthMeters { get; set; }
        double DurationSeconds { get; set; }
        DateTime StartTime { get; set; }
        int CountPoints { get; set; }
        Statistics Statistics { get; set; } // converted
        string StatisticsXml { get; set; } // database representation
    }
}
