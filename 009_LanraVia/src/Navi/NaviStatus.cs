/*
 * Holds the mutable state of one navigation run. This covers the next maneuver and its distance,
 * remaining times, display texts, zoom hints, lost-route data, and flags that stop each voice hint
 * from repeating. The navigation code writes these fields on each position update, and Clear
 * resets the per-maneuver flags when a new maneuver becomes current.
 */
using LanraVia.Db;
using LanraVia.Db.Statistic;
using System;


namespace LanraVia.Navi
{
	public class NaviStatus : IStatistic
	{
        private bool _busy;

		/// <summary>
		/// Builds a new instance on each access with ResultOk false, so no caller can change a
		/// shared empty status.
		/// </summary>
		public static NaviStatus Empty
		{
			get
			{
				return new NaviStatus
				{
					ResultOk = false
				};
			}
		}

		public bool ResultOk
		{
			get;
			set;
		}

		public bool IsBusy
		{
			get
			{
				return this._busy;
			}
			set
			{
				this._busy = value;
			}
		}

		 public string ResultSummary
		{
			get;
			set;
		}


        public string NextDistanceText
        {
            get { return _nextDistanceText; }
            set { _nextDistanceText = value; }
        }

		public bool IsError { get { return this.Error != null; } }


		#region Direction

		public eManeuver Symbol;
		public double SymbolRotation;

		public string NextInfo1;
		public string NextInfo2;
		public string NextInfo3;

        public bool OffroadNavi;
        private string _nextDistanceText;
		public string NextDirectionText;
		public string DestDistanceText;
		public string DestArrivalText;
		public string DestArrivalTextShort;

		public Exception Error;
		public bool Arrived;

        int _lostcount;
		/// <summary>
		/// Counts consecutive true assignments and reports lost only from the second one, so a
		/// single stray fix does not trigger it. For example, setting true twice gives counts 1
		/// then 2, and the getter returns false then true. Setting false zeroes the count and the
		/// way-back distance and course.
		/// </summary>
		public bool LostRoute
		{
			get
			{
				return _lostcount > 1;
			}
			set
			{
				if (value)
				{
					_lostcount++;
				}
				else
				{
					_lostcount = 0;
					this.LostBackDist = 0;
					this.LostBackCourse = 0;
				}
			}
		}
		public double LostBackDist;
		public double LostBackCourse;

		public int NextManeuverIndex;
		public int LastRwpPosPassed;
		public string Blabla;
		public bool DontTalk;
		public double NextDistMeter;
		public double DestDistMeter;
		public double TotalDistMeter0;
		public double TotalDistMeter;

		public double DistanceTravelledRoadbookMeter;
		public double NextSeconds;
		public double DestSeconds;
		public double TotalSeconds;

		public double NextBearingDegree;

		public int NextTrpIndex;
		public int TrpPointsToGo;

		public float Autozoom;

		public double AutozoomAreaWidth;

		public bool NeedStartZoom;


		/// <summary>
		/// Each bs_ flag records that a voice hint was already given for the current maneuver, and
		/// Clear resets them.
		/// </summary>
		public bool bs_jetzt;
		public bool bs_100;
		public bool bs_500;
		public bool bs_1000;
		public bool bs_2000;

		public bool bs_offroute;
		public bool bs_wrongdirection;
		public bool bs_closetodest;

		public bool navi_wrongdirection;



		#endregion




		public void Clear()
		{
			_lostcount = 0;

			this.bs_jetzt = false;
			this.bs_100 = false;
			this.bs_500 = false;
			this.bs_1000 = false;
			this.bs_2000 = false;
			this.bs_offroute = false;
			this.bs_wrongdirection = false;

			// This runs after the count is zeroed. Its false branch also zeroes LostBackDist and
			// LostBackCourse.
			this.LostRoute = false;
			this.navi_wrongdirection = false;

			this.Arrived = false;

			this.NeedStartZoom = true;
		}


		public void InitFromRoute(RouteEx route)
		{
		}

		#region IStatistic Members

		public double LengthMeters { get; set; }
		public double DurationSeconds { get; set; }
		public DateTime StartTime { get; set; }
		public int CountPoints { get; set; }
		public Statistics Statistics { get; set; }
		public string StatisticsXml { get; set; }

		#endregion

		/// <summary>
		/// Starts true. While it stays true, every hint branch that checks it speaks regardless of
		/// its bs_ flag.
		/// </summary>
		public bool SayitNow = true;
	}
}
