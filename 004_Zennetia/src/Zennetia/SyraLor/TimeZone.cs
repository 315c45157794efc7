/*
 * Holds a time zone's UTC offset and daylight saving start and end rules as encoded integers,
 * filled by a native lookup, and decodes them through properties. The DST properties return null
 * or 0 when the zone has no DST or when a field does not apply to the rule's day type, so callers
 * should check HasDST and the day type first. ConvertTime passes the whole struct to native code
 * to get the offset for one instant.
 */
using System;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
	/// <summary>
	/// Describes a time zone and its daylight saving rules.
	/// </summary>
	[MakeNativeStruct("timezonestructs.h", "TimeZone", pack = 8)]
	[JSONSerializable]
	public struct TimeZone
	{
        internal const int c_MaxTimeZoneNum = 255;

        [Serialize]
        private int gmtOffset;
        [Serialize]
        private int hasDst;
        [Serialize]
        private int startDay;
        [Serialize]
        private int startWeek;
        [Serialize]
        private int startMonth;
        [Serialize]
        private int startTime;
        [Serialize]
        private DayType startType;
        private ulong startTimestamp;
        [Serialize]
        private int endDay;
        [Serialize]
        private int endWeek;
        [Serialize]
        private int endMonth;
        [Serialize]
        private int endTime;
        [Serialize]
        private DayType endType;
        private ulong endTimestamp;

        internal static TimeZone GMT
        {
            get
            {
                // gmtOffset is stored as half-hours shifted by 13 hours, so 26 decodes through
                // GMTOffset to 26 / 2 - 13 = 0.
                return new TimeZone() { gmtOffset = 26, hasDst = 0 };
            }
        }

        internal static TimeZone? GetTimeZone(int file, int tznum)
        {
            // Zone numbers at or above c_MaxTimeZoneNum yield null without calling native code.
            if (tznum < c_MaxTimeZoneNum)
            {
                TimeZone zone = default(TimeZone);
                Support.NativeBindings.GetTimeZone(file, tznum, out zone);
                return zone;
            }
            return null;
        }

        /// <summary>
        /// Converts a time to the local time of this time zone.
        /// </summary>
        public DateTime ConvertTime(DateTime time)
        {
            // A DST rule that starts and ends in the same month is rejected before any native
            // call.
            if (hasDst != 0 && startMonth == endMonth)
                throw new UnsupportedTimeZoneException("DST must start and end in different months");

            // The input is converted to UTC and passed as whole seconds since the Unix epoch; the
            // returned offset in seconds is added to the UTC time, and the result is marked
            // Unspecified since it is neither UTC nor the machine's local time.
            DateTime utc = time.ToUniversalTime();
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            long offset = 0;
            Support.NativeBindings.ConvertTime(ref this, (long)utc.Subtract(epoch).TotalSeconds, out offset);
            DateTime local = utc.AddSeconds(offset);
            return DateTime.SpecifyKind(local, DateTimeKind.Unspecified);
        }

        public TimeSpan? DSTStartTimeOfDay
        {
            get
            {
                // startTime counts half-hours, so a value of 5 gives 2.5 hours, that is 02:30.
                if (HasDST)
                    return TimeSpan.FromHours(startTime * 0.5);
                return null;
            }
        }

        public TimeSpan? DSTEndTimeOfDay
        {
            get
            {
                if (HasDST)
                    return TimeSpan.FromHours(endTime * 0.5);
                return null;
            }
        }

        public int DSTStartMonth
        {
            get
            {
                if (HasDST)
                    return startMonth;
                return 0;
            }
        }

        public int DSTEndMonth
        {
            get
            {
                if (HasDST)
                    return endMonth;
                return 0;
            }
        }

        public DayType? DSTStartDayType
        {
            get
            {
                if (HasDST)
                    return startType;
                return null;
            }
        }

        public DayType? DSTEndDayType
        {
            get
            {
                if (HasDST)
                    return endType;
                return null;
            }
        }

        public int DSTStartDayOfMonth
        {
            get
            {
                // startDay is a day of the month only for DayOfMonth rules; for DayOfWeek rules it
                // holds a weekday, decoded by DSTStartDayOfWeek.
                if (HasDST && startType == DayType.DayOfMonth)
                    return startDay;
                return 0;
            }
        }

        public int DSTEndDayOfMonth
        {
            get
            {
                if (HasDST && endType == DayType.DayOfMonth)
                    return endDay;
                return 0;
            }
        }

        public int DSTStartWeekOfMonth
        {
            get
            {
                if (HasDST && startType == DayType.DayOfWeek)
                    return startWeek;
                return 0;
            }
        }

        public int DSTEndWeekOfMonth
        {
            get
            {
                if (HasDST && endType == DayType.DayOfWeek)
                    return endWeek;
                return 0;
            }
        }

        public double GMTOffset
        {
            get
            {
                // For example a stored value of 11 gives 11 / 2 - 13 = -7.5 hours.
                return gmtOffset / 2d - 13d;
            }
        }

        public bool HasDST
        {
            get
            {
                return hasDst != 0;
            }
        }

        public DayOfWeek? DSTStartDayOfWeek
        {
            get
            {
                // startDay is one-based here, so 1 becomes DayOfWeek.Sunday (0) and 7 becomes
                // Saturday.
                if (HasDST && startType == DayType.DayOfWeek)
                    return (DayOfWeek)(startDay - 1);
                return null;
            }
        }

        public DayOfWeek? DSTEndDayOfWeek
        {
            get
            {
                if (HasDST && endType == DayType.DayOfWeek)
                    return (DayOfWeek)(endDay - 1);
                return null;
            }
        }
	}
}
