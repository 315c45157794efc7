using Newtonsoft.Json;
using LanraVia.Db.Statistic;
using LanraVia.Geo;
using LanraVia.Navi.Profiles;
using SQLite;
using System;
using System.ComponentModel;

namespace LanraVia.Db
	{
	/// <summary>
	/// row in hacktrack project or profile database .QVR
	/// </summary>
	public class Route : IMark, IMarkStyle, INotifyPropertyChanged, IStatistic
		{
		public Route()
			{
			}

		public int Color1 { get; set; }
		public int Color2 { get; set; }
		public int Size1 { get; set; }
		public int Size2 { get; set; }
		public string Symbol { get; set; }
		public int Flagstyle { get; set; }

		private MarkStyleEx _markstyleex;

		[Ignore]
		public MarkStyleEx MarkStyleEx
			{
			get 
				{ 
				// Same cached XML pattern as on RouteWaypoint: parsed through DbHelper with the
				// cache passed by ref, written back only on set.
				DbHelper.GetFromDbXml<MarkStyleEx>(MarkStyleExXml,ref _markstyleex);
				return _markstyleex;
				}
			set
				{
				_markstyleex = value;
				MarkStyleExXml = DbHelper.WriteToDbXml<MarkStyleEx>(_markstyleex);
				}
			}

		public string MarkStyleExXml { get; set; }

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		[Indexed]
		public int IdCat { get; set; }  // a=0 selix=1 auto=2 pa=3  -1 = user profile
		[Indexed]
		public bool Deleted { get; set; }

		private string _name;
		[Indexed]
		public string Name
			{
			get { return _name; }
		    set
				{
				if (value != _name)
					{
					_name = value;
					NotifyPropertyChanged("Name");
					}
				}
			}
		private string _info;
		public string Info
			{
			get { return _info;}
			set
				{
				if (value != _info)
					{
					_info = value;
					NotifyPropertyChanged("Info");
					}
				}
			}

		private bool _visible;
		[Indexed]

		public bool Visible 
			{ 
			get { return _visible; }
			set
				{
				if (value != _visible)
					{
					_visible = value;
					NotifyPropertyChanged("Visible");
					}
				}
			}

		private bool _selected;
		[Ignore]
		public bool Selected
			{ 
			get { return _selected; }
		    set
				{
				if (value != _selected)
					{
					_selected = value;
					NotifyPropertyChanged("Selected");
					}
				}
			}

		private string _summary;
		public string Summary
			{
			get { return _summary; }
		    set
				{
				if (value != _summary)
					{
					_summary = value;
					NotifyPropertyChanged("Summary");
					}
				}
			}
		public string Source { get; set; }
		public int Flags { get; set; }
		public int Rating { get; set; }
		public int Layer { get; set; }  // blöd jetzt auch in guicontrol.cs geerbt und layerhandling dort

		private DateTime _datetime;
		// always = first WP datetime
		public DateTime Datetime
			{
			get { return _datetime; }
		    set
				{
				if (_datetime!=value)
					{
					_datetime = value;
					NotifyPropertyChanged("Datetime");
					}
				}
			}
		public DateTime Created { get; set; }
		public DateTime Modified { get; set; }
		[Ignore]
		public DateTime DatetimeLocal { get { return new DateTime(); } }

		[Ignore]
		public IMark Clone
			{
			get 
				{ 
				// Shallow copy: Navitrack's byte array and the event delegate are shared with the
				// original, so editing one route's track bytes changes the other's too.
				IMark clone = (IMark)MemberwiseClone();
				clone.Id = 0;
				clone.IdCat = 0;
				return clone;
				}
			}

		[Ignore]
		public Links Links
			{
			get { return Links.Create(LinksXml); }
		    set { LinksXml = value?.ToXml(); }
			}
		public string LinksXml { get; set; }

		/// <summary>
		/// route points 16 bytes each: tc coo = flags lat lon  -> flags: 0xEFD 1 2 4 8 12 16 128
		/// 15 = sketch
		/// (x&lt;&lt;14) 1   3&amp;7=truepoint             8   outbound-point-created-by-roundtrip
		/// drag x+=xoff 2   h7=pause   p58=maneu  9   inbound-point-created-by-roundtrip
		/// drag y+=yoff 4 - no need to write both routes when dragging   10   unused in return track
		/// tb=? 5   hour=12-22   11   used for red circle around bridging end in map view
		///  push=/deleted=6   12 = taste (open program or start track)   for routestats
		/// </summary>
		public byte[] Navitrack { get; set; }

		[Ignore]
		public string Qmr { get; set; }      // 2.1.0.118 use Navitrack

		/// <summary>
		/// Profile Information for routing
		/// if not present, Flags and Qmr will be used to create 
		/// </summary>
		public string ProfileInfoXml { get; set; }

		[Ignore]
		public Profile Profile
			{
			get
				{
				// Order: stored XML first; if it is missing or does not parse, build from Flags
				// and Qmr when Flags is non-zero; otherwise use a default Profile.
				Profile profile = null;
				if (!string.IsNullOrEmpty(ProfileInfoXml))
					{
					Exception ex;
					// A parse failure yields null in profile, with the exception only in ex, so
					// bad XML falls through to the next source.
					profile = HelperX.DeserialiseXmlString<Profile>(ProfileInfoXml, out ex);
					}
				if (profile == null && Flags != 0)
					{
					// A getter with a side effect: the derived profile is written into
					// ProfileInfoXml, so the next read no longer uses Flags or Qmr.
					profile = new Profile(Flags, Qmr);
					Exception ex;
					ProfileInfoXml = HelperX.SerialiseXmlString(profile, out ex);
					}
				if (profile == null)
					{
					// A default profile is not stored, so every read returns a new instance until
					// one is assigned.
					profile = new Profile();
					}
				return profile;
				}
			set
				{
				Exception ex;
				// A serialisation failure is ignored here; whatever string comes back, possibly
				// null, replaces the stored XML.
				var s = HelperX.SerialiseXmlString(value, out ex);
				ProfileInfoXml = s;
				}
			}
		/// <summary>
		/// datetime: 0 all      - points without datetime
		/// 1 all      - points with datetime, some together in a second
		/// 2 some
		/// 3 ignore
		/// </summary>
		private int _datetimeMode;
		public int DatetimeMode
			{
			get { return _datetimeMode; }
		    set
				{
				if (_datetimeMode != value)
					{
					_datetimeMode = value;
					NotifyPropertyChanged("DatetimeMode");
					}
				}
			}

		public double LengthMeters { get; set; }
		public double DurationSeconds { get; set; }
		public DateTime StartTime { get; set; }
		public int CountPoints { get; set; }

		private LanraVia.Db.Statistic.Statistics _moreStats;
		[Ignore]
		public Statistics Statistics
			{
			get
				{
				// Cached the same way as MarkStyleEx; editing the returned Statistics reaches
				// StatisticsXml only when it is assigned back.
				DbHelper.GetFromDbXml<Statistics>(StatisticsXml,ref _moreStats);
				return _moreStats;
				}
			set
				{
				_moreStats = value;
				StatisticsXml = DbHelper.WriteToDbXml<Statistics>(_moreStats);
				}
			}
		public string StatisticsXml { get; set; }

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string propertyName)
			{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		#endregion


		public override string ToString()
			{
			return Name;
			}
		}
    }
