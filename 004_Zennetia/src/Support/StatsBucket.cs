/*
 * Identifies a statistics bucket by year, month and a lazily built key made from the day, an
 * optional two-hour slot and an optional suffix, so buckets can be compared with each other or
 * checked against the current UTC time.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using static Zennetia.SyraLor.GeoStream.Server.Statistics;

namespace Support
{
	/// <summary>
	/// Groups statistics by month and a key built from the day, collation level and suffix.
	/// </summary>
	internal class StatsBucket
	{
		private string key;
		private string suffix;

		public StatsBucket(DateTime date, Collation collationLevel)
		{
			Year = date.Year;
			Month = date.Month;
			Date = date;
			CollationLevel = collationLevel;
			Server = null;
		}

		public StatsBucket(StatsBucket other) : this(other.Date, other.CollationLevel)
		{
			suffix = other.Suffix;
			Server = other.Server;
		}

		public int Year { get; private set; }

		public int Month { get; private set; }

		public DateTime Date { get; private set; }

		public Collation CollationLevel { get; private set; }

		public string Key
		{
			// The key is cached after the first read; setting Suffix clears the cache so the next
			// read rebuilds it.
			get { return key ?? (key = BuildKey(Date, CollationLevel)); }
		}

		public string Server { get; set; }

		public string Suffix
		{
			get { return suffix; }
			set
			{
				suffix = value;
				key = null;
			}
		}

		public bool HasSameKey(StatsBucket other)
		{
			return Year == other.Year && Month == other.Month && Key.Equals(other.Key);
		}

		private string BuildKey(DateTime date, Collation collationLevel)
		{
			string result = string.Empty;
			if (date != default(DateTime))
			{
				if (collationLevel == Collation.TwoHourCollation)
				{
					int hoursPerBucket = 2;
					// Integer division rounds down to the even hour: hour 15 gives 15/2*2 = 14, so
					// day 7 yields "7-14.00", or "7-14.00_x" with suffix "x".
					int startHour = date.Hour / hoursPerBucket * hoursPerBucket;
					result = string.Format("{0}-{1}.00", date.Day, startHour);
				}
				else
				{
					result = string.Format("{0}", date.Day);
				}
				if (suffix != null)
				{
					result = result + "_" + suffix;
				}
			}
			else if (suffix != null)
			{
				// With a default date the key is the suffix alone; with no suffix either, it stays
				// an empty string.
				result = suffix;
			}
			return result;
		}

		public bool IsCurrentBucket()
		{
			DateTime now = DateTime.UtcNow;
			// The current key is built with this bucket's own suffix, so only the time part
			// decides the match.
			return Year == now.Year && Month == now.Month && Key.Equals(BuildKey(now, CollationLevel));
		}
	}
}
